/*
 * Defines the base for scenario steps that are driven forward and backward against a Record.State.
 * Subclasses supply Forward, Backward and CreatePlay, while callers go through ForwardWrapper and
 * BackwardWrapper, which share a counter so that a Backward must follow a Forward. EmptyStep is a
 * step that does nothing.
 */
using System;
using System.Collections.Generic;
using Bravonex.Helper;

namespace Bravonex.Scenario {
	public abstract class StepContentBase : ITextStepContent, IStepContent {
		public abstract Helper.ActionBehaviour CreatePlay(Record.State state);
		public abstract bool Forward(bool onPlay, Record.State state);
		public abstract bool Backward(Record.State state);

		/// <summary>
		/// Stays at 0 or 1 while the calls keep the rule. ForwardWrapper lifts it to 1 and
		/// BackwardWrapper lowers it before checking.
		/// </summary>
		private int forwardCount;
		public StepContentBase() {
			forwardCount = 0;
		}

		public virtual Record.Point LinkTo { get { return null; } }
		public virtual bool Locked { get { return false; } }
		public virtual BacklogManager.MyItem BacklogItem{ get { return null; } }

		public virtual string Speaker{ get { return null; } }
		public virtual string Text { get { return null; } }

		public bool ForwardWrapper(bool onPlay, Record.State state) {
			// Sets the count to 1 and never higher, so several Forward calls still allow only one
			// Backward. For example, count 0, then Forward gives 1, Backward gives 0, and a second
			// Backward gives -1 and throws.
			forwardCount = forwardCount == 0 ? 1 : forwardCount;
			return Forward(onPlay, state);
		}

		public bool BackwardWrapper(Record.State state) {
			forwardCount--;
			// A Backward with no earlier Forward throws here, before the subclass Backward runs.
			if (forwardCount < 0) {
				throw new Exception();
			}
			return Backward(state);
		}

		/// <summary>
		/// Yields one ActionMessage for this step, so the step takes part in message output even
		/// when it has no text.
		/// </summary>
		public IEnumerable<Class.IMessageComponentArray> Message(Class.WordParams parent) {
			yield return new Class.ActionMessage(this);
		}
	}

	public class EmptyStep : StepContentBase {
		public EmptyStep() : base() {}
		
		public override bool Forward(bool onPlaying, Record.State state) {
			return true;
		}

		public override bool Backward(Record.State state) {
			return true;
		}

		public override ActionBehaviour CreatePlay(Record.State state) {
			return null;
		}
	}
}
