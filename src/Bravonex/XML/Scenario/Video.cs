/*
 * Plays a full-screen movie from a raw asset downloaded through the asset cache. One factory per
 * element is created lazily, by Reserve or by the first StepContent, and stored on the Video with
 * its path so both share it. Building a StepContent marks the movie path as seen in global state.
 * The first time a movie is seen it plays with hidden controls; later plays can be cancelled by
 * input. CreatePlay waits for the download, plays the movie, and returns a counter that finishes
 * on either success or failure.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

using Bravonex;
using Bravonex.Helper;
using Bravonex.Lib.Asset;
using Bravonex.Lib.Xkomachi;
using Bravonex.Record;
using Bravonex.Scenario;
using Bravonex.Asset;
using Object = UnityEngine.Object;

namespace Bravonex.XML.Scenario {
    public class Video : XContentBase {
        private string src;
        private string path;
        private Color background;
        private AssetFactory<byte[]> factory;
        public Video(XElement e)
            : base(e) {
            this.src = e.AttributeNNString("src");
            // The background defaults to opaque black, written as #ff000000. Color.black is also
            // used when parsing fails.
            if (!e.AttributeString("background", "#ff000000").TryParse(out this.background)) {
                this.background = Color.black;
            }
        }

        public override IStepContent CreateStep(NovelManager manager, Class.ConstantValueTable table) {
            return new StepContent(this, manager);
        }
        public override void Reserve(
            int nest,
            NovelManager manager,
            Class.ConstantValueTable table) {
            // The factory is created only once per element; later Reserve calls only start the
            // download again.
            if (this.factory == null) {
                var asset = Bravonex.Asset.CreateRaw.New(manager.RemoteRoot, this.src);
                this.factory = BravonexAssetCache.Instance.CreateFactoryByStrategy<byte[]>(asset as global::Bravonex.Lib.Asset.IAssetStrategy<byte[]>);
                this.path = asset.Path;
            }
            if (this.factory != null) {
                this.factory.Download(false, null, null);
            }
        }

        public class StepContent : StepContentBase, ITextStepContent, IStepContent {
            private NovelManager manager;
            private string path;
            private Color background;
            private AssetFactory<byte[]> factory;
            private bool cancelable;

            public StepContent(Video video, NovelManager manager) {
                this.manager = manager;
                if (video.factory == null) {
                    var asset = Bravonex.Asset.CreateRaw.New(manager.RemoteRoot, video.src);
                    video.factory = BravonexAssetCache.Instance.CreateFactoryByStrategy<byte[]>(asset as global::Bravonex.Lib.Asset.IAssetStrategy<byte[]>);
                    this.path = video.path = asset.Path;
                } else {
                    this.path = video.path;
                }
                this.factory = video.factory;
                this.background = video.background;

                // The seen flag is keyed by the asset path in global state and is written here,
                // when the step is built, not when the movie plays. Cancelling is allowed only if
                // an earlier step already set the flag.
                var seen = this.manager.GlobalState[this.path] as IBoolType;
                this.cancelable = seen != null && seen.ToBool();
                if (!this.cancelable) {
                    this.manager.GlobalState[this.path] = new BoolType(true);
                }
            }

            public override bool Forward(bool onPlay,State state) {
                return true;
            }

            public override bool Backward(State state) {
                return true;
            }

            public override ActionBehaviour CreatePlay(State state) {
                // Sounds already marked dead have their end hastened before the movie starts.
                foreach (var _sound in this.manager.SoundPlayer.Sounds.Where(s => s.IsDead)) {
                    _sound.AccelerateDeath();
                }
                var waiter = new SyncedCounter();
                using (var syncMembers = waiter.Sync()) {
                    // One sync member is added, and it is called from both the success and the
                    // failure callbacks, so the counter completes even when the download fails.
                    var onFinish = syncMembers.Add();
                    this.factory.Download(
                        false,
                        () =>{
                            if (this.cancelable) {
                                Handheld.PlayFullScreenMovie(this.path, this.background, FullScreenMovieControlMode.CancelOnInput);
                            } else {
                                Handheld.PlayFullScreenMovie(this.path, this.background, FullScreenMovieControlMode.Hidden);
                            }
                            onFinish.Call();
                        },
                        () => {
                            onFinish.Call();
                        });
                }
                
                waiter.Duration = 20;
                waiter.CallUpdate = t => {};
                
                return waiter;
            }
        }
    }
}
