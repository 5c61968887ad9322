/*
 * Lays out message components inside a rectangle and plays them back page by page. MessageIterator
 * turns a sequence of components into positions in the area, wrapping lines at the area width and
 * starting a new page, with y reset, every maxLines lines; the page index is the group id. The
 * layout is lazy, so positions are computed only as MessageAction pulls them. MessageAction
 * populates each position, running one animation at a time within the current group, and
 * MessageActionEnumerator hands out one wrapper per group, each moving the shared action on to the
 * next page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Bravonex.Helper;

namespace Bravonex.Class
{
	public class MessageGenerator
	{
		private readonly float defaultLineSpace;
		private readonly Rect rootArea;
		/// <summary>
		/// Must be positive, because it is both the divisor for the page index and the modulus for
		/// page breaks.
		/// </summary>
		private int maxLines;

		public MessageGenerator (Rect area, int maxLines)
		{
			defaultLineSpace = 0f;
			this.rootArea = area;
			this.maxLines = maxLines;
		}

		public MessageIterator CreateIterator ()
		{
			return new MessageIterator (this);
		}

		public IEnumerable<ActionBehaviour> CreateActionByGroup (IEnumerable<ComponentPosition> e, GameObject parent, float duration)
		{
			return new MessageActionEnumerable (e, parent, duration);
		}

		public struct ComponentPosition
		{
			public Vector2 position;
			public int groupId;
			public IMessageComponentArray array;

			public ComponentPosition (IMessageComponentArray array, Vector2 position, int groupId)
			{
				this.position = position;
				this.array = array;
				this.groupId = groupId;
			}
		}

		public class MessageIterator
		{
			private MessageGenerator generator;
			private List<float> indents;
			private Vector2 pointer;
			private int line;
			private List<IMessageComponentArray> currentLine;

			public MessageIterator (MessageGenerator generator)
			{
				this.generator = generator;
				this.indents = new List<float> ();
				this.pointer = Vector2.zero;
				this.line = 0;
				this.currentLine = new List<IMessageComponentArray> ();
			}

			Vector2 CurrentPosition {
				get {
					// pointer.x already starts a wrapped line at the innermost open indent.
					return new Vector2 (pointer.x + generator.rootArea.x, pointer.y + generator.rootArea.y);
				}
			}

			public IEnumerable<MessageGenerator.ComponentPosition> AllocateMessages (IEnumerable<IMessageComponentArray> arrayList)
			{
				foreach (IMessageComponentArray array in arrayList.Where(a => a != null)) {

					//indentの処理は文章が長くなる前に行わないと不自然に折り返される可能性がある
					if (array.IndentClose) {
						// Needs a matching earlier IndentOpen, since it removes the innermost
						// entry. It runs before the wrap check, so a close right after a forced
						// break already lets the next line start at the outer indent.
						this.indents.RemoveAt (indents.Count - 1);
						continue;
					}

					//改行処理
					if (pointer.x >= generator.rootArea.width) {
						float height = generator.defaultLineSpace;
						if (this.currentLine.Count > 0) {
							height = (from a in this.currentLine select a.GetHeight ()).Max ();
						}
						pointer.x = indents.Count>0 ? indents [indents.Count - 1] : 0 ;
						pointer.y += height;
						line++;
						if (line % generator.maxLines == 0) {
							//画面もクリア
							pointer.y = 0;
						}
						currentLine.Clear ();
					}

					if (array.ForceBreak) {
						// Puts x past any area width so the next component triggers a wrap; the
						// break itself yields nothing, but its height still counts toward the
						// line.
						pointer.x = float.MaxValue / 2;
						currentLine.Add (array);
						continue;
					}

					//指定した位置に表示する場合の分岐
					var position = array.PreferencePosition;
					if (position != null) {
						// Fixed-position components neither advance the pointer nor join the line,
						// so the flowing text around them is unaffected.
						yield return new ComponentPosition(array, position.Position(generator.rootArea) , line / generator.maxLines);
						continue;
					}

					//文字分割を行わない
					if (array.DisabledSplit) {
						currentLine.Add (array);
						yield return new ComponentPosition(array, CurrentPosition, line / generator.maxLines);
						pointer.x += array.GetWidth ();
						continue;
					}

					if (array.IndentOpen) {
						indents.Add (pointer.x);
						continue;
					}

					if(array is DummyMessage) {
						if (!array.Ignore) {
							yield return new ComponentPosition (array, CurrentPosition, line / generator.maxLines);
						}
						continue;
					}

					// The check is strict: a component that ends exactly at the width does not fit
					// and goes to splitting.
					if (array.GetWidth () + pointer.x < generator.rootArea.width) {
						currentLine.Add (array);
						yield return new ComponentPosition (array, CurrentPosition, line / generator.maxLines);
						pointer.x += array.GetWidth ();
					} else {
						//現在の行に収まりきらない文字列の分割
						int i = 0;
						// Each entry is the running width up to that character. i counts the
						// characters that fit before the one that crosses the width; a line that
						// holds nothing yet keeps at least one, so the remainder always moves on.
						float[] widthList = array.GetWidthList ().ToArray ();
						foreach (var width in widthList) {
							if (width + pointer.x >= generator.rootArea.width && (i > 0 || currentLine.Count > 0)) {
								break;
							}
							i++;
						}

						// All running widths fit, so only the last character can overflow, and the
						// whole component is kept on this line.
						if (i >= widthList.Length) {
							currentLine.Add (array);
							yield return new ComponentPosition (array, CurrentPosition, line / generator.maxLines);
							pointer.x += array.GetWidth ();
						} else {
							PairOfIMessageComponentArrays pair = array.SplitArray (i);
							currentLine.Add (pair.First);
							yield return new ComponentPosition(pair.First, CurrentPosition, line / generator.maxLines);
							// By the break condition widthList[i] reaches the width, so x ends at
							// or past it and the recursive call wraps before placing the rest.
							// Example: width 100, x 60 and advances of 10 give 70, 80, 90, 100; i
							// stops at 3, three characters are placed, x becomes 100, and the
							// remainder starts the next line.
							pointer.x += widthList [i];
							foreach (var d in AllocateMessages (new IMessageComponentArray[] { pair.Second })) {
								yield return d;
							}
						}
					}
					continue;
				}
			}
		}

		private class MessageAction : ActionBehaviour
		{
			private IEnumerator<ComponentPosition> iterator;
			private GameObject parent;
			private float duration;
			private ActionBehaviour currentAction;
			private bool hasNext;
			private int groupId;
			public int currentGroupId;
			private Callback endCallback;

			public event Action EachCallback;

			public MessageAction (IEnumerable<ComponentPosition> enumerable, GameObject parent, float duration)
			{
				this.iterator = enumerable.GetEnumerator ();
				this.parent = parent;
				this.duration = duration;
				this.currentAction = null;
				// Priming the enumerator starts the lazy layout and decides whether there is
				// anything to show at all.
				hasNext = this.iterator.MoveNext ();
				this.groupId = 0;
				this.currentGroupId = 0;
				this.endCallback = new Callback ();
				EachCallback = delegate {
				};
				this.endCallback.Status = !hasNext;
			}

			public void AddCallBack (Action action)
			{
				endCallback.AddAction (action);
			}

			public void Update ()
			{
				// At most one animation runs at a time: the loop waits on an unfinished one and,
				// once it ends, moves straight on to the next position in the same call.
				while ((currentAction != null || hasNext) && groupId == currentGroupId) {
					//各位置への表示のアニメーション
					if (currentAction != null) {
						currentAction.Update ();
						if (currentAction.HasEnded) {
							currentAction = null;
						} else {
							break;
						}
					}
					
					//次の文字の呼び出し
					if (hasNext) {
						ComponentPosition pos = this.iterator.Current; 
						// y is negated so that lines further down the layout, which have larger y,
						// end up lower.
						var p = new Vector2(pos.position.x, -pos.position.y);
						this.groupId = pos.groupId;
						if (groupId > currentGroupId) {
							// The next group's position is left as Current, without MoveNext, so
							// it is the first one read once currentGroupId reaches it; until then
							// EachCallback fires on every Update.
							break;
						}
						//childsに格納し、追加する子オブジェクトがあるメッセージはアニメーションする
						currentAction = pos.array.Populate (CreateDiv (pos.groupId), p, duration, pos.groupId);
					}
					hasNext = iterator.MoveNext ();
				}

				if (groupId > currentGroupId) {
					EachCallback ();
				}

				//全てが終わったら終了
				endCallback.Status = !hasNext && currentAction == null;
			}

			public void Skip ()
			{
				if (this.groupId == currentGroupId) {
					if (currentAction != null) {
						currentAction.Skip ();
						currentAction = null;
					}

					// Every remaining position of the current group is shown at once; the first
					// position of another group is started as an animation and consumed before the
					// loop stops.
					while (hasNext) {
						var e = iterator.Current;
						var p = new Vector2 (e.position.x, -e.position.y);
						this.groupId = e.groupId;
						if (this.groupId != currentGroupId) {
							currentAction = e.array.Populate (CreateDiv (e.groupId), p, duration, e.groupId);
							hasNext = this.iterator.MoveNext ();
							break;
						}
						
						e.array.PopulateImmediate (CreateDiv (e.groupId), p, e.groupId);
						hasNext = this.iterator.MoveNext ();
					}
				}

				if (groupId > currentGroupId) {
					EachCallback ();
				}
				endCallback.Status = !hasNext && currentAction == null;
			}

			GameObject CreateDiv (int groupId)
			{
				// Each group gets its own child object named after its id, found again on later
				// calls, so the components of a page share one parent.
				Transform child = parent.transform.FindChild (groupId.ToString ());
				if (child == null) {
					//グループの切り替えは親を切り替えることで行う
					child = new GameObject (groupId.ToString ()).transform;
					child.SetParent (parent.transform);
					child.localPosition = Vector3.zero;
				}
				//グループ代わりに親を作る
				return child.gameObject;
			}

			public bool HasEnded {
				get {
					return endCallback.Status;
				}
			}
		}

		private class MessageActionWrapper : ActionBehaviour
		{
			private MessageAction action;
			private Callback callback;

			public MessageActionWrapper (MessageAction action, int groupId)
			{
				this.action = action;
				callback = new Callback ();
				// Constructing a wrapper moves the shared action on to this group, so creating the
				// next wrapper starts the next page even if this one is unfinished.
				action.currentGroupId = groupId;
				action.EachCallback += delegate {
					callback.Call ();
				};
				action.AddCallBack (delegate {
					callback.Call ();
				});
			}

			public void AddCallBack (Action action)
			{
				callback.AddAction (action);
			}

			public void Update ()
			{
				action.Update ();
			}

			public void Skip ()
			{
				action.Skip ();
			}

			public bool HasEnded {
				get {
					return callback.Status;
				}
			}


		}

		private class MessageActionEnumerable : System.Collections.Generic.IEnumerable<ActionBehaviour>
		{
			private MessageActionEnumerator enumerator;

			public MessageActionEnumerable (IEnumerable<ComponentPosition> enumerable, GameObject parent, float duration)
			{
				MessageAction action = new MessageAction (enumerable, parent, duration);
				this.enumerator = new MessageActionEnumerator (action);
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator ()
			{
				return this.GetEnumerator ();
			}

			public System.Collections.Generic.IEnumerator<ActionBehaviour> GetEnumerator ()
			{
				return this.enumerator;
			}
		}

		private class MessageActionEnumerator : IEnumerator<ActionBehaviour>
		{
			private MessageAction action;

			private List<MessageActionWrapper> wrappers;
			private int groupId;

			public MessageActionEnumerator (MessageAction action)
			{
				this.action = action;
				this.wrappers = new List<MessageActionWrapper> ();
				this.groupId = -1;
			}

			object System.Collections.IEnumerator.Current {
				get {
					return this.Current;
				}
			}

			public bool MoveNext ()
			{
				if (action.HasEnded) {
					return false;
				}
				// groupId starts at -1, so the first wrapper plays group 0. MoveNext stops only
				// when the shared action has ended, not when its current group has.
				MessageActionWrapper wrapper = new MessageActionWrapper (this.action, ++groupId);
				wrappers.Add (wrapper);
				return true;
			}

			public void Reset ()
			{
				throw new NotSupportedException ();
			}

			public void Dispose ()
			{
			}

			public ActionBehaviour Current {
				get {
					return this.wrappers.Last ();
				}
			}
		}

	}
}
