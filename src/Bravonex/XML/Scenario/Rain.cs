/*
 * Adds a keyed rain effect with angle, amount and color to the layer that a null name resolves to.
 * Forward does this in the record state and CreatePlay does it on the live layer. Backward removes
 * the record entry by key. The defaults are key "__rain__", angle 0, amount 1 and a fixed default
 * color.
 */
using System;
using System.Xml.Linq;
using UnityEngine;
using Bravonex.Class;
using Bravonex.Helper;
using Bravonex.Scenario;
using Bravonex.Record;

namespace Bravonex.XML.Scenario
{
	public class Rain : XContentBase
	{
		string key;
		float angle;
		float amount;
		Color color;

		public Rain(XElement e) : base(e)
		{
			key = e.AttributeString("key", "__rain__");
			angle = e.AttributeFloat("angle", 0f);
			amount = e.AttributeFloat("amount", 1f);
			// A color that does not parse throws FormatException while loading, so a bad color
			// never reaches a step.
			if (!e.AttributeString("color", "#55a9a9a9").TryParse(out this.color)) {
				throw new System.FormatException();
			}
		}

		public override IStepContent CreateStep(NovelManager manager, ConstantValueTable table)
		{
			return new StepContent(this, manager);
		}

		public override bool CullReserve()
		{
			return true;
		}


		public class StepContent : StepContentBase, ITextStepContent
		{
			Rain rain;
			NovelManager manager;

			public StepContent(Rain rain, NovelManager manager)
			{
				this.rain = rain;
				this.manager = manager;
			}


			public override bool Forward(bool onPlaying,  Record.State state)
			{
				Record.Layer layer = state.MainSet.Find(null);
				Record.Rain effect = new Record.Rain ();
				effect.Key = rain.key;
				effect.Angle = rain.angle;
				effect.Amount = rain.amount;
				effect.Color = rain.color;
				layer.AddEffect(effect);
				return true;
			}

			public override bool Backward(Record.State state)
			{
				Record.Layer layer = state.MainSet.Find(null);
				// Only the key identifies the effect, so Backward removes whatever entry Forward
				// added under rain.key.
				layer.RemoveEffect(rain.key);
				return true;
			}

			public override ActionBehaviour CreatePlay(Record.State state)
			{
				BravonexLayerSet ls = manager.LayerSet;
				BravonexLayer layer = ls.FindLayer(null);
				// Returns no behaviour because the live rain is added at once.
				layer.AddRain(rain.key, rain.angle, rain.amount, rain.color);
				return null;
			}
		}
	}
}
