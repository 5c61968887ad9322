using System.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;
using Bravonex.Helper;
using Bravonex.Record;
using Bravonex.XML.Scenario;
using Bravonex.Class;

namespace Bravonex.Scenario
{
    /// <summary>
    /// Step procedure.
    /// </summary>
    public class StepProcedure : StepContentBase, ITextStepContent, IStepProcedure<IContent>
    {
        List<IContent> list;
        LoadObserver<IContent> observer;

        State state;
        NovelManager manager;
        ConstantValueTable table;

        bool isCompleted;
        int recordIndex;
        int playIndex;

        /// <summary>
        /// Initializes a new instance of the <see cref="Bravonex.Scenario.StepProcedure"/> class.
        /// </summary>
        /// <param name="state">State.</param>
        /// <param name="manager">Manager.</param>
        /// <param name="table">Table.</param>
        public StepProcedure(State state, NovelManager manager, ConstantValueTable table)
        {
            list = new List<IContent>();
            observer = new LoadObserver<IContent>(this, manager, table);
            this.state = state;
            this.manager = manager;
            this.table = table;
            recordIndex = 0;
            playIndex = 0;
            isCompleted = false;
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Bravonex.Scenario.StepProcedure"/> is completed.
        /// </summary>
        /// <value><c>true</c> if is completed; otherwise, <c>false</c>.</value>
        public bool IsCompleted {
            get
            {
                return isCompleted;
            }
            set
            {
                isCompleted = value;
            }
        }

        /// <summary>
        /// Gets the count.
        /// </summary>
        /// <value>The count.</value>
        public int Count
        {
            get
            {
                return list.Count;
            }
        }

        /// <summary>
        /// Gets the index of the record.
        /// </summary>
        /// <value>The index of the record.</value>
        public int RecordIndex
        {
            get
            {
                return recordIndex;
            }
        }

        /// <summary>
        /// Gets the index of the play.
        /// </summary>
        /// <value>The index of the play.</value>
        public int PlayIndex
        {
            get
            {
                return playIndex;
            }
        }

        /// <summary>
        /// Gets the state.
        /// </summary>
        /// <value>The state.</value>
        public State State {
            get
            {
                return state;
            }
            set
            {
                // Copies into the held state instead of replacing it, so holders of the old
                // reference see the new values.
                state.Copy(value);
            }
        }

        /// <summary>
        /// Gets the manager.
        /// </summary>
        /// <value>The manager.</value>
        public NovelManager Manager
        {
            get
            {
                return manager;
            }
        }

        /// <summary>
        /// Item the specified index.
        /// </summary>
        /// <param name="index">Index.</param>
        public IContent Item(int index)
        {
            // Out-of-range indices give null rather than throwing, which GetPlay uses as the end
            // of the list.
            if (index < 0 || index >= list.Count)
                return null;
            return list[index];
        }

        /// <summary>
        /// Gets the list.
        /// </summary>
        /// <value>The list.</value>
        public IEnumerable<IContent> List
        {
            get
            {
                return list;
            }
        }

        /// <summary>
        /// Push the specified item.
        /// </summary>
        /// <param name="item">Item.</param>
        public void Push(IContent item)
        {
            // Word contents register their id with the load observer before being added to the
            // list.
            if (item.IsWord)
            {
                observer.PushWordId(item.ContentId);
            }
            list.Add(item);
        }

        /// <summary>
        /// Push the specified items.
        /// </summary>
        /// <param name="items">Items.</param>
        public void Push(IEnumerable<IContent> items)
        {
            // The sequence is enumerated twice, once here and once by AddRange, so a lazy source
            // runs twice.
            foreach (var i in items.Where(i=>i.IsWord))
            {
                observer.PushWordId(i.ContentId);
            }
            list.AddRange(items);
        }

        /// <summary>
        /// Dummy.
        /// </summary>
        /// <param name="onPlaying">If set to <c>true</c> on playing.</param>
        /// <param name="state">State.</param>
        public override bool Forward(bool onPlaying, State state)
        {
            return true;
        }

        /// <summary>
        /// Dummy.
        /// </summary>
        /// <param name="state">State.</param>
        public override bool Backward(State state)
        {
            return true;
        }

        /// <summary>
        /// Forward notification loads once as not playing and, when playing, once more as playing.
        /// </summary>
        void NotifyForward(IContent content, bool isPlaying, bool load)
        {
            if (load)
            {
                observer.Load(content.ContentId, true, false);
                if (isPlaying)
                {
                    observer.Load(content.ContentId, true, true);
                }
            }
        }

        void NotifyBackward(IContent content, bool load)
        {
            if (load)
            {
                observer.Load(content.ContentId, false, false);
            }
        }

        /// <summary>
        /// Gets the play.
        /// </summary>
        /// <returns>The play.</returns>
        /// <param name="nonStep">If set to <c>true</c> non step.</param>
        public ActionBehaviour GetPlay(bool nonStep)
        {
            var content = Item(playIndex);
            if (content == null)
            {
                return null;
            }
            // In step mode the content is stepped, loaded and moved forward, and the record index
            // advances; in non-step mode only the play index moves.
            if (nonStep == false)
            {
                content.OnStep(manager, table);
                // Loading is notified only for word contents or for the content with id 0.
                NotifyForward(content, true, content.IsWord || content.ContentId == 0);
                // The line is the executing one while it moves forward, so a local value change
                // saves past it.
                manager.ContentAwake(content.ContentId);
                content.OnForward(true, state);
                recordIndex++;
            }
            var behaviour = content.OnAwake(manager, state);
            Action call = ()=>
            {
                // The play index advances when the behaviour ends, or at once when the content has
                // no behaviour.
                playIndex++;
            };
            if (behaviour != null)
            {
                behaviour.AddCallBack(call);
            }
            else call.Call();
            return behaviour;
        }

        /// <summary>
        /// Steps the forward if.
        /// </summary>
        /// <returns>The forward if.</returns>
        /// <param name="condition">Condition.</param>
        public IContent StepForwardIf(Func<IContent, bool> condition)
        {
            IContent current = null;
            try
            {
                // The record and play indices move together; the loop stops at the first content
                // failing the condition or at the end of the list.
                while (recordIndex < list.Count && condition(current = list[recordIndex]))
                {
                    if (current.Step == null)
                    {
                        current.OnStep(manager, table);
                    }
                    current.OnForward(false, state);
                    ++recordIndex;
                    ++playIndex;
                }
            }
            catch (Exception e)
            {
                // An exception stops the stepping where it happened and is only logged, so the
                // indices stay at the content reached.
                Debug.LogException(e);
            }
            if (recordIndex < list.Count)
            {
                NotifyForward(current, false, true);
            }
            return current;
        }

        /// <summary>
        /// Steps the backward if.
        /// </summary>
        /// <returns>The backward if.</returns>
        /// <param name="condition">Condition.</param>
        public IContent StepBackwardIf(Func<IContent, bool> condition)
        {
            IContent current = null;
            try
            {
                while (true)
                {
                    --recordIndex;
                    --playIndex;
                    // Indices are decremented first and restored after the loop, so they end on
                    // the first content that failed the condition, or on 0 at the start of the
                    // list.
                    if (recordIndex < 0 || !condition(current = list[recordIndex])) break;
                    if (current.Step == null)
                    {
                        current.OnStep(manager, table);
                    }
                    current.OnBackward(state);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            ++recordIndex;
            ++playIndex;
            if (recordIndex > 0)
            {
                // current is the content that failed the condition; at the start of the list no
                // content failed it.
                NotifyBackward(current, true);
            }
            return current;
        }

        /// <summary>
        /// Steps to.
        /// </summary>
        /// <returns>The to.</returns>
        /// <param name="contentId">Content identifier.</param>
        public IContent StepTo(int contentId)
        {
            // This compares a list index with a content id; backward stepping stops below the id,
            // forward stepping stops at the first content whose id reaches it.
            if (recordIndex > contentId)
            {
                return StepBackwardIf(content => content.ContentId >= contentId);
            }
            else
            {
                return StepForwardIf(content => content.ContentId < contentId);
            }
        }

        /// <summary>
        /// Gets the backward list.
        /// </summary>
        /// <value>The backward list.</value>
        public IEnumerable<IContent> BackwardList
        {
            get
            {
                return list;
            }
        }

        /// <summary>
        /// Creates the play.
        /// </summary>
        /// <returns>The play.</returns>
        /// <param name="state">State.</param>
        public override ActionBehaviour CreatePlay(State state)
        {
            var play = new IterativeStepPlay(this);
            // Only available after CreatePlay has run; ToNext does nothing before that.
            toNext = play.ToNext;
            return play;
        }

        Action toNext;

        /// <summary>
        /// Method for text contents.
        /// </summary>
        public void ToNext()
        {
            toNext.Call();
        }
    }
}
