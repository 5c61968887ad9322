/*
 * Layers per-field overrides on top of a base window style. Each getter returns the override when
 * one is set and otherwise the base value. The setters store an override and fire onChanged only
 * when the value actually changes, except for Message, which always fires.
 */
using System;
using System.Xml.Linq;
using UnityEngine;

namespace Bravonex.Class {
	public class EditableWindowStyle : IWindowStyle {
		public event Action onChanged;
		private WindowStyleNullable style;
		private IWindowStyle baseStyle;

		public EditableWindowStyle(IWindowStyle baseStyle) {
			this.Init(baseStyle.Key, baseStyle);
		}
		public EditableWindowStyle(string key, IWindowStyle baseStyle) {
			this.Init(key, baseStyle);
		}
		
		/// <summary>
		/// Assigning a fresh empty delegate drops any handlers already subscribed. It also means
		/// the setters can call onChanged without a null check.
		/// </summary>
		public void Init(string key, IWindowStyle baseStyle) {
			style = new WindowStyleNullable();
			style.Key = key;
			this.baseStyle = baseStyle;

			onChanged = () => { };
		}

		public string Key {
			get { return style.Key; }
		}

		public Vector2 Position {
			get { return style.Position ?? baseStyle.Position; }
			set {
				// Both tests are needed because an unset override reads as zero from
				// GetValueOrDefault. Setting zero on an unset Position still stores it and fires
				// the event.
				if(style.Position.GetValueOrDefault() == value && style.Position != null) { return; }
				style.Position = value;
				onChanged();
			}
		}

		public int MaxLines {
			get { return style.MaxLines ?? baseStyle.MaxLines; }
			set {
				if(style.MaxLines == value && style.MaxLines != null) { return; }
				style.MaxLines = value;
				onChanged();
			}
		}

		public string Image {
			get { return style.Image ?? baseStyle.Image; }
			set {
				// Assigning null clears the override, so the getter falls back to the base image
				// again.
				if(style.Image == value) { return; }
				style.Image = value;
				onChanged();
			}
		}
		
		public XElement WaitImage {
			get { return style.WaitImage ?? baseStyle.WaitImage; }
			set {
				// This compares references, so an equal but separate element still counts as a
				// change.
				if(style.WaitImage == value) { return; }
				style.WaitImage = value;
				onChanged();
			}
		}
		public ITextPosition WaitPosition {
			get { return style.WaitPosition ?? baseStyle.WaitPosition; }
			set {
				if(style.WaitPosition == value) { return; }
				style.WaitPosition = value;
				onChanged();
			}
		}

		public IMessageStyle Message {
			get { return style.Message ?? baseStyle.Message; }
			set { style.Message = value; onChanged(); }
		}
	}
}
