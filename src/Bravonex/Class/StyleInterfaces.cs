/*
 * Declares the text-layout contracts for message windows. Character, text and window styles supply
 * fonts, colors, anchors and positions, and message actions place content under a parent
 * GameObject. IMessageComponentArray extends IMessageAction with width and height measuring,
 * line-break and indent flags, and splitting into a pair of arrays at an index. ITextPosition
 * resolves a point inside a given Rect.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Bravonex.Class
{
	public interface ICharacterStyle
	{
		string Key { get; }
		Bravonex.Lib.RenderedFont.IRenderedFont Font { get; }
		string FontName { get; set; }
		int Size { get; set; }
		float LineHeight { get; set; }
		FontStyle Style { get; set; }
		CharacterStyle.FontEffect Effect { get; set; }
		float BorderWidth { get; set; }
		float ShadowRadius { get; set; }
		Vector2 ShadowPosition { get; set; }
	}

	public interface IMessageAction
	{
		/// <summary>
		/// Populate returns an ActionBehaviour that plays the content over duration;
		/// PopulateImmediate places it at once and returns nothing to wait on.
		/// </summary>
		Bravonex.Helper.ActionBehaviour Populate(GameObject parent, Vector2 position, float duration, int groupId);
		void PopulateImmediate(GameObject parent, Vector2 position, int groupId);
	}

	public interface IMessageComponentArray : IMessageAction
	{
		void ClearCache();
		bool Ignore { get; }
		bool ForceBreak { get; }
		bool IndentOpen { get; }
		bool IndentClose { get; }
		bool DisabledSplit { get; set; }
		ITextPosition PreferencePosition { get; }
		float ShowDurationRatio { get; }
		IEnumerable<float> GetWidthList();
		float GetWidth();
		float GetHeight();
		PairOfIMessageComponentArrays SplitArray(int index);
	}

	public interface IMessageStyle
	{
		Vector2 Position { get; }
		int Width { get; }
		int Height { get; }
		Rect GetRect();
	}

	public interface ITextPosition
	{
		string Key { get; }
		bool IsValid { get; }
		Vector2 Position(Rect area);
	}

	public interface ITextStyle
	{
		string Key { get; }
		Color Color { get; set; }
		Color EffectColor { get; set; }
		TextAnchor Anchor { get; }
		TextStyle.SeparateType Separating { get; }
	}

	public interface IWindowStyle
	{
		string Key { get; }
		Vector2 Position { get; }
		int MaxLines { get; }
		string Image { get; }
		XElement WaitImage { get; }
		ITextPosition WaitPosition { get; }
		IMessageStyle Message { get; }
	}

	/// <summary>
	/// Mirrors IWindowStyle but with nullable Position and MaxLines, so an absent value can be told
	/// apart from a zero or default one.
	/// </summary>
	public interface IWindowStyleNullable
	{
		string Key { get; }
		Vector2? Position { get; }
		int? MaxLines { get; }
		string Image { get; }
		XElement WaitImage { get; }
		ITextPosition WaitPosition { get; }
		IMessageStyle Message { get; }
	}
}
