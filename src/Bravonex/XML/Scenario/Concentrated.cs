/*
 * Adds a keyed "concentrated" screen effect to the layer that a null name resolves to. The
 * constructor reads key, angle, amount and color, each with a default. Forward writes a
 * Record.Concentrated into the record state, and Backward removes it again by the same key.
 * CreatePlay adds the matching live effect to the BravonexLayer that FindLayer(null) returns.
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
	public class Concentrated : XContentBase
	{
		string key;
		float angle;
		float amount;
		Color color;

		public Concentrated(XElement e) : base(e)
		{
			key = e.AttributeString("key", "__concentrated__");
			angle = e.AttributeFloat("angle", 0f);
			amount = e.AttributeFloat("amount", 1f);
			// A color that does not parse throws FormatException while the element is being built,
			// so a bad color stops loading before any step runs.
			if (!e.AttributeString("color", "#ffffffff").TryParse(out this.color)) {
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
			Concentrated concentrated;
			NovelManager manager;

			public StepContent(Concentrated concentrated, NovelManager manager)
			{
				this.concentrated = concentrated;
				this.manager = manager;
			}


			public override bool Forward(bool onPlaying,  Record.State state)
			{
				Record.Layer layer = state.MainSet.Find(null);
				// The record gets a copy of every parsed value, so Backward needs only the key to
				// find the entry again.
				Record.Concentrated effect = new Record.Concentrated();
				effect.Key = concentrated.key;
				effect.Angle = concentrated.angle;
				effect.Amount = concentrated.amount;
				effect.Color = concentrated.color;
				layer.AddEffect(effect);
				return true;
			}

			public override bool Backward(Record.State state)
			{
				Record.Layer layer = state.MainSet.Find(null);
				layer.RemoveEffect(concentrated.key);
				return true;
			}

			public override ActionBehaviour CreatePlay(Record.State state)
			{
				BravonexLayerSet ls = manager.LayerSet;
				BravonexLayer layer = ls.FindLayer(null);
				layer.AddConcentrated(concentrated.key, concentrated.angle, concentrated.amount, concentrated.color);
				// No ActionBehaviour is returned, because the effect is added to the live layer at
				// once.
				return null;
			}
		}
	}
}
