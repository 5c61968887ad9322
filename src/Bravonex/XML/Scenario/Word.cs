/*
 * Shows one line of dialogue with an optional voice clip. The element gives an id, voice, attr,
 * clear and nowait flags, and a Span holding the inline content. Reserve notifies the manager,
 * starts the voice download without waiting, and reserves the span. The StepContent wraps the
 * span's word step and exposes its speaker, text and a backlog entry. CreatePlay adds the message
 * to the shared text container and returns a PlayContent that plays the message's actions one at a
 * time. Auto-advance starts once both the voice and the first text segment have finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

using Bravonex;
using Bravonex.Helper;
using Bravonex.Lib.Asset;
using Bravonex.Record;
using Bravonex.Scenario;
using Bravonex.Asset;
using Bravonex.Class;

namespace Bravonex.XML.Scenario {
    public class Word : XContentBase {
        private int id;
        private string voice;
        private string attr;
        private bool clear;
        private bool noWait;
        private Span components;

        public override bool IsWord {
            get {
                return true;
            }
        }

        public Word(XElement e)
            : base(e) {
            this.id = e.AttributeInt("id");
            this.voice = e.AttributeString("voice");
            this.attr = e.AttributeString("attr");
            // clear defaults to true and nowait to false.
            this.clear = e.AttributeBool("clear", true);
            this.noWait = e.AttributeBool("nowait", false);
            this.components = new Span(e);
        }
        public override IStepContent CreateStep(NovelManager manager, ConstantValueTable table) {
            return new StepContent(this, manager, table);
        }

        public override void Reserve(int nest, NovelManager manager, ConstantValueTable table) {
            manager.OnWordReserve.Call(this.id);
            if (this.voice != null) {
                var asset = Bravonex.Asset.CreateAudio.New(manager.RemoteRoot, this.voice);
                var factory = BravonexAssetCache.Instance.CreateFactoryByStrategy<AudioClip>(asset);
                //恐らくボイスはスキップの際に無視されるのでブロックしないほうがいい
                factory.Download(false, null, null);
            }
            this.components.Reserve(nest, manager, table);
        }
        public override void Load(bool isForward, bool isPlaying, NovelManager manager, ConstantValueTable table) {
            this.components.Load(isForward, isPlaying,manager, table);
        }

        public class StepContent : StepContentBase, ITextStepContent, IStepContent {
            private Word word;
            private NovelManager manager;
            private ConstantValueTable table;
            private ITextStepContent step;
            private BacklogManager.MyItem backlogItem;
            public StepContent(Word word, NovelManager manager, ConstantValueTable table) {
                this.word = word;
                this.manager = manager;
                this.table = table;
                this.step = word.components.CreateWordStep(manager, table);
                // The backlog entry is built once here, from the wrapped step's text and speaker.
                this.backlogItem = new BacklogManager.StandardItem() {
                    ContentId = word.ContentId,
                    Word = word.id,
                    Text = step.Text,
                    Speaker = step.Speaker,
                };
                
            }
            public override BacklogManager.MyItem BacklogItem {
                get { return this.backlogItem; }
            }

            public override string Speaker {
                get {
                    return step.Speaker;
                }
            }

            public override string Text {
                get {
                    return step.Text;
                }
            }

            public override bool Forward(bool onPlaying, State state) {
                return step.ForwardWrapper(onPlaying, state);
            }
            public override bool Backward(State state) {
                return step.BackwardWrapper(state);
            }

            public override global::Bravonex.Helper.ActionBehaviour CreatePlay(State state) {
                var container = this.manager.TextContainer;
                if (container == null) {
                    throw new Exception("No text container.");
                }
                // ClearIf runs before this word's clear flag is stored. It therefore acts on the
                // value left by the previous word, and this word's flag applies to the next one.
                container.ClearIf();
                container.ClearNext = this.word.clear;
                var components = step.Message(
                    new WordParams(table: this.table));
                var play = new PlayContent(container.Add(components), container, this.word.noWait);
                play.AddCallBack(manager.WordEnd);
                manager.WordStart(this.word.id, this.word.ContentId, this.word.attr, this.Speaker, this.Text);
                // WordWait is raised at the end of every segment.
                play.EachCallback += index => {
                    manager.WordWait();
                };

                // The sync has two members: the voice playback and the end of the first text
                // segment. When both are done, StartAutoCount runs. Segments after the first start
                // the auto count directly. So if segment 0 ends while the voice is still playing,
                // auto-advance waits for the voice.
                var synchronize = new Synchronize();
                using (var members = synchronize.Start()) {
                    // play.OnReady is handed to the voice player. Until it is called,
                    // PlayContent's Update and Skip do nothing.
                    this.manager.VoicePlayer.Play(this.word.voice, play.OnReady, members.Add());
                    var firstTextCallback = members.Add();
                    play.EachCallback += index => {
                        if (index == 0) {
                            firstTextCallback();
                        } else {

                            StartAutoCount();
                        }
                    };
                }
                synchronize.AddCallback(StartAutoCount);
                return play;
            }
            /// <summary>
            /// Starts the auto player with manager.Next as the action to run.
            /// </summary>
            private void StartAutoCount() {
                manager.VoicePlayer.AutoPlayer._Start(manager.Next);
            }

            /// <summary>
            /// Walks the message's actions one at a time. index is the position of the current
            /// action. The callback's Status doubles as HasEnded and becomes true once the
            /// enumerator runs out.
            /// </summary>
            public class PlayContent : ActionBehaviour {
                private IEnumerator<ActionBehaviour> iterator;
                private BravonexTextContainer container;
                private int index;
                private Callback callback;
                private System.Action onReady;
                private bool isReady;
                private bool noWait;

                public PlayContent(IEnumerable<ActionBehaviour> actions, BravonexTextContainer container, bool noWait) {
                    this.iterator = actions.GetEnumerator();
                    this.container = container;
                    this.noWait = noWait;
                    this.index = 0;
                    this.callback = new Callback();
                    this.isReady = false;
                    this.onReady = () => {
                        this.isReady = true;
                    };
                    this.EachCallback = a => { };
                    // An empty action sequence ends immediately.
                    this.callback.Status = !this.iterator.MoveNext();

                    if (!this.callback.Status) {
                        // The closure reads the index field when it runs, so it reports the
                        // position of the action that just finished.
                        this.iterator.Current.AddCallBack(() => {
                            this.EachCallback(this.index);
                        });
                    }
                }

                public event Action<int> EachCallback;

                public System.Action OnReady {
                    get { return this.onReady; }
                }


                public bool HasEnded {
                    get { return this.callback.Status; }
                }
                /// <summary>
                /// Only the current action is updated. With nowait the play moves on as soon as
                /// that action ends; otherwise it waits for Skip.
                /// </summary>
                public void Update() {
                    if (!this.isReady || this.HasEnded) {
                        return;
                    }
                    this.iterator.Current.Update();
                    if (this.iterator.Current.HasEnded && this.noWait) {
                        this.GoNext();
                    }
                }
                /// <summary>
                /// The first Skip finishes the current action, and a second Skip moves to the next
                /// one.
                /// </summary>
                public void Skip() {
                    if (!this.isReady || this.HasEnded) {
                        return;
                    }
                    if (this.iterator.Current.HasEnded) {
                        GoNext();
                    } else {
                        this.iterator.Current.Skip();
                    }
                }


                //コンテナのテキストをすべて表示し、次のPlayに移る
                private void GoNext() {
                    // Moving to action 1 calls EnableText(1). When no action is left, the play
                    // ends and no callback is attached.
                    var b = this.iterator.MoveNext();
                    if (b) {
                        this.container.EnableText(++this.index);
                    }
                    this.callback.Status = !b;
                    if (!this.callback.Status) {
                        this.iterator.Current.AddCallBack(() => {
                            this.EachCallback(this.index);
                        });
                    }
                }
                public void AddCallBack(System.Action action) {
                    this.callback.AddAction(action);
                }
            }
        }

        
    }
}
