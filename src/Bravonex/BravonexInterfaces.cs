/*
 * Declares the contracts for on-screen graphics and image sprites. IImageController extends
 * SpriteInterface with offset, scale, rotation and window-opacity setters, plus fade and
 * transition operations that return Helper.ICounter objects the caller can update, skip or check
 * for an end. IImageManager exposes read-only settings such as the remote root, the image layer
 * and the LaminateStatus mode.
 */
using UnityEngine;
using System;

namespace Bravonex
{
	/// <summary>
	/// Every member is write-only, so implementers receive values but callers cannot read them
	/// back.
	/// </summary>
	public interface IGraphicController
	{
		Vector2 Position { set; }
		Color Color { set; }
		float FadeOpacity { set; }
		float TransProgress { set; }
		int Index { set; }
	}

	public interface IImageController : SpriteInterface
	{
		Vector2 Offset { set; }
		Vector2 Scale { set; }
		Vector3 Rotate { set; }
		void AddOnLoad(Action action);
		float WindowOpacity { set; }
		Bravonex.Helper.ICounter FadeIn();
		Bravonex.Helper.ICounter FadeOut();
		Bravonex.Helper.ICounter Transition(ObjectModel.ImageInterface other);
	}

	public interface IImageManager
	{
		string RemoteRoot { get; }
		int ImageLayer { get; }
		LaminateStatus UseLaminate { get; }
		bool UseLargeImage { get; }
	}

	public enum LaminateStatus
	{
		enabled = 0,
		rawOnly = 1,
		disabled = 2,
	}

	public interface Prefabable
	{
		void OnCreate();
	}

	public interface SpriteInterface
	{
		string Name { get; set; }
		int Index { get; }
		int SortingIndex { get; set; }
		Bravonex.Helper.Callback OnDestroyCallback { get; set; }
		Bravonex.Helper.ActionVariables Variables { get; set; }
		void DestroySelf();
		Bravonex.Helper.ICounter Show(ObjectModel.ImageInterface image);
		Bravonex.Helper.ICounter Hide();
	}
}
