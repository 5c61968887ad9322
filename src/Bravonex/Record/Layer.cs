/*
 * Keeps layer records: each Layer maps sprites by Name and effects by Key, and a LayerSet holds an
 * ordered list of layers plus an optional Window. Both classes load from XML, write XML whose
 * element names are their type names, and make deep copies with Clone. A sprite's Parent is set to
 * its owning layer whenever it is loaded, added or replaced. LayerSet.Add refuses a second layer
 * with a name already in the list.
 */
using Bravonex.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Bravonex.Record
{
    public class Layer
    {
        /// <summary>
        /// Not written to XML or copied by Clone; every constructor leaves it true.
        /// </summary>
        public bool foldout = true;

        string name;
        Dictionary<string, Sprite> sprites;
        Dictionary<string, IEffect> effects;

        public Layer(string name)
        {
            this.name = name;
            this.sprites = new Dictionary<string, Sprite>();
            this.effects = new Dictionary<string, IEffect>();
        }

        public Layer(XElement e)
        {
            this.foldout = true;
            this.name = e.AttributeStrictString("name");
            // ToDictionary throws ArgumentException if two Sprite elements give the same Name.
            this.sprites = (from e1 in e.Elements(typeof(Sprite).Name)
                            select new Sprite(e1))
                           .ToDictionary(sprite => sprite.Name);
            foreach (var kv in this.sprites) kv.Value.Parent = this;

            // Two Effect elements with the same key make this throw ArgumentException.
            this.effects = (from e1 in e.Elements(typeof(Effect).Name)
                            select Effect.Create(e1))
                           .ToDictionary(effect => effect.Key);
        }

        public Layer Clone()
        {
            // The copy is filled through Add and AddEffect, so each cloned sprite gets the clone,
            // not this layer, as Parent.
            var clone = new Layer(this.Name);

            foreach (var s in this.sprites.Values) clone.Add(s.Clone());
            
            foreach (var effect in this.effects.Values) clone.AddEffect(effect.Clone());

            return clone;
        }

        #region Xml

        public XElement Write()
        {
            // A null name leaves out the attribute, because XElement skips null content.
            return new XElement(typeof(Layer).Name,
                this.name != null ? new XAttribute("name", this.name) : null,
                this.sprites.Values.Select(sprite => sprite.Write()),
                this.effects.Values.Select(effect => effect.Write()));
        }

        #endregion

        #region Name

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        #endregion

        #region Sprites

        public IEnumerable<Sprite> Sprites
        {
            get { return this.sprites.Values; }
        }

        /// <summary>
        /// A name already present makes Dictionary.Add throw ArgumentException.
        /// </summary>
        public void Add(Sprite sprite)
        {
            sprite.Parent = this;
            this.sprites.Add(sprite.Name, sprite);
        }

        /// <summary>
        /// Returns null when no sprite has that name.
        /// </summary>
        public Sprite Find(string name)
        {
            Sprite sprite;
            this.sprites.TryGetValue(name, out sprite);
            return sprite;
        }

        /// <summary>
        /// A missing name does nothing; the removed sprite's Parent is not cleared.
        /// </summary>
        public void Remove(string name)
        {
            this.sprites.Remove(name);
        }

        public void Remove(Sprite sprite)
        {
            this.Remove(sprite.Name);
        }

        /// <summary>
        /// The key is the name argument, not sprite.Name, so the two can differ. Remove(Sprite)
        /// looks up by sprite.Name.
        /// </summary>
        public void ReplaceOrInsert(string name, Sprite sprite)
        {
            if (this.sprites.ContainsKey(name))
            {
                this.sprites[name] = sprite;
            }
            else
            {
                this.sprites.Add(name, sprite);
            }
            sprite.Parent = this;
        }

        #endregion

        #region Effects

        public IEnumerable<IEffect> Effects
        {
            get { return this.effects.Values; }
        }

        public void AddEffect(IEffect effect)
        {
            // An effect whose Key is already present makes this throw ArgumentException.
            this.effects.Add(effect.Key, effect);
        }

        /// <summary>
        /// Returns the removed effect, or null when no effect has that key.
        /// </summary>
        public IEffect RemoveEffect(string name)
        {
            IEffect effect;
            if (this.effects.TryGetValue(name, out effect))
            {
                this.effects.Remove(name);
            }
            return effect;
        }

        #endregion
    }

    public class LayerSet
    {
        /// <summary>
        /// List order is kept, so Write emits layers in the order they were loaded or added.
        /// </summary>
        List<Layer> layers;
        Window window;

        public LayerSet()
        {
            this.layers = new List<Layer>();
            this.window = null;
        }

        public LayerSet(XElement e)
        {
            {
                // Only the first child named Window is used. The string comparison matches only
                // names with no namespace.
                var windowXml = e.Elements().FirstOrDefault(e1 => e1.Name == typeof(Window).Name);
                if (windowXml != null)
                {
                    this.window = new Window(windowXml);
                }
            }

            // Children with any other name are skipped, and duplicate layer names are not checked
            // here.
            this.layers = (from e1 in e.Elements()
                           where e1.Name == typeof(Layer).Name
                           select new Layer(e1)).ToList();
        }

        public LayerSet Clone()
        {
            var clone = new LayerSet();
            if (this.window != null)
            {
                // Window is copied with its own Clone, and each layer below is copied too.
                clone.window = this.window.Clone();
            }

            foreach (var l in this.layers)
            {
                clone.layers.Add(l.Clone());
            }

            return clone;
        }

        public XElement Write()
        {
            XElement window = null;
            if (this.window != null)
            {
                window = this.window.Write();
            }
            return new XElement(typeof(LayerSet).Name,
                window,
                this.layers.Select(layer => layer.Write()));
        }

        public Window Window
        {
            get { return this.window; }
            set { this.window = value; }
        }

        /// <summary>
        /// Returns the live list, so edits made through it bypass the name check in Add.
        /// </summary>
        public List<Layer> List()
        {
            return this.layers;
        }

        /// <summary>
        /// Returns the first layer with that name, or null.
        /// </summary>
        public Layer Find(string name)
        {
            return this.layers.FirstOrDefault(ls => { return ls.Name == name; });
        }

        public bool Add(string name)
        {
            return this.Add(new Layer(name));
        }

        /// <summary>
        /// Returns false and leaves the list unchanged if a layer of that name exists.
        /// </summary>
        public bool Add(Layer layer)
        {
            var count = this.layers.Count(ly => ly.Name == layer.Name);
            if (count > 0) { return false; }
            layers.Add(layer);

            return true;
        }

        public void Remove(string name)
        {
            // Removes every layer with that name; no match is a no-op.
            this.layers.RemoveAll(ly => ly.Name == name);
        }
    }
}
