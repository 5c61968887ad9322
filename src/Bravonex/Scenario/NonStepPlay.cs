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
    /// Plays the contents of a step procedure without stepping through them, running every content
    /// from the play index on in one update until one is still running or an interrupt is raised.
    /// </summary>
    internal class NonStepPlay : ActionBehaviour, IStepPlayer
    {
        protected IStepProcedure<IContent> step;
        protected Callback callbacks;
        protected ActionBehaviour play;
        protected bool interrupted;
        protected bool proceeded;

        public NonStepPlay(IStepProcedure<IContent> step)
        {
            this.step = step;
            callbacks = new Callback();
            freezed = false;
            interrupted = false;
            isSkipping = false;
            proceeded = false;
        }

        bool freezed;
        bool isSkipping;

        protected bool Freezed
        {
            get { return freezed; }
        }

        void Freeze()
        {
            freezed = true;
        }

        public int RecordIndex
        {
            get
            {
                return step.RecordIndex;
            }
        }

        public bool HasEnded
        {
            get
            {
                return callbacks.Status;
            }
        }

        protected void CheckIfAllContentsCalled()
        {
            // Ended only once the procedure is marked complete and every pushed content has
            // started playing.
            callbacks.Status = step.IsCompleted && step.PlayIndex >= step.Count;
        }

        public void Interrupt()
        {
            // A skip builds and runs its own callback chain, so an interrupt raised during it is
            // refused.
            if (isSkipping)
            {
                throw new InvalidOperationException("Cannot interrupt the thread skipping.");
            }
            interrupted = true;
        }

        protected virtual ActionBehaviour GetPlay()
        {
            return step.GetPlay(true);
        }

        protected void AssignPlayAndSetCallback()
        {
            play = GetPlay();
            if (play != null)
                play.AddCallBack(() =>
                {
                    // Clearing the field lets the next loop pass in Update fetch the following
                    // content.
                    play = null;
                });
        }

        public void Update()
        {
            if (Freezed)
            {
                return;
            }
            // The update just after a proceed is swallowed, so the content reached is not played
            // in the same frame.
            if (proceeded)
            {
                proceeded = false;
                return;
            }
            while (step.PlayIndex < step.Count)
            {
                if (play == null)
                {
                    AssignPlayAndSetCallback();
                }
                if (play != null)
                {
                    play.Update();
                }
                // A content with no behaviour, or one that ended within this update, lets the loop
                // go straight on to the next content.
                if ((play != null && !play.HasEnded) || interrupted)
                {
                    break;
                }
            }
            CheckIfAllContentsCalled();
            // The interrupt flag lasts for one update only.
            interrupted = false;
        }

        public virtual void Skip()
        {
            if (Freezed)
            {
                return;
            }
            isSkipping = true;
            Action action = () =>
            {
                callbacks.Call();
            };
            // The chain is built back to front, so the first content after the record index runs
            // first and the last one's callback leads to the final call to the callbacks.
            foreach (var _content in step.List.Skip(step.RecordIndex + 1).Reverse())
            {
                var _func = action;
                action = () =>
                {
                    // Each content is woken, updated once and skipped at once; its callback runs
                    // the rest of the chain.
                    var behaviour = _content.OnAwake(step.Manager, step.State);
                    if (behaviour != null)
                    {
                        behaviour.Update();
                        behaviour.Skip();
                        behaviour.AddCallBack(_func);
                    }
                    else _func.Call();
                };
            }
            if (play == null)
            {
                play = GetPlay();
            }
            if (play == null)
                action.Call();
            else
            {
                play.AddCallBack(action);
                // The update may end the play and clear the field through its callback, hence the
                // null check before skipping.
                play.Update();
                if (play != null)
                {
                    play.Skip();
                }
            }
            isSkipping = false;
            // After a skip, both Update and Skip do nothing for the rest of this player's life.
            Freeze();
        }

        public void AddCallBack(System.Action action)
        {
            callbacks.AddAction(action);
        }
    }
}
