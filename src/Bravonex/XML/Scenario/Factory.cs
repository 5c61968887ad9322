/*
 * Maps XML elements to scenario objects by local tag name. Top-level tags become XContent, and any
 * tag not matched there falls through to the component table, so component tags are also valid at
 * top level. Unknown tags log a warning and give null, which the public Create methods filter out.
 * The returned sequences are lazy LINQ queries, so each enumeration builds new objects.
 */
using UnityEngine;
using System;
using System.Xml.Linq;
using System.Linq;
using System.Collections.Generic;
using Bravonex.Helper;
using Class = Bravonex.Class;
using XML = Bravonex.XML;

namespace Bravonex.XML.Scenario {
	internal static class Factory {
		public static XContent CreateContent(XElement e) {
			switch (e.Name.LocalName) {
				// Two tag names, "jump" and "goto", both build a Goto.
				case "word":
					return new Word(e);
				
				case "select":
					return new Select(e);
					
				case "thread":
					return new Thread(e);

				case "sprite":
					// A top-level sprite gets a null parent; nested sprites get theirs through
					// CreateSprites.
					return new Sprite(e, null);
					
				case "layer":
					return new Layer(e);
					
				case "window":
					return new Window(e);
					
				case "rain":
					return new Rain(e);
					
				case "rain_stop":
					return new RainStop(e);

				case "concentrated":
					return new Concentrated(e);

				case "concentrated_stop":
					return new ConcentratedStop(e);
					
				case "jump":
				case "goto":
					return new Goto(e);
					
				case "switch":
					return new Switch(e);
					
				case "event":
					return new Event (e);

				case "eval":
					return new Eval(e);

				case "video":
					return new Video(e);

				default:
					return CreateComponent(e);
			}
		}

		static XComponent CreateComponent(XElement e) {
			switch (e.Name.LocalName) {
				case "act":
					return new Act(e);
					
				case "effect":
					return new Effect(e);
					
				case "transition":
					return new Transition(e);
					
				case "wait":
					return new Wait(e);
					
				case "join":
					return new Join(e);
					
				case "skip":
					return new Skip(e);
					
				case "block":
					return new Block(e);
					
				case "sound":
					return new Sound(e);
					
				case "sound_stop":
					return new SoundStop(e, BravonexSoundPlayer.Type.sound);
					
				case "bgm":
					return new BGM(e);
					
				case "bgm_stop":
					return new SoundStop(e, BravonexSoundPlayer.Type.bgm);
					
				case "debug":
					return new DebugLogger(e);

				default:
					Debug.LogWarning("Unknown tag:" + e.Name.LocalName);
					// The null returned here is dropped by the Where filters below.
					return null;
			}
		}

		/// <summary>
		/// Text nodes become plain text pieces; other nodes that are not elements, such as a
		/// comment or a processing instruction, give no piece.
		/// </summary>
		static XWordComponent CreateWordComponent(XNode node) {
			if (node is XText)
				return new Text(node as XText);

			var elem = node as XElement;
			if (elem == null)
				return null;
			switch (elem.Name.LocalName) {
				case "br":
					return new Break();

				case "indent":
					return new Indent(elem);

				case "replace":
					return new Replace(elem);

				case "img":
					return new Img(elem);

				case "span":
					return new Span(elem);

				case "speaker":
					return new Speaker(elem);

				case "ignore":
					return new Ignore(elem);

				default:
					// Inside text, any tag that is not an inline tag is tried as a component, so
					// for example a wait tag can sit in the middle of a word.
					return CreateComponent(elem);
			}
		}

		

		public static IEnumerable<XContent> CreateContents(IEnumerable<XElement> list) {
			return list.Select(e => CreateContent(e)).Where(content => content != null);
		}

		public static IEnumerable<XComponent> CreateComponents(IEnumerable<XElement> list) {
			return list.Select(e => CreateComponent(e)).Where(component => component != null);
		}

		public static IEnumerable<Sprite> CreateSprites(IEnumerable<XElement> list, string parent) {
			// Elements whose tag is not "sprite" are skipped without any warning, unlike the path
			// through CreateComponent.
			return list.Where(e => e.Name.LocalName == "sprite").Select(e => new Sprite(e, parent));
		}

		public static IEnumerable<XWordComponent> CreateWordComponents(IEnumerable<XNode> list) {
			return list.Select(node => CreateWordComponent(node)).Where(component => component != null);
		}
	}
}
