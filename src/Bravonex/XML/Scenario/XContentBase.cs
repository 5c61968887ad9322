/*
 * Base types for scenario content read from XML elements. XContentBase keeps a content id and a
 * cached step: OnStep builds it once through the subclass's CreateStep. OnAwake, OnForward and
 * OnBackward then need that step and throw if OnStep has not run or ClearStep has dropped it. Each
 * of these four calls logs ErrorMessage before rethrowing. TextBase is a separate text source
 * without a cached step, whose inner StepContent yields one plain text message.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Bravonex.Helper;
using Bravonex.Lib.Asset;
using Bravonex.Record;
using Bravonex.Scenario;
using BravonexScenario = Bravonex.Scenario;
using Bravonex.Class;
using UnityEngine;

namespace Bravonex.XML.Scenario
{
	#region ContentBase

// IContentが本来の意味でのIContent基底クラスで、XContentBaseを経由するのはXAssetContent,XWordCompontの分け隔てで必要
	public abstract class XContentBase : IContent, XAssetContent, XContent
	{
		string debug;
		public XContentBase( XElement e )
		{
			// The optional debug attribute is empty when absent and only serves to tag error
			// messages.
			debug = e.AttributeString( "debug" , string.Empty );
		}

		public int ContentId { get; set; }

		public virtual bool CullReserve()
		{
			return false;
		}
		public virtual string ErrorMessage()
		{
			// For ContentId 12 on a class named XFoo with debug "intro" this gives
			// "contentID:12/Error occured on XFoo:intro".
			return "contentID:" + ContentId + "/Error occured on " + GetType().Name + ":" + debug;
		}

		public virtual void Load( bool isForward , bool isPlaying , NovelManager manager , ConstantValueTable table )
		{
		}

		public virtual bool IsWord { get { return false; } }

		public virtual void Reserve( int nest , NovelManager manager , ConstantValueTable table )
		{
		}
		//IContent
		public XContent Content { get { return this; } }
		IStepContent step;
		public IStepContent Step {
			get { return step; }
			protected set { step = value; }
		}
		//IContent

		public void ClearStep()
		{
			step = null;
		}

		public abstract IStepContent CreateStep( NovelManager manager , ConstantValueTable table );

		
		public ActionBehaviour OnAwake( NovelManager manager , State state )
		{
			try {
				if ( Step == null ) {
					throw new Exception( "Not Initialized step" );
				}
				// The manager is told which content woke before the play behaviour is built from
				// the step.
				manager.ContentAwake( ContentId );

				return step.CreatePlay( state );
			} catch {
				Debug.LogError( ErrorMessage() );
				// A bare throw keeps the original exception and its stack trace after logging.
				throw;
			}
		}

		public virtual void OnStep( NovelManager manager , ConstantValueTable table )
		{
			try {
				if ( step == null ) {
					// The step is built once and reused on later calls until ClearStep resets it
					// to null.
					step = CreateStep( manager , table );
				}
			} catch {
				Debug.LogError( ErrorMessage() );
				throw;
			}
		}

		public void OnForward( bool onPlay , State state )
		{
			try {
				if ( Step == null ) {
					throw new Exception( "Not Initialized step" );
				}
				step.ForwardWrapper( onPlay , state );
			} catch {
				Debug.LogError( ErrorMessage() );
				throw;
			}
		}

		public void OnBackward( State state )
		{
			try {
				if ( Step == null ) {
					throw new Exception( "Not Initialized step" );
				}
				step.BackwardWrapper( state );
			} catch {
				Debug.LogError( ErrorMessage() );
				throw;
			}
		}
	}
	#endregion

	#region Drama ぶっちゃけセリフ

	public abstract class XComponentBase : XContentBase, XWordComponent, XComponent
	{
		public XComponentBase( XElement e ) : base( e ) {}

		public ITextStepContent CreateWordStep( NovelManager manager , ConstantValueTable table )
		{
			// Builds a fresh step on every call and does not store it in the cached step that
			// OnAwake, OnForward and OnBackward use.
			return CreateStep( manager , table );
		}
	}

	#endregion

	#region TextBase

	public abstract class TextBase : XAssetContent, XWordComponent
	{
		public TextBase() {}

		public virtual void Reserve( int nest , NovelManager manager , ConstantValueTable table )
		{
		}

		public virtual bool CullReserve()
		{
			// Unlike XContentBase, which answers false, text answers true here.
			return true;
		}


		public void Load( bool isForward , bool isPlaying , NovelManager manager , ConstantValueTable table )
		{
		}

		public abstract ITextStepContent CreateWordStep( NovelManager manager , ConstantValueTable table );

		//Inner Class

		public abstract class StepContent : ITextStepContent
		{
			public string Speaker {
				get { return null; }
			}

			/// <summary>
			/// Plain text has no state to move, so forward and backward report success without
			/// doing anything.
			/// </summary>
			public bool ForwardWrapper( bool onPlaying , State state )
			{
				return true;
			}

			public bool BackwardWrapper( State state )
			{
				return true;
			}

			public abstract string Text { get; }

			public IEnumerable<IMessageComponentArray> Message( WordParams parent )
			{
				// Exactly one message is produced, carrying this step's text with the parent's
				// style, charset and position.
				yield return new TextMessage( Text , parent.Style , parent.Charset , parent.Position );
			}
		}
	}
	#endregion
}
