/*
 * Makes play wait for a named thread of the main thread. Forward and Backward leave the record
 * untouched. CreatePlay looks the thread up by name and wraps its play action, and that wrapper's
 * callback fires when the thread's play reports its end. If no thread has that name, no play is
 * returned and nothing waits.
 */
using System.Xml.Linq;
using Bravonex.Class;
using Bravonex.Helper;
using Bravonex.Scenario;

namespace Bravonex.XML.Scenario
{
    // スレッドの終了を待つ。
    public class Join : XComponentBase
    {
        private string          name;

        public Join(XElement e)
            : base(e)
        {
            name = e.AttributeNNStrictString("name");
        }

        public override IStepContent CreateStep(NovelManager manager, ConstantValueTable table)
        {
            return new StepContent(this, manager);
        }

        public override bool CullReserve()
        {
            return true;
        }

        public class StepContent : StepContentBase, ITextStepContent
        {
            private Join               join;
            private NovelManager        manager;
            public StepContent(Join join, NovelManager manager)
            {
                this.join               = join;
                this.manager            = manager;
            }

            public override bool Forward(bool onPlaying, Record.State state)
            {
                return true;
            }

            public override bool Backward(Record.State state)
            {
                return true;
            }

            public override ActionBehaviour CreatePlay(Record.State state)
            {
                var _thread             = manager.MainThread.FindThread(join.name);

                // A thread that cannot be found yields null, so the join finishes at once instead
                // of failing.
                if(_thread != null)
                {
                    return new PlayContent(_thread.PlayAction);
                }

                return null;
            }



            public class PlayContent : ActionBehaviour, SyncActionBehaviour
            {
                private Callback                callback;
                private ActionBehaviour         threadPlay;


                public PlayContent(ActionBehaviour threadPlay)
                {
                    callback            = new Callback();

                    this.threadPlay     = threadPlay;
                    // The thread's play is the only thing that calls this callback, so HasEnded
                    // follows the thread's completion.
                    this.threadPlay.AddCallBack(() => callback.Call());
                }

                public void AddOnReady(System.Action action)
                {
                    // The action runs at once, which matches IsReady always being true.
                    action.Call();
                }

                public bool IsReady
                {
                    get
                    {
                        return true;
                    }
                }

                public void AddCallBack(System.Action action)
                {
                    callback.AddAction(action);
                }

                public bool HasEnded
                {
                    get
                    {
                        return callback.Status;
                    }
                }

                /// <summary>
                /// Update is left empty because this object does not drive the thread's play; that
                /// play advances elsewhere.
                /// </summary>
                public void Update()
                {
                }

                public void Skip()
                {
                    // Skipping the join skips the thread's play itself, which in turn fires the
                    // callback registered in the constructor.
                    threadPlay.Skip();
                }
            }

        }
    }
}
