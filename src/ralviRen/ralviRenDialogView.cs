/*
 * Builds a dialog's content from its builder in Start, and Create stores the builder before Start
 * runs. A block screen under builder.Root stops input until the appear animation completes. A
 * button press starts the dismiss animation, then runs the button's callback and destroys the
 * dialog. OnDestroy then runs every registered action, which is how the manager advances its
 * queue.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

namespace ralviRen
{
    /// <summary>
    /// ダイアログのビュー
    /// </summary>
    public class ralviRenDialogView : MonoBehaviour
    {
        [SerializeField]
        Text title;
        [SerializeField]
        Text body;
        [SerializeField]
        GameObject horizontalLayoutPrefab;
        [SerializeField]
        GameObject buttonPrefab;

        ralviRenDialogBuilder builder;

        List<Action> onDestroy = new List<Action>();

        bool isDismissing;

        public static ralviRenDialogView Create(GameObject parentObject, GameObject prefab, ralviRenDialogBuilder builder)
        {
            var view = ralviRenTools.AddChild(parentObject, prefab).GetComponent<ralviRenDialogView>();
            view.builder = builder;
            return view;
        }

        public void AddOnDestroy(Action action)
        {
            this.onDestroy.Add(action);
        }

        void Start()
        {
            // Title
            if (string.IsNullOrEmpty(builder.Title))
            {
                // Only the Text component is destroyed; its GameObject stays.
                Destroy(title);
            }
            else
            {
                title.GetComponent<Text>().text = builder.Title;
            }

            // Body
            body.text = builder.Body;

            // Button
            // 配置場所選択。水平設定ならレイアウトオブジェクト挿入
            var buttonParent = gameObject;
            // With the horizontal style, buttons go under an inserted layout object; otherwise
            // they are children of the dialog itself.
            if (builder.IsHorizontalButtonStyle)
            {
                buttonParent = ralviRenTools.AddChild(gameObject, horizontalLayoutPrefab);
            }

            // ダイアログ表示時、背景をブロックする
            var blockScreen = ralviRenTouchBlockScreen.Create(builder.Root);

            // ボタン挿入
            foreach (var b in builder.Buttons)
            {
                // Each press is routed through Dismiss, so the callback runs only after the
                // dismiss animation completes.
                ralviRenDialogButton.Create(buttonParent, buttonPrefab, b.Title,
                    () => {
                        this.Dismiss(() => {
                            b.OnClick();
                        });
                    }
                );
            }

            // ダイアログ表示を初めて、閉じるまで、背景ブロックする
            builder.appearAnimation(gameObject, () => { Destroy(blockScreen); });
        }

        void Dismiss(Action completion)
        {
            // A second tap while the dismiss animation runs is ignored, so only one click action runs.
            if (isDismissing)
            {
                return;
            }
            isDismissing = true;
            builder.dismissAnimation(gameObject, () =>
            {
                completion();
                Destroy(gameObject);
            });
        }

        void OnDestroy()
        {
            // Runs on any destruction of the dialog, not only on dismissal, so the manager's queue
            // advances either way.
            foreach (var action in onDestroy)
            {
                action();
            }
        }
    }
}
