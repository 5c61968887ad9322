/*
 * Passes every attribute of the element, keyed by local name, to the manager's OnEventCall when
 * the step plays. No record state changes, so Forward and Backward do nothing.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using Bravonex.Class;
using Bravonex.Scenario;
using Bravonex.Record;
using Bravonex.Helper;

namespace Bravonex.XML.Scenario
{
	public class Event : XContentBase
	{
		Dictionary<string, string> attrs;

		public Event(XElement e) : base(e)
		{
			attrs = new Dictionary<string, string>();
			foreach (XAttribute attr in e.Attributes()) {
				// Dictionary.Add throws on a duplicate key, so two attributes with the same local
				// name in different namespaces fail here.
				attrs.Add(attr.Name.LocalName, attr.Value);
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
			Event ev;
			NovelManager manager;

			public StepContent(Event ev, NovelManager manager)
			{
				this.ev = ev;
				this.manager = manager;
			}


			public override bool Forward(bool onPlaying,  Record.State state)
			{
				return true;
			}
			public override bool Backward(Record.State state)
			{
				return true;
			}
			public override ActionBehaviour CreatePlay(Record.State state)
			{
				// A zero-duration UpdateCounter carries the call, and any exception from the
				// handler is logged instead of leaving the callback.
				return new UpdateCounter (){ 
					CallBack = delegate {
						try {
							manager.OnEventCall.Call(ev.attrs);
						}
						catch(Exception ex) {
							UnityEngine.Debug.LogException(ex);
						}
					},
					Duration = 0
				};
			}
		}
	}
}
