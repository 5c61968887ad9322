/*
 * Holds the saveable record of a scene: a list of sounds, one main layer set and a variable table.
 * A State can be built empty, around a given layer set, or from an XML element. Write produces the
 * elements that the XML constructor reads back. Copy shares the sounds list and layer set with its
 * source but reloads the variables through XML. Clone copies all three parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Bravonex.Record
{
    public class State
    {
        private List<Sound> sounds;
        private LayerSet mainSet;
        private Bravonex.Lib.Xkomachi.VarTable localValues;

        public State()
        {
            sounds = new List<Sound>();
            mainSet = new LayerSet();
            // The cast picks the string overload of Add, so a fresh State starts with one entry
            // made from a null name.
            mainSet.Add((string)null);
            localValues = new Bravonex.Lib.Xkomachi.VarTable();
        }

        public State(LayerSet mainSet)
        {
            sounds = new List<Sound>();
            this.mainSet = mainSet;
            localValues = new Bravonex.Lib.Xkomachi.VarTable();
        }

        /// <summary>
        /// Takes zero or more Sound children, but exactly one LayerSet and exactly one VarTable
        /// child, matched by type name. A wrong count, or a failure inside the VarTable
        /// constructor, surfaces as the generic invalid-save exception. LayerSet parsing runs
        /// before the try, so its own errors propagate unchanged.
        /// </summary>
        public State(XElement e)
        {
            sounds = e.Elements(typeof(Sound).Name)
                .Select(e1 => new Sound(e1)).ToList();

            var mainSets = e.Elements(typeof(LayerSet).Name)
                .Select(e1 => new LayerSet(e1)).ToArray();

            try
            {
                mainSet = mainSets.Single();
                localValues = new Bravonex.Lib.Xkomachi.VarTable(
                    e.Elements(typeof(Bravonex.Lib.Xkomachi.VarTable).Name).Single());
            }
            catch
            {
                throw new Exception("This is invalid save data.");
            }
        }

        public LayerSet MainSet
        {
            get
            {
                return mainSet;
            }
        }

        public List<Sound> Sounds
        {
            get
            {
                return sounds;
            }
        }

        public Bravonex.Lib.Xkomachi.VarTable LocalValues
        {
            get
            {
                return localValues;
            }
        }

        /// <summary>
        /// After this call, sounds and mainSet are the same objects as the source's, so a change
        /// made through either State shows in both. Only the variable table stays separate, because
        /// it is loaded from the source's XML.
        /// </summary>
        public void Copy(State state)
        {
            sounds          = state.sounds;
            mainSet         = state.mainSet;
            localValues.Load(state.localValues.ToXML());
        }

        public State Clone()
        {
            // The object initializer replaces the empty list and table that the constructor made
            // with cloned ones.
            return new State(mainSet.Clone())
            {
                sounds          = sounds.Select(s => s.Clone()).ToList(),
                localValues     = localValues.Clone()
            };
        }

        /* save */

        public IEnumerable<XElement> Write()
        {
            // Sounds come first, then the layer set, then the variables. The XML constructor
            // selects children by name, so it does not depend on this order.
            return
                sounds.Select(sound => sound.Write())
                .Concat(new XElement[]{ mainSet.Write(), localValues.ToXML() });
        }
    }
}
