/*
 * Replaces the layer named target with the layer named layer by way of a single child transition
 * effect. Forward keeps a clone of the old target record layer, removes it and renames the source
 * record layer to target. During play it also renames the live layers. CreatePlay starts the
 * effect, ties in the old target's running image transitions and destroys the old target from a
 * callback. Reserve always forwards to the child transition, and Load forwards only while playing.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
using Bravonex.Class;
using Bravonex.Helper;
using Bravonex.Scenario;
using Bravonex.Record;
using Bravonex.XML.Transition;

namespace Bravonex.XML.Scenario
{
	public class Transition : XComponentBase
	{
		string layer;
		string target;
		Evaluate<int> duration;
		TransitionInterface transition;

		public Transition(XElement e) : base(e)
		{
			layer = e.AttributeNNStrictString("layer");
			target = e.AttributeStrictString("target");
			duration = new EvaluateInt(e.AttributeString("duration"));

			IEnumerable<TransitionInterface> trs = TransitionFactory.CreateTransitions(e.Elements());
			// SingleOrDefault allows at most one child transition; with more it throws.
			transition = trs.SingleOrDefault();
		}

		public override IStepContent CreateStep(NovelManager manager, ConstantValueTable table)
		{
			return new StepContent(this, manager);
		}

		public override void Reserve(int nest, NovelManager manager, ConstantValueTable table)
		{
			transition.Reserve(manager);
		}

		public override void Load(bool isForward, bool isPlaying, NovelManager manager, ConstantValueTable table)
		{
			if (isPlaying) {
				transition.Load(manager);
			}
		}

		public class StepContent : StepContentBase, ITextStepContent
		{
			Transition transition;
			NovelManager manager;
			BravonexLayer layer;
			BravonexLayer target;
			float duration;
			Record.Layer prevLayer;

			/// <summary>
			/// Picks each image's playing transition and keeps only the non-null ones.
			/// </summary>
			static Func<BravonexImage, ICounter> collectTrans = (im) => im.PlayingTransition;
			static Func<ICounter, bool> existTrans = (tr) => tr != null;

			public StepContent(Transition transition, NovelManager manager)
			{
				this.transition = transition;
				this.manager = manager;
			}


			public override bool Forward(bool onPlaying, Record.State state)
			{
				// Milliseconds to seconds, so 1000 becomes 1.0f.
				duration = transition.duration.Eval() * 0.001f;
				Record.Layer prevLayer = state.MainSet.Find(transition.target);
				this.prevLayer = null;
				if (prevLayer != null) {
					this.prevLayer = prevLayer.Clone();
					// The name is set on the clone so that Backward re-adds it under the target
					// name.
					this.prevLayer.Name = transition.target;
				}
				// Removed before the rename so that two record layers never share the target name.
				state.MainSet.Remove(transition.target);
				Record.Layer layer = state.MainSet.Find(transition.layer);
				layer.Name = transition.target;

				if (onPlaying) {
					BravonexLayerSet ls = manager.LayerSet;
					this.layer = ls.FindLayer(transition.layer);
					if (this.layer == null) {
						throw new System.Exception("No such layer was found: " + transition.layer);
					}
					this.target = ls.FindLayer(transition.target);
					// The live layers swap names too; the old target, if any, is marked "__trashed__"
					// until the effect ends.
					this.layer.name = transition.target ?? BravonexLayerSet.MainLayerName;
					if (this.target != null) {
						this.target.name = "__trashed__";
					}
				}
				return true;
			}
			public override bool Backward(Record.State state)
			{
				Record.Layer nextLayer = state.MainSet.Find(transition.target);
				// Gives the renamed layer its source name back, then re-adds the saved old target
				// if there was one.
				nextLayer.Name = transition.layer;
				if (prevLayer != null) {
					state.MainSet.Add(prevLayer.Clone());
				}
				return true;
			}
			public override ActionBehaviour CreatePlay(Record.State state)
			{
				IEventCounter effect = transition.transition.Start(manager, target, this.layer);
				SyncedCounter sc = new SyncedCounter(effect);
				// Each running image transition on the old target gets a callback from m.Add,
				// which ties it to the synced counter.
				using (var m = sc.Sync()) {
					if (target != null) {
						foreach (ICounter tr in target.AllImages().Select(collectTrans).Where(existTrans)) {
							tr.AddCallBack(m.Add());
						}
					}
				}
				sc.Duration = duration;
				sc.AddCallBack(() => {
					// The old target layer is destroyed from a callback added to the synced
					// counter; when there was no old target, nothing is destroyed.
					if (target != null) {
						target.DestroySelf();
					}
				});
				return sc;
			}
		}
	}
}
