/*
 * Groups sprite children under a named layer. Forward creates the record layer if it is missing
 * and remembers that it did, then runs each sprite step forward. Backward undoes the sprite steps
 * in reverse and removes the layer only if this step created it. CreatePlay creates the live layer
 * if it is missing before playing the sprites.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Bravonex.Class;
using Bravonex.Scenario;
using Bravonex.Record;
using Bravonex.Helper;

namespace Bravonex.XML.Scenario
{
	public class Layer : XContentBase
	{
		string name;
		Sprite[] sprites;

		public Layer(XElement e) : base(e)
		{
			this.name = e.AttributeNNStrictString("name");
			// The sprites are built once per element and receive the layer name; each StepContent
			// builds its own steps from them.
			sprites = Factory.CreateSprites(e.Elements(), name).ToArray();
		}

		public override IStepContent CreateStep(NovelManager manager, ConstantValueTable table)
		{
			return new StepContent(this, manager, table);
		}

		public override bool CullReserve()
		{
			return true;
		}

		public class StepContent : StepContentBase, ITextStepContent
		{
			Layer layer;
			Record.State state;
			NovelManager manager;
			List<IStepContent> steps;
			bool newLayer;

			public StepContent(Layer layer, NovelManager manager, ConstantValueTable table)
			{
				this.layer = layer;
				this.manager = manager;
				steps = layer.sprites.Select(s => s.CreateStep(manager, table)).ToList();
			}


			public override bool Forward(bool onPlaying,  Record.State state)
			{
				Record.Layer recordLayer = state.MainSet.Find(layer.name);
				// Kept for Backward, so undoing never deletes a layer that existed before this
				// step.
				newLayer = recordLayer == null;
				if (newLayer) {
					state.MainSet.Add(layer.name);
				}
				foreach(IStepContent step in steps) {
					step.ForwardWrapper(onPlaying, state);
				}
				return true;
			}
			public override bool Backward(Record.State state)
			{
				// Undoes children last-first, the reverse of Forward's order.
				foreach(IStepContent step in steps.Reverse<IStepContent>()) {
					step.BackwardWrapper(state);
				}
				if (newLayer) {
					state.MainSet.Remove(layer.name);
				}
				return true;
			}
			public override ActionBehaviour CreatePlay(Record.State state)
			{
				BravonexLayerSet ls = manager.LayerSet;
				BravonexLayer kl = ls.FindLayer(layer.name);
				if (kl == null) {
					kl = ls.AddLayer(layer.name, false, false);
				}
				foreach (IStepContent step in steps) {
					// The children's ActionBehaviours are not kept, and this step returns null.
					step.CreatePlay(state);
				}
				return null;
			}
		}
	}
}
