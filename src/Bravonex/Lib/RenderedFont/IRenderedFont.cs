/*
 * Font wrapper contract: callers request characters, read per-character info, and hear of rebuilds
 * through FontBuiltCallback.
 */
using UnityEngine;
using System;

namespace Bravonex.Lib.RenderedFont
{
	public interface IRenderedFont
	{
		event Action<Texture> FontBuiltCallback;
		Font Font { get; }
		int FontSize { get; set; }
		FontStyle FontStyle { get; set; }
		Texture SubTexture { get; }
		void AddRequestChars(string chars);
		CharAndInfo[] GetInfo(string chars);
		void WillRender();
		void Dispose();
	}
}
