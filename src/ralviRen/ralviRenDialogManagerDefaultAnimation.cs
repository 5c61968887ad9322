/*
 * Manager variant that gives Animator-driven appear and dismiss animations to builders that have
 * none, then queues them as usual. The dialog prefab needs an Animator with a "Visible" parameter
 * and states named "Visible" and "Invisible" on layer 0.
 */
using System;
using System.Collections;
using UnityEngine;

namespace ralviRen
{
    public class ralviRenDialogManagerDefaultAnimation : ralviRenDialogManager
    {
        public override void EnqueueDialog(ralviRenDialogBuilder builder)
        {
            // animationが指定されていない場合、デフォルトのアニメーションを渡す
            if (builder.appearAnimation == null) { builder.SetAppearAnimation(this.dialogAppear); }
            if (builder.dismissAnimation == null) { builder.SetDismissAnimation(this.dialogDismiss); }
            base.EnqueueDialog(builder);
        }

        void dialogAppear(GameObject dialogObject, Action completion)
        {
            dialogObject.GetComponent<Animator>().SetTrigger("Visible");
            // Runs on the dialog's view, so destroying the dialog stops the wait; completion fires
            // once layer 0 is no longer in "Invisible".
            dialogObject.GetComponent<ralviRenDialogView>().StartCoroutine
                (WaitUntil(() => dialogObject.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Invisible"), completion));
        }

        void dialogDismiss(GameObject dialogObject, Action completion)
        {
            dialogObject.GetComponent<Animator>().SetBool("Visible", false);
            // Completion fires once layer 0 has left the "Visible" state.
            dialogObject.GetComponent<ralviRenDialogView>().StartCoroutine
                (WaitUntil(() => dialogObject.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Visible"), completion));
        }

        // 終了するまで呼び出し元に一旦処理を返してしまう
        IEnumerator WaitUntil(Func<bool> conditionFunc, Action completion)
        {
            // Polls once per frame until the condition is false.
            while (conditionFunc())
            {
                yield return null;
            }
            completion();
        }
    }
}
