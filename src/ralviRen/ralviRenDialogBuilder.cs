/*
 * Fluent description of a dialog. Each setter stores a value and returns the same builder so calls
 * can chain, and Build hands the builder to the queue of ralviRenDialogManager.Current. The
 * manager and the view read it only when the dialog is shown, so changes made after Build but
 * before display still apply.
 */
using UnityEngine;
using System.Collections.Generic;
using ralviRen;
using System;

namespace ralviRen
{
    public class ralviRenDialogBuilder
    {
        public ralviRenDialogBuilder()
        {
            this.Buttons = new List<ralviRenButtonBuilder>();
        }

        public string Title
        {
            get; private set;
        }

        public ralviRenDialogBuilder SetTitle(string title)
        {
            this.Title = title;
            return this;
        }

        public string Body
        {
            get;
            private set;
        }

        public ralviRenDialogBuilder SetBody(string body)
        {
            this.Body = body;
            return this;
        }

        private bool isHorizontalButtonStyle;

        public bool IsHorizontalButtonStyle
        {
            get
            {
                return isHorizontalButtonStyle;
            }
        }

        public ralviRenDialogBuilder SetHorizontalButtonStyle()
        {
            this.isHorizontalButtonStyle = true;
            return this;
        }

        public List<ralviRenButtonBuilder> Buttons
        {
            get;
            private set;
        }

        /// <summary>
        /// Buttons appear in the order they are added, and pressing any of them dismisses the
        /// dialog before its callback runs.
        /// </summary>
        public ralviRenDialogBuilder AddButton(string title, Func<bool> onClick)
        {
            this.Buttons.Add(new ralviRenButtonBuilder(title, onClick));
            return this;
        }

        public ralviRenDialogBuilder AddCancelButton(string title)
        {
            // The callback does nothing, so this button only dismisses the dialog.
            this.Buttons.Add(new ralviRenButtonBuilder(title, () => true));
            return this;
        }

        public Boolean CloseWhenOutsideClicked
        {
            get;
            private set;
        }

        public ralviRenDialogBuilder SetCloseWhenOutsideClicked()
        {
            this.CloseWhenOutsideClicked = true;
            return this;
        }

        /// <summary>
        /// Receives the dialog object and a completion callback; if the callback is never invoked,
        /// the view's background block stays in place.
        /// </summary>
        public Action<GameObject, Action> appearAnimation
        {
            get;
            private set;
        }

        /// <summary>
        /// ralviRenDialogView calls both animations without a null check; the default-animation
        /// manager fills them in, but the plain manager does not.
        /// </summary>
        public ralviRenDialogBuilder SetAppearAnimation(Action<GameObject, Action> appearAnimation)
        {
            this.appearAnimation = appearAnimation;
            return this;
        }

        public Action<GameObject, Action> dismissAnimation
        {
            get;
            private set;
        }

        /// <summary>
        /// Dismiss completion runs the button callback and then destroys the dialog, so a dismiss
        /// animation that never completes stalls the queue.
        /// </summary>
        public ralviRenDialogBuilder SetDismissAnimation(Action<GameObject, Action> dismissAnimation)
        {
            this.dismissAnimation = dismissAnimation;
            return this;
        }

        public GameObject Root
        {
            get;
            private set;
        }

        /// <summary>
        /// Parent for the view's touch-blocking screen; if it is left null, the manager sets it to
        /// its own GameObject at enqueue time.
        /// </summary>
        public ralviRenDialogBuilder SetRoot(GameObject root)
        {
            this.Root = root;
            return this;
        }

        public void Build()
        {
            ralviRenDialogManager.Current.EnqueueDialog(this);
        }
    }
}
