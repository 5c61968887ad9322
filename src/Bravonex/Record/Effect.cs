/*
 * Builds effect records from XML elements and writes them back. Effect.Create reads the "type"
 * attribute and returns a Rain or a Concentrated. Rain reads key, angle, amount and color, and its
 * Write emits those same attributes, so Clone is a round trip through Write and Create.
 * Concentrated reuses all of Rain's parsing and writing, and differs only in its type name and in
 * calling AddConcentrated instead of AddRain.
 */
using Bravonex.Helper;
using System;
using System.Xml.Linq;
using UnityEngine;

namespace Bravonex.Record
{
    public class Effect
    {
        public Effect()
        {
        }

        public Effect(XElement e)
        {
            this.Key = e.AttributeNNString("key");
        }

        public string Key { get; set; }

        /// <summary>
        /// The choice rests only on the "type" attribute, not on the element name. Any type other
        /// than "rain" or "concentrated" throws.
        /// </summary>
        public static IEffect Create(XElement e)
        {
            var typeName = e.AttributeNNString("type");
            switch (typeName)
            {
                case "rain":
                    return new Rain(e);
                case "concentrated":
                    return new Concentrated(e);
                default:
                    throw new Exception("Unknown effect type:" + typeName);
            }
        }
    }


    public class Rain : Effect, IEffect
    {
        public Rain()
        {
        }

        public Rain(XElement e)
            : base(e)
        {
            this.Angle = e.AttributeFloat("angle");
            this.Amount = e.AttributeFloat("amount");
            Color c;
            // A color string that fails to parse throws FormatException rather than leaving a
            // default color.
            if (!e.AttributeNNString("color").TryParse(out c))
            {
                throw new FormatException();
            }
            this.Color = c;
        }

        #region IEffect メンバ

        public float Angle { get; set; }

        public float Amount { get; set; }

        public Color Color { get; set; }

        #endregion

        #region IEffect メンバ

        /// <summary>
        /// Because Write stores GetTypeName, a Concentrated clones as a Concentrated, not as a
        /// plain Rain.
        /// </summary>
        public IEffect Clone()
        {
            return Effect.Create(this.Write());
        }

        public virtual string GetTypeName()
        {
            return "rain";
        }

        public XElement Write()
        {
            // The element is named "Effect", the name Layer(XElement) selects when reading effects
            // back.
            return new XElement(typeof(Effect).Name,
                new XAttribute("type", this.GetTypeName()),
                new XAttribute("key", this.Key),
                new XAttribute("angle", this.Angle),
                new XAttribute("amount", this.Amount),
                new XAttribute("color", this.Color.ToCode()));
        }

        public virtual void LoadLayer(BravonexLayer klayer)
        {
            klayer.AddRain(this.Key, this.Angle, this.Amount, this.Color);
        }

        #endregion
    }

    public class Concentrated : Rain
    {
        public Concentrated()
        {
        }

        public Concentrated(XElement e)
            : base(e)
        {
        }

        public override string GetTypeName()
        {
            return "concentrated";
        }

        public override void LoadLayer(BravonexLayer klayer)
        {
            klayer.AddConcentrated(Key, Angle, Amount, Color);
        }
    }
}
