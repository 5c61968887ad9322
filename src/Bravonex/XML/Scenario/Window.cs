/*
 * Opens or closes the message window. The element gives a close flag, a style name (default
 * "default" when opening, none when closing) and a duration in milliseconds. Forward and Backward
 * set or remove the window record in the state's main set, using the style saved by Forward to
 * undo. CreatePlay resolves the style and image and makes sure a shared text container exists. It
 * then runs the canvas window's open or close action for the duration in seconds. Closing destroys
 * the container once the action ends.
 */
using System;
using System.Xml.Linq;
using UnityEngine;
using Bravonex;
using Bravonex.Class;
using Bravonex.Helper;
using Bravonex.Scenario;
using Bravonex.Record;

using ObjectModel;

namespace Bravonex.XML.Scenario {
    public class Window : XContentBase, IContent, XAssetContent, XContent {
        private bool isOpen;
        private string style;
        private Evaluate<int> duration;

        public Window(XElement e)
            : base(e) {
            this.isOpen = !e.AttributeBool("close", false);
            this.style = e.AttributeString("style", this.isOpen ? "default" : null);
            this.duration = new EvaluateInt(e.AttributeString("duration"), 0);
            }
        public override IStepContent CreateStep(NovelManager manager, ConstantValueTable table) {
            return new StepContent(this,manager,table);
        }
        /// <summary>
        /// A null style gives a null style and a null image. Otherwise the style is looked up in
        /// the table, and a sprite image is built only if the style names one.
        /// </summary>
        private IWindowStyle GetImage(NovelManager manager, ConstantValueTable table, out SpriteImageInterface image) {
            if (this.style == null) {
                image = null;
                return null;
            }
            var style = table.FindWindowStyle(this.style);
            if (style.Image != null) {
                image = ImageFactory.CreateSpriteImage(table.FindImage(style.Image), manager);
            } else {
                image = null;
            }
            return style;
        }

        /// <summary>
        /// Reserving only preloads the style's image, if it has one.
        /// </summary>
        public override void Reserve(int nest, NovelManager manager, ConstantValueTable table) {
            SpriteImageInterface image = null;
            this.GetImage(manager, table, out image);
            if (image != null) {
                image.Reserve();
            }
        }
        public override void Load(bool isForward, bool isPlaying, NovelManager manager, ConstantValueTable table) {
        }
        public class StepContent : StepContentBase, ITextStepContent, IStepContent {
            private Window window;
            private NovelManager manager;
            private ConstantValueTable table;

            private float duration;
            private String prevStyle;
            public StepContent(Window window, NovelManager manager, ConstantValueTable table) {
                this.window = window;
                this.manager = manager;
                this.table = table;
            }

            public override bool Forward(bool onPlaying, State state) {
                // The duration is converted from milliseconds to seconds; 500 becomes 0.5.
                // CreatePlay reads this field, so it uses the value from the last Forward.
                this.duration = this.window.duration.Eval() * 0.001f;
                var windowRecord = state.MainSet.Window;
                // prevStyle is what Backward restores. It is only assigned when a window record
                // exists.
                if(windowRecord!=null)
                    this.prevStyle = windowRecord.Style;

                if (this.window.isOpen) {
                    if (windowRecord == null) {
                        windowRecord = new Bravonex.Record.Window();
                        windowRecord.Style = this.window.style;
                        state.MainSet.Window = windowRecord;
                    } else {
                        windowRecord.Style = window.style;
                    }
                } else {
                    state.MainSet.Window = null;
                }
                return true;
            }

            /// <summary>
            /// There are four cases. An open with no previous style removes the record. An open
            /// with one restores that style. A close with a previous style recreates the record
            /// with it. A close without one changes nothing.
            /// </summary>
            public override bool Backward(State state) {
                if (this.window.isOpen) {
                    if (this.prevStyle != null) {
                        var windowRecord = state.MainSet.Window;
                        windowRecord.Style = this.prevStyle;
                    } else {
                        state.MainSet.Window = null;
                    }
                } else {
                    if(this.prevStyle!=null){
                        var windowRecord = new Bravonex.Record.Window();
                        windowRecord.Style = this.prevStyle;
                        state.MainSet.Window = windowRecord;
                    }
                }
                return true;
            }

            public override ActionBehaviour CreatePlay(State state) {
                SpriteImageInterface image;
                var iStyle = this.window.GetImage(manager,this.table,out image);

                var container = manager.TextContainer;
                // The text container is created lazily under the main canvas and stored on the
                // manager. Word steps share it and throw when it is missing.
                if (container == null) {
                    container = Prefab<BravonexTextContainer>.Create(
                        "Text Container",
                        manager.MainCanvas.gameObject);
                    manager.TextContainer = container;
                }
                if (this.window.isOpen) {
                    container.Style = iStyle;
                } else {
                    container.Clear();
                }
                var kWindow = manager.MainCanvas.Window;
                // The canvas window is given the container's variables.
                kWindow.Variables = container.Variables;
                if (image != null) {
                    
                    kWindow.SetSprite(image.SpriteAsset);
                }
                kWindow.Opacity = manager.WindowOpacity;
                ICounter action;
                if (this.window.isOpen) {
                    action = kWindow.Open();
                    manager.OnWindowOpen.Call(duration);
                } else {
                    action = kWindow.Close();
                    // The container is destroyed only after the close action completes. The
                    // manager's reference is then cleared, so the next open builds a new one.
                    action.AddCallBack(()=>{
                        container.DestroySelf();
                        this.manager.TextContainer = null;
                    });
                    manager.OnWindowClose.Call(duration);
                }

                if (action != null) {
                    action.Duration = this.duration;
                }
                return action;
            }
        }
    }
}
