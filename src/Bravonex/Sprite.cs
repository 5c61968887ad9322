/*
 * Two sprite-settings holders keep a name, a sorting index, a shared destroy callback and a
 * counted reference to one ActionVariables until they hand these to an image controller.
 * FreeSpriteAttribute builds images under a plain GameObject. SpriteAttribute builds them under a
 * BravonexLayer and stays registered with that layer from construction until Create or Hide. In
 * both classes, Create copies the settings onto the controller and then calls SetToBeWeak on the
 * counted reference. Show is Create followed by FadeIn, and Hide fires the destroy callback.
 */
using UnityEngine;
using System;

using ObjectModel;

using Bravonex.Helper;
using Bravonex.Record;
using Bravonex.Class;

namespace Bravonex {
    public class FreeSpriteAttribute : SpriteInterface{
        private string name;
        private int sortingIndex = 0;

        private Callback onDestroy;

        private GameObject parent;
        /// <summary>
        /// Wraps the ActionVariables that Origin and Index read and write, so both properties act
        /// on the same object the image controller later receives.
        /// </summary>
        private RefCounter<ActionVariables> variables;

        /// <summary>
        /// Builds fresh ActionVariables from the name, so the index argument is what sets Index.
        /// </summary>
        public FreeSpriteAttribute(string name, int index, GameObject parent) {
            Init(name, index, new ActionVariables(name), parent);
        }

        /// <summary>
        /// Reuses existing ActionVariables and takes Index from them, so the Index assignment in
        /// Init leaves it unchanged.
        /// </summary>
        public FreeSpriteAttribute(string name, ActionVariables variables, GameObject parent) {
            Init(name, variables.Index, variables, parent);
        }

        public string Name {
            get { return name; }
            set { name = value; }
        }

        public Vector2 Origin {
            get { return Variables.PositionOrigin; }
            set { Variables.PositionOrigin = value; }
        }

        public int Index {
            get { return Variables.Index; }
            set { Variables.Index = value; }
        }

        public int SortingIndex {
            get { return sortingIndex; }
            set { sortingIndex = value; }
        }

        public Callback OnDestroyCallback {
            get { return onDestroy; }
            set { onDestroy = value; }
        }

        public ActionVariables Variables {
            get { return variables.Item; }
            set { variables.Item = value; }
        }

        public void DestroySelf() {}

        
        /// <summary>
        /// The wrapper is filled before Origin and Index are assigned, because both setters go
        /// through Variables.
        /// </summary>
        private void Init(string name, int index, ActionVariables variables, GameObject parent) {
            onDestroy = new Callback();
            this.variables = new RefCounter<ActionVariables>();
            this.variables.Item = variables;
            this.Origin = variables.PositionOrigin;
            this.Index = index;
            this.name = name;
            this.parent = parent;
        }

        public IImageController Create(ImageInterface image){
            return Create(image.Create(parent.gameObject));
        }

        /// <summary>
        /// The controller gets the same Callback instance and the same ActionVariables object, so
        /// Hide here and the controller share one destroy callback. SetToBeWeak is called only
        /// after the handover.
        /// </summary>
        public IImageController Create(IImageController im) {
            im.Name = name;
            im.SortingIndex = sortingIndex;
            im.OnDestroyCallback = onDestroy;
            im.Variables = Variables;
            variables.SetToBeWeak();
            return im;
        }

        public ICounter Show(ImageInterface image) {
            return  Create(image).FadeIn();
        }

        /// <summary>
        /// Fires the shared destroy callback and returns null instead of a counter, so callers have
        /// nothing to wait on.
        /// </summary>
        public ICounter Hide() {
            onDestroy.Call();
            return null;
        }
    }

    /// <summary>
    /// Sprite settings registered with a BravonexLayer from construction until an image is created or
    /// the sprite is hidden.
    /// </summary>
    public class SpriteAttribute : SpriteInterface {
        private string name;
        private int sortingIndex;

        private Callback onDestroy;
        
        private BravonexLayer parent;
        private RefCounter<ActionVariables> variables;

        public SpriteAttribute(string name, int index, BravonexLayer parent) {
            Init(name, index, new ActionVariables(name), parent);
        }

        public SpriteAttribute(string name, ActionVariables variables, BravonexLayer parent) {
            Init(name, variables.Index, variables, parent);
        }

        public string Name {
            get { return name; }
            set { name = value; }
        }

        public Vector2 Origin {
            get { return Variables.PositionOrigin; }
            set { Variables.PositionOrigin = value; }
        }

        public int Index {
            get { return Variables.Index; }
            set { Variables.Index = value; }
        }

        public int SortingIndex {
            get { return sortingIndex; }
            set { sortingIndex = value; }
        }

        public Callback OnDestroyCallback {
            get { return onDestroy; }
            set { onDestroy = value; }
        }

        public ActionVariables Variables {
            get { return variables.Item; }
            set { variables.Item = value; }
        }

        public void DestroySelf() {}

        private void Init(string name, int index, ActionVariables variables, BravonexLayer parent) {
            onDestroy = new Callback();
            this.variables = new RefCounter<ActionVariables>();
            this.variables.Item = variables;
            this.Origin = variables.PositionOrigin;
            this.Index = index;
            this.name = name;
            this.parent = parent;
            // Registration happens here, so every SpriteAttribute is in its layer's list from
            // construction onward.
            parent.AddSprite(this);
        }


        public IImageController Create(ImageInterface image){
            // A null layer yields no controller, and Show then returns null as well.
            if (parent == null) return null;
            return Create(image.Create(parent.gameObject));
        }

        public IImageController Create(IImageController im) {
            im.Name = name;
            im.SortingIndex = sortingIndex;
            im.OnDestroyCallback = onDestroy;
            im.Variables = Variables;

            // The sprite leaves its layer as soon as an image controller takes over its settings,
            // whichever Create overload was called.
            parent.RemoveSprite(this);
            variables.SetToBeWeak();
            return im;
        }


        public ICounter Show(ImageInterface image) {
            var create = Create(image);
            if (create == null) return null;
            return create.FadeIn();
        }

        public ICounter Hide() {
            // Unregisters before firing the callback, as Create does, so a hidden sprite is no
            // longer listed in the layer.
            parent.RemoveSprite(this);
            onDestroy.Call();
            return null;
        }
    }
}
