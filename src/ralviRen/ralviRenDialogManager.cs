/*
 * Shows queued dialogs one at a time. The head of the queue is the dialog on screen; when its view
 * is destroyed, the head is dequeued and the next dialog is shown. A shared block screen under the
 * manager stays up from the first dialog until the queue empties.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ralviRen
{
    /// <summary>
    /// 1つのダイアログ表示に制限をかけるための管理オブジェクト
    /// </summary>
    public class ralviRenDialogManager : MonoBehaviour
    {
        [SerializeField]
        GameObject dialogPrefab;

        static ralviRenDialogManager current;
        public static ralviRenDialogManager Current
        {
            get
            {
                if (current == null)
                {
                    // Finds the first instance in the scene on first use; if there is none,
                    // indexing the empty array throws.
                    current = FindObjectsOfType<ralviRenDialogManager>()[0];
                }
                return current;
            }
        }

        GameObject currentBlockScreen;

        Queue<ralviRenDialogBuilder> builderQueue = new Queue<ralviRenDialogBuilder>();

        public virtual void EnqueueDialog(ralviRenDialogBuilder builder)
        {
            // ルートかぶせ忘れにはこのタイミングで対応する。
            if (builder.Root == null)
            {
                builder.SetRoot(gameObject);
            }

            builderQueue.Enqueue(builder);
            // dialogManagerには1つの画面がEnqueueされる仕組みなので、個数が1であれば、
            // そのダイアログは表示中か表示待ちか決まる。2個以上のとき、結果は表示待ち
            // 1個のとき、これは表示中か表示待ちか。表示中。
            if (builderQueue.Count == 1)
            {
                // A count of 1 after enqueueing means nothing was showing. Example: enqueue A, and
                // A shows; enqueue B, and B waits; destroying A dequeues it and shows B;
                // destroying B leaves 0 and removes the block.
                ShowPeekDialog();
            }
        }

        void ShowPeekDialog()
        {
            // 表示するダイアログが無くなったときはblockも必要ない
            if (builderQueue.Count == 0)
            {
                Destroy(currentBlockScreen);
                currentBlockScreen = null;
            }
            else
            {
                // dialogが表示され始めたら、blockを表示する
                currentBlockScreen = currentBlockScreen ?? ralviRenTouchBlockScreen.Create(this.gameObject);
                // dialogが消滅したら、dequeueして表示する
                ralviRenDialogView.Create(currentBlockScreen, dialogPrefab, builderQueue.Peek())
                    .AddOnDestroy(() =>
                    {
                        builderQueue.Dequeue();
                        ShowPeekDialog();
                    });
            }
        }
    }
}
