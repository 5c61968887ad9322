/*
 * Turns XML child elements into graphic models. Each Create switch accepts the element names
 * allowed in one context (plain graphics, sprites, merge sources, generic graphics, blend layers);
 * the #comment case returns null and any other unknown name throws. The CreateGraphics extension
 * overloads pick the switch by the static type of the calling model. _Create runs it over every
 * element, drops nulls and materialises an array, so models are built once and bad names fail
 * inside the caller's constructor.
 */
using UnityEngine;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using Bravonex;
using Bravonex.Helper;

namespace ObjectModel
{
	static class GraphicFactory
	{
		/// <summary>
		/// Accepts only picture and webp; reached through the BaseImage overload.
		/// </summary>
		static IGraphic CreateGraphic(XElement e, IImageManager manager)
		{
			switch (e.Name.LocalName)
			{
				case "picture":
					return new NormalSpriteModel(e, manager.RemoteRoot);
				case "webp":
					return new WebPSpriteModel(e, manager.RemoteRoot);
				case "#comment":
					return null;
				default:
					throw new System.Exception("Undefined graphic:" + e.Name);
			}
		}
		/// <summary>
		/// Sprite context: adds merge and large to the plain sources, but not laminate or blend
		/// effects.
		/// </summary>
		static ISingleSprite CreateSprite(XElement e, IImageManager manager)
		{
			switch (e.Name.LocalName)
			{
				case "picture":
					return new NormalSpriteModel(e, manager.RemoteRoot);
				case "webp":
					return new WebPSpriteModel(e, manager.RemoteRoot);
				case "merge":
					return new MergedSpriteModel(e, manager);
				case "large":
					return new Large(e, manager);
				case "#comment":
					return null;
				default:
					throw new System.Exception("Undefined sprite:" + e.Name);
			}
		}
		/// <summary>
		/// Merge sources allow only picture and webp, so a large element cannot hold another large
		/// or a merge.
		/// </summary>
		static IMergeSprite CreateMergeSprite(XElement e, IImageManager manager)
		{
			switch (e.Name.LocalName)
			{
				case "picture":
					return new NormalSpriteModel(e, manager.RemoteRoot);
				case "webp":
					return new WebPSpriteModel(e, manager.RemoteRoot);
				case "#comment":
					return null;
				default:
					throw new System.Exception("Undefined sprite:" + e.Name);
			}
		}
		/// <summary>
		/// Widest set: the sprite kinds plus laminate; used by the Image overload.
		/// </summary>
		static IGenericGraphic CreateGenericGraphic(XElement e, IImageManager manager)
		{
			switch (e.Name.LocalName)
			{
				case "picture":
					return new NormalSpriteModel(e, manager.RemoteRoot);
				case "webp":
					return new WebPSpriteModel(e, manager.RemoteRoot);
				case "merge":
					return new MergedSpriteModel(e, manager);
				case "laminate":
					return new Laminate(e, manager);
				case "large":
					return new Large(e, manager);
				case "#comment":
					return null;
				default:
					throw new System.Exception("Undefined generic graphic:" + e.Name);
			}
		}
		/// <summary>
		/// Blend layers: image sources plus colour effects; MergedSpriteModel stacks these in
		/// element order.
		/// </summary>
		static IMergeTexture CreateBlend(XElement e, IImageManager manager)
		{
			switch (e.Name.LocalName)
			{
				case "picture":
					return new NormalSpriteModel(e, manager.RemoteRoot);
				case "webp":
					return new WebPSpriteModel(e, manager.RemoteRoot);
				case "large":
					return new Large(e, manager);
				case "grayscale":
					return new Grayscale(e);
				case "blur":
					return new Blur(e);
				case "softlight":
					return new Softlight(e);
				case "hardlight":
					return new Hardlight(e);
				case "tint":
					return new Tint(e);
				case "#comment":
					return null;
				default:
					throw new System.Exception("Undefined blend:" + e.Name);
			}
		}
		/// <summary>
		/// The Type : TResult constraint makes the cast an upcast; ToArray forces every factory
		/// call now rather than on later enumeration.
		/// </summary>
		static IEnumerable<TResult> _Create<Type, TResult>(IEnumerable<XElement> elems,IImageManager manager, System.Func<XElement, IImageManager, Type> factory) where Type : TResult
		{
			return elems.Select(e => (TResult)factory(e,manager)).Where(g => g != null).ToArray();
		}
		/// <summary>
		/// Shorthand for when the factory's type is also the result type.
		/// </summary>
		static IEnumerable<Type> _Create<Type>(IEnumerable<XElement> elems,IImageManager manager, System.Func<XElement, IImageManager, Type> factory)
		{
			return _Create<Type, Type>(elems, manager, factory);
		}
		public static IEnumerable<IGraphic> CreateGraphics(this BaseImage im, IEnumerable<XElement> elems,IImageManager manager)
		{
			return _Create<IGraphic>(elems, manager, CreateGraphic);
		}
		public static IEnumerable<IGenericGraphic> CreateGraphics(this Image im, IEnumerable<XElement> elems,IImageManager manager)
		{
			// Same filtering as _Create, written inline.
			return elems.Select(e => CreateGenericGraphic(e, manager)).Where(g => g != null).ToArray();
		}
		public static IEnumerable<ISpriteGraphic> CreateGraphics(this Single im, IEnumerable<XElement> elems, IImageManager manager)
		{
			// Builds ISingleSprite models but exposes them as ISpriteGraphic.
			return _Create<ISingleSprite, ISpriteGraphic>(elems, manager,CreateSprite);
		}
		public static IEnumerable<ISingleSprite> CreateGraphics(this ScreenImage im, IEnumerable<XElement> elems, IImageManager manager)
		{
			return _Create<ISingleSprite>(elems, manager, CreateSprite);
		}
		/// <summary>
		/// More specific than the BaseImage overload, so AnimeSprite gets the sprite switch and its
		/// frames may also be merge or large elements.
		/// </summary>
		public static IEnumerable<ISingleSprite> CreateGraphics(this AnimeSprite im, IEnumerable<XElement> elems, IImageManager manager)
		{
			return _Create<ISingleSprite>(elems, manager, CreateSprite);
		}
		public static IEnumerable<IMergeTexture> CreateGraphics(this MergedSpriteModel im, IEnumerable<XElement> elems, IImageManager manager)
		{
			return _Create<IMergeTexture>(elems, manager, CreateBlend);
		}
		public static IEnumerable<ISingleSprite> CreateGraphics(this Laminate im, IEnumerable<XElement> elems, IImageManager manager)
		{
			return _Create<ISingleSprite>(elems, manager, CreateSprite);
		}
		public static IEnumerable<IMergeSprite> CreateGraphics(this Large im,IEnumerable<XElement> elems,IImageManager manager)
		{
			// Large then requires exactly two results from this.
			return _Create<IMergeSprite>(elems,manager,CreateMergeSprite);
		}
		public static IEnumerable<ISingleSprite> CreateGraphics(this Movie im, IEnumerable<XElement> elems, IImageManager manager)
		{
			return _Create<ISingleSprite>(elems, manager, CreateSprite);
		}
	}
}
