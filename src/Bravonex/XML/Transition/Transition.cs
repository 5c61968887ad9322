/*
 * Builds screen transitions from XML elements and runs them between two layers. TransitionFactory
 * picks a class by element name. Each transition's Start creates its own material and attaches it
 * to the next layer's camera. It returns a counter whose callbacks set up the camera, advance the
 * shader's _TransitionTime on each update, and finally detach and destroy the material. Universal
 * also loads a rule texture through an asset factory that Reserve, Load or Start creates on first
 * use.
 */
using Bravonex.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using BravonexLib = Bravonex.Lib.Asset;
using Bravonex.Asset;

namespace Bravonex.XML.Transition
{
	public class BaseTransition
	{
		string name;

		public BaseTransition( XElement e )
		{
			name = e.AttributeStrictString( "name" );
		}
		public string Name { get { return name; } }
		public virtual void Reserve( NovelManager manager )
		{

		}

		public virtual void Load( NovelManager manager )
		{

		}
	}
	internal static class TransitionFactory
	{
		private static Dictionary<string , int> ResCount;

		private static TransitionInterface Create( XElement e )
		{
			// Only the element's local name is matched, so "fade" and "universal" are the accepted
			// kinds and any other name throws.
			switch ( e.Name.LocalName ) {
				case "fade": return new CrossFade( e );
				case "universal": return new Universal( e );
				default: throw new NotSupportedException( "Unknown transition:" + e.Name.LocalName );

			}
		}

		public static IEnumerable<TransitionInterface> CreateTransitions( IEnumerable<XElement> list )
		{
			// The query is lazy: elements become transitions, and unknown names throw, only when
			// the result is enumerated.
			return from e in list
				   select Create( e ) into t
				   where t != null
				   select t;
		}
	}

	public class CrossFade : BaseTransition , TransitionInterface
	{
		public CrossFade( XElement e )
			: base( e )
		{
		}

		public IEventCounter Start( NovelManager manager , BravonexLayer main , BravonexLayer next )
		{
			var mat = new Material( Shader.Find( "Bravonex/Transition/CrossFade" ) );
			// next is dereferenced here without a check, so Start needs a non-null next layer.
			next.BravonexCamera.TransitionMaterial = mat;
			mat.SetFloat( "_TransitionTime" , 0f );
			return new UpdateCounter() {
				CallFront = () => {
					if ( next != null ) {
						next.InitCamera = true;
					}
				} ,
				CallUpdate = t => {
					// t goes straight into the shader on each update, and both layers are asked to
					// render so the blend has both images.
					mat.SetFloat( "_TransitionTime" , t );
					if ( main != null ) {
						main.EnableRendering();
					}
					if ( next != null ) {
						next.EnableRendering();
					}
				} ,
				CallBack = () => {
					if ( next != null ) {
						next.BravonexCamera.TransitionMaterial = null;
					}
					// Each Start makes its own material, so the end callback destroys it once the
					// transition is over.
					UnityEngine.Object.Destroy( mat );
				}
			};
		}
	}

	public class Universal : BaseTransition , TransitionInterface
	{
		static Shader shader;

		string ruleImage;
		float smoothness;

		BravonexLib.AssetFactory<Texture2D> factory;

		public Universal( XElement e )
			: base( e )
		{
			ruleImage = e.AttributeNNString( "rule" );
			smoothness = e.AttributeFloat( "smoothness" , 0f );
		}

		private static Shader GetShader()
		{
			if ( shader == null ) {
				// The shader is looked up once and then shared by all Universal instances through
				// the static field.
				shader = Shader.Find( "Bravonex/Transition/Universal" );
			}
			return shader;
		}

		public IEventCounter Start( NovelManager manager , BravonexLayer main , BravonexLayer next )
		{
			var mat = new Material( GetShader() );
			mat.SetFloat( "_Smoothness" , smoothness );
			mat.SetFloat( "_TransitionTime" , 0f );
			next.BravonexCamera.TransitionMaterial = mat;
			var counter = new SyncedCounter();

			// 初回リソースロード
			if ( factory == null ) {
				factory = BravonexAssetCache.Instance.CreateFactoryByStrategy<Texture2D>( CreateTexture.New( manager.RemoteRoot , ruleImage ) );
			}
			var ins = factory.Create();
			using ( var members = counter.Sync() ) {
				// One sync member is registered for the rule texture and is signalled from the
				// load callback once the texture is bound.
				var callback = members.Add();
				// リソースDL作業は逆表示時や先行ロード等で重複する恐れがある
				// ここではロードから完了時の処理は掴むようにしている。
				ins.AddLoadCallback( tex => {
					tex.filterMode = FilterMode.Bilinear;
					mat.SetTexture( "_RuleTex" , tex );
					callback.Call();
				} );
			}

			counter.CallFront = () => {
				if ( next != null ) {
					next.InitCamera = true;
				}
			};
			counter.CallUpdate = t => {
				mat.SetFloat( "_TransitionTime" , t );
				if ( main != null ) {
					main.EnableRendering();
				}
				if ( next != null ) {
					next.EnableRendering();
				}
			};
			counter.CallBack = () => {
				// The texture instance taken in Start is released here, after the transition
				// finishes.
				ins.Release();
				if ( next != null ) {
					next.BravonexCamera.TransitionMaterial = null;
				}
				UnityEngine.Object.Destroy( mat );
			};

			return counter;
		}


		public override void Reserve( NovelManager manager )
		{
			if ( factory == null ) {
				factory = BravonexAssetCache.Instance.CreateFactoryByStrategy<Texture2D>( CreateTexture.New( manager.RemoteRoot , ruleImage ) );
			}
			// Only starts downloading the rule image; no texture instance is taken.
			factory.Download();
		}

		public override void Load( NovelManager manager )
		{
			if ( factory == null ) {
				factory = BravonexAssetCache.Instance.CreateFactoryByStrategy<Texture2D>( CreateTexture.New( manager.RemoteRoot , ruleImage ) );
			}
			// Creates an instance and releases it at once, so Load itself keeps nothing.
			factory.Create().Release();
		}
	}
}
