/*
 * Gives span-like elements their own style, position and charset, and a list of child word pieces
 * built from every child node. Reserve and Load pass straight to the children. Each step builds
 * one child step per child and moves them all forward in order and backward in reverse. It renders
 * the children with word parameters derived from the parent plus this span's attributes, so nested
 * spans layer their settings.
 */
using System;
using System.Xml.Linq;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Bravonex.Asset;
using Bravonex.Helper;
using Class = Bravonex.Class;

namespace Bravonex.XML.Scenario {
	public class SpanBase {
		string style;
		string position;
		string charset;
		
		List<XWordComponent> components;
		public SpanBase(XElement e) {
			style = e.AttributeString("style");
			position = e.AttributeString("position");
			charset = e.AttributeString("charset");
			// ToList runs the lazy factory query once, so the children made here are the same
			// objects used by Reserve, Load and the steps.
			components = Factory.CreateWordComponents(e.Nodes()).ToList();
		}

		public virtual void Reserve(int nest, NovelManager manager, Class.ConstantValueTable table) {
			foreach (var component in components) {
				component.Reserve(nest, manager, table);
			}
		}
		
		public bool CullReserve() { return false; }

		public void Load(bool isForward, bool isPlaying, NovelManager manager, Class.ConstantValueTable table) {
			foreach (var component in components) {
				component.Load(isForward, isPlaying, manager, table);
			}
		}

		public abstract class StepContent {
			SpanBase content;
			Class.ConstantValueTable table;

			Bravonex.Scenario.ITextStepContent[] steps;
			public StepContent(SpanBase content, NovelManager manager, Class.ConstantValueTable table) {
				this.content = content;
				this.table = table;
				// Child steps are built once here, so children such as Replace fix their values
				// when the span step is created.
				steps = content.components.Select(c => c.CreateWordStep(manager, table)).ToArray();
			}
			
			protected IEnumerable<Bravonex.Scenario.ITextStepContent> Steps { get { return steps; } }

			public virtual bool ForwardWrapper(bool onPlaying, Record.State state) {
				// Child return values are ignored, and the span always reports true.
				foreach (var step in steps) {
					step.ForwardWrapper(onPlaying, state);
				}
				return true;
			}

			public virtual bool BackwardWrapper(Record.State state) {
				// Undoes children last-first. Enumerable.Reverse yields a reversed sequence and
				// leaves the array unchanged.
				foreach (var step in steps.Reverse()) {
					step.BackwardWrapper(state);
				}
				return true;
			}

			public IEnumerable<Class.IMessageComponentArray> Message(Class.WordParams parent) {
				// Every child renders with this combined parameter, not with the parent's.
				var param = new Class.WordParams(parent, table, content.style, content.charset, content.position);
				return SpanMessage(param);
			}

			public virtual IEnumerable<Class.IMessageComponentArray> SpanMessage(Class.WordParams param) {
				foreach (var step in steps) {
					foreach (var message in step.Message(param)) {
						yield return message;
					}
				}
			}
		}
	}

	public class Span : SpanBase, XAssetContent, XWordComponent {
		public Span(XElement e) : base(e) {}

		public virtual Bravonex.Scenario.ITextStepContent CreateWordStep(NovelManager manager, Class.ConstantValueTable table) {
			return new SpanStepContent(this, manager, table);
		}
		
		bool XAssetContent.CullReserve() { return CullReserve(); }
		
		void XAssetContent.Load(bool isForward, bool isPlaying, NovelManager manager, Class.ConstantValueTable table) { Load(isForward, isPlaying, manager, table); }

		public class SpanStepContent : SpanBase.StepContent, Bravonex.Scenario.ITextStepContent {
			string text;
			string speaker;
			public SpanStepContent(Span content, NovelManager manager, Class.ConstantValueTable table) : base(content, manager, table) {
				// Joins the non-null child texts; with none, for example an empty span, the text is
				// empty.
				text = Steps.Select(c=>c.Text).Where(s=>s != null).Aggregate("", (a,b) => a+b);
				// Takes the first speaker given by any child, for example from a nested speaker
				// element, or null if none gives one.
				speaker = Steps.Select(c=>c.Speaker).FirstOrDefault(s => s != null);
			}

			public string Speaker { get { return speaker; } }
			public string Text { get { return text; } }

			IEnumerable<Class.IMessageComponentArray> Bravonex.Scenario.ITextStepContent.Message(Class.WordParams parent) {
				return Message(parent);
			}
		}
	}
}
