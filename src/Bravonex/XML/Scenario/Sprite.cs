/*
 * Places or moves a named sprite inside a parent layer, in both the saved state and the live
 * scene. Forward converts the x/y pixel position to centred units and resolves the sorting index.
 * It then creates or updates a record sprite in the state's main set, remembering the previous
 * origin and index. Backward uses those remembered values to undo the step. CreatePlay applies the
 * same position and index to the live layer's sprite attribute, creating one if the layer has none
 * by that name.
 */
using System;
using System.Xml.Linq;
using UnityEngine;
using Bravonex;
using Bravonex.Class;
using Bravonex.Helper;
using Bravonex.Scenario;
using Bravonex.Record;

namespace Bravonex.XML.Scenario {
    public class Sprite : XContentBase {
        private string name;
        private string parent;
        private Evaluate<Vector2> pos;
        private Evaluate<int?> order;
        public Sprite(XElement e,string parent)
            : base(e) {
                this.name = e.AttributeNNStrictString("name");
                this.parent = parent;
                this.pos = new EvaluateVector2(e.AttributeString("x" ), e.AttributeString("y"),Vector2.zero);
                // The order attribute is read first, with index as a fallback. The result is null
                // when both are absent.
                this.order = new EvaluateNInt(e.AttributeString("order") ?? e.AttributeString("index"));
        }
        public override IStepContent CreateStep(NovelManager manager, ConstantValueTable table) {
            return new StepContent(this, manager);
        }

        public override bool CullReserve() {
            return true;
        }
        public class StepContent : StepContentBase, ITextStepContent, IStepContent{
            private Sprite sprite;
            private NovelManager manager;

            private Vector2 pos;
            private int index;
            private bool newSprite;

            private Vector2 prevPos;
            private int prevIndex;

            public StepContent(Sprite sprite, NovelManager manager) {
                this.sprite = sprite;
                this.manager = manager;
            }
            /// <summary>
            /// Returns null when either the parent layer or the named sprite is missing.
            /// </summary>
            private global::Bravonex.Record.Sprite FindRecordSprite(State state) {
                var layer = state.MainSet.Find(sprite.parent);
                return layer != null ?layer.Find(sprite.name) : null;
            }
            private void AddRecordSprite(global::Bravonex.Record.Sprite _sprite, State state) {
                var layer =state.MainSet.Find(sprite.parent);
                layer.Add(_sprite);
            }
            private void RemoveRecordSprite(State state) {
                var layer = state.MainSet.Find(sprite.parent);
                layer.Remove(sprite.name);
            }

            public void Init(State state) {
                // Pixel coordinates are shifted so the screen centre becomes the origin, divided
                // by PixelsToUnits, and then y is flipped. With resolution 1280x720, x=640 and
                // y=360 give (0,0). x=640 and y=0 give (0,-360)/PixelsToUnits, flipped to a
                // positive y above centre.
                pos = (this.sprite.pos.Eval() - manager.Index.Resolution * 0.5f) / Utility.PixelsToUnits;
                pos.y = -pos.y;

                var order = this.sprite.order.Eval();
                var _sprite = this.FindRecordSprite(state);
                if (_sprite != null) {
                    this.newSprite = false;
                    this.prevPos = _sprite.Origin;
                    this.prevIndex = _sprite.SortingIndex;
                    // An existing sprite keeps its previous sorting index when no order is given.
                    index = order.HasValue ? order.Value : prevIndex;
                } else {
                    this.newSprite = true;
                    if (!order.HasValue) {
                        // A new sprite has no earlier index to fall back on, so an order is
                        // required.
                        throw new UnityException("You must assign order of layer: " + this.sprite.name);
                    }
                    this.index = order.Value;
                }
            }
            /// <summary>
            /// Init runs on every Forward, so newSprite and the previous values describe the state
            /// at that moment. Backward relies on them.
            /// </summary>
            public override bool Forward(bool onPlaying, State state) {
                this.Init(state);
                global::Bravonex.Record.Sprite _sprite;
                if (newSprite) {
                    _sprite = new global::Bravonex.Record.Sprite(this.sprite.name, index);
                    this.AddRecordSprite(_sprite, state);
                } else {
                    _sprite = this.FindRecordSprite(state);
                    _sprite.SortingIndex = index;
                }
                _sprite.Origin = pos;
                return true;
            }
            public override bool Backward(State state) {
                // Undoes Forward: a sprite this step created is removed, and otherwise the
                // remembered origin and index are written back.
                if (this.newSprite) {
                    this.RemoveRecordSprite(state);
                } else {
                    var _sprite = this.FindRecordSprite(state);
                    _sprite.Origin = this.prevPos;
                    _sprite.SortingIndex = this.prevIndex;
                }
                return true;
            }

            public override global::Bravonex.Helper.ActionBehaviour CreatePlay(State state) {
                var layer = manager.LayerSet.FindLayer(sprite.parent);
                var _sprite = layer.FindSprite(this.sprite.name);
                if (_sprite == null) {
                    // The live sprite index is three times the record index; for example, order 2
                    // becomes 6.
                    _sprite = new SpriteAttribute(sprite.name, index * 3, layer);
                }
                _sprite.Variables.Index = index * 3;
                _sprite.Variables.PositionOrigin = pos;

                // No play action is returned; the sprite changes are applied at once.
                return null;
            }
        }
    }
}
