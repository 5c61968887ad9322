/*
 * Immutable description of one dialog button: its label and the callback that ralviRenDialogView
 * runs after the dismiss animation finishes.
 */
using UnityEngine;
using ralviRen;
using System;

namespace ralviRen
{
    public class ralviRenButtonBuilder
    {
        public ralviRenButtonBuilder(string title, Func<bool> onClick)
        {
            this.Title = title;
            this.OnClick = onClick;
        }

        public string Title
        {
            get;
            private set;
        }

        public Func<bool> OnClick
        {
            get;
            private set;
        }
    }
}
