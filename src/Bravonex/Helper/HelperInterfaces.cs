/*
 * Declares the helper contracts for frame-driven actions: ActionBehaviour is advanced by Update,
 * can be skipped, reports HasEnded and accepts callbacks. SyncActionBehaviour adds a readiness
 * stage, and ICounter and IEventCounter add a counter, a duration and an easing function, plus
 * per-update and start callbacks. Reference counting, file loading, priorities and render-texture
 * wrappers are declared here too.
 */
using UnityEngine;
using System;

namespace Bravonex.Helper
{
	public interface ActionBehaviour
	{
		void AddCallBack(Action action);
		bool HasEnded { get; }
		void Update();
		void Skip();
	}

	public interface Evaluate<Type>
	{
		Type Eval();
	}

	public interface FileLoadStrategy
	{
		void Load(string path, Action<byte[]> callback);
	}

	public enum FontEffect
	{
		normal = 0,
		border = 1,
		shadow = 2,
	}

	public interface ICounter : ActionBehaviour, SyncActionBehaviour
	{
		float Counter { get; set; }
		float Duration { get; set; }
		Func<float, float> Easing { set; }
	}

	public interface IEventCounter : ActionBehaviour, SyncActionBehaviour, ICounter
	{
		bool HasStarted { get; }
		Action<float> CallUpdate { get; set; }
		Action CallFront { set; }
		Action CallBack { set; }
		void AddCallFront(Action action);
	}

	public interface IRenderTextureWrapper
	{
		RenderTexture Texture { get; }
		void Remove();
	}

	public enum Priority
	{
		veryHigh = 0,
		high = 1,
		normal = 2,
		low = 3,
		veryLow = 4,
	}

	public interface RefItem
	{
		int RefCount { get; set; }
		void OnFree();
	}

	public interface SyncActionBehaviour : ActionBehaviour
	{
		void AddOnReady(Action action);
		bool IsReady { get; }
	}
}
