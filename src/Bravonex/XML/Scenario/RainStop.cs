/*
 * Removes a keyed effect from the layer that a null name resolves to and keeps a clone so Backward
 * can add it back. ConcentratedStop derives from it and only changes the protected key.
 */
using System.Xml.Linq;
using UnityEngine;
using Bravonex.Helper;
using Bravonex.Scenario;
using Bravonex.Record;

namespace Bravonex.XML.Scenario
{
	public class RainStop : XContentBase
	{
		protected string key;

		public RainStop(XElement e) : base(e)
		{
			key = e.AttributeString("key", "__rain__");
		}

		public override IStepContent CreateStep(NovelManager manager, Class.ConstantValueTable table)
		{
			return new StepContent(this, manager);
		}

		public override bool CullReserve()
		{
			return true;
		}


		public class StepContent : StepContentBase, ITextStepContent
		{
			RainStop rain;
			NovelManager manager;
			IEffect record;

			public StepContent(RainStop rain, NovelManager manager)
			{
				this.rain = rain;
				this.manager = manager;
			}


			public override bool Forward(bool onPlaying,  Record.State state)
			{
				Record.Layer layer = state.MainSet.Find(null);
				// RemoveEffect gives back the removed effect, or null when nothing has that key;
				// in the null case only a warning is logged.
				IEffect effect = layer.RemoveEffect(rain.key);
				if (effect != null) {
					this.record = effect.Clone();
				} else {
					Debug.LogWarning("No rain effect:" + rain.key + " on main layer.");
				}
				return true;
			}

			public override bool Backward(Record.State state)
			{
				Record.Layer layer = state.MainSet.Find(null);
				// Nothing is re-added when Forward found no effect and record was never set.
				if (this.record != null) {
					layer.AddEffect(record);
				}
				return true;
			}

			public override ActionBehaviour CreatePlay(Record.State state)
			{
				BravonexLayerSet ls = manager.LayerSet;
				BravonexLayer layer = ls.FindLayer(null);
				// On the live side the effect is removed as a camera material under the same key.
				layer.BravonexCamera.RemoveEffectMaterial(rain.key);
				return null;
			}
		}
	}
}
