/*
 * Shared base for sound components. It parses the source, volume and duration here; subclasses set
 * the type, name, count and loop points. Each component holds one asset factory, made by whichever
 * comes first of Reserve, Load or building a step, and every step of the component shares it.
 * Forward updates the record state's sound list and keeps the entry it replaces, so Backward can
 * restore it. CreatePlay works on the live player: it replaces any live sound of the same name
 * through the subclass's Main, then sets count and volume, and returns no play.
 */
using System.Linq;
using System.Xml.Linq;
using Bravonex.Helper;
using Bravonex.Scenario;
using UnityEngine;
using System;

namespace Bravonex.XML.Scenario
{
    public abstract class SoundBase : XComponentBase
    {
        protected BravonexSoundPlayer.Type type;

        protected string name;
        protected string src;
        /// <summary>
        /// Volume defaults to 1.0. Duration is in milliseconds and defaults to 0.
        /// </summary>
        protected Evaluate<float> volume;
        protected Evaluate<float> duration;
        protected Evaluate<int> count;
        protected float loopStart;
        protected float loopEnd;

        protected Lib.Asset.AssetFactory<AudioClip>    factory;


        protected abstract IStepContent MyCreateStep(NovelManager manager);


        public SoundBase(System.Xml.Linq.XElement e)
            :base(e)
        {
            src                         = e.AttributeString("src");
            volume                      = new EvaluateFloat(e.AttributeString("volume"), 1.0f);
            duration                    = new EvaluateFloat(e.AttributeString("duration"), 0.0f);
        }

        public override IStepContent CreateStep(NovelManager manager, Class.ConstantValueTable table)
        {
            // The constant table is not used; the subclass builds the step.
            return MyCreateStep(manager);
        }


        public override void Reserve(int nest, NovelManager manager, Class.ConstantValueTable table)
        {
            // file
            {
                // A factory is made only when src is present and none exists yet. A component
                // without src never gets one, so Main then receives null.
                if(src != null && factory == null)
                {
                    factory             = BravonexAssetCache.Instance.CreateFactoryByStrategy<AudioClip>(Asset.CreateAudio.New(manager.RemoteRoot, src));
                }

                if(factory != null)
                {
                    factory.Download(false, null, null);
                }
            }
        }

        public override void Load(bool isForward, bool isPlaying, NovelManager manager, Class.ConstantValueTable table)
        {
            // file
            {
                if(src != null && factory == null)
                {
                    factory             = BravonexAssetCache.Instance.CreateFactoryByStrategy<AudioClip>(Asset.CreateAudio.New(manager.RemoteRoot, src));
                }

                // While playing, nothing is created here. Otherwise one asset is created from the
                // factory and released at once.
                if(isPlaying == false && factory != null)
                {
                    var asset       = factory.Create();
                    asset.Release();
                }
            }
        }


        public abstract class StepContent : StepContentBase, ITextStepContent
        {
            private SoundBase      soundBase;
            private NovelManager    manager;

            private float           volume;
            private float           duration;
            private int             count;

            private Record.Sound      prevSound;


            protected abstract BravonexSound Main(BravonexSoundPlayer player, Lib.Asset.AssetFactory<AudioClip> factory);


            public StepContent(SoundBase sound, NovelManager manager)
            {
                this.soundBase          = sound;
                this.manager            = manager;

                // The same lazy creation as in Reserve and Load, so a step works even if neither
                // has run.
                if(sound.src != null && sound.factory == null)
                {
                    sound.factory       = BravonexAssetCache.Instance.CreateFactoryByStrategy<AudioClip>(Asset.CreateAudio.New(manager.RemoteRoot, sound.src));
                }
            }

            public override bool Forward(bool onPlay, Record.State state)
            {
                // The values are evaluated on every Forward and kept for CreatePlay. Duration goes
                // from milliseconds to seconds, for example 2000 to 2.0f.
                volume                  = soundBase.volume.Eval();
                duration                = soundBase.duration.Eval() * 0.001f;
                count                   = soundBase.count.Eval();

                // Entries are matched by name. Only the first match is saved for Backward.
                var _prev               = state.Sounds.FirstOrDefault(s => s.Name == soundBase.name);

                if(_prev == null)
                {
                    prevSound           = null;

                    // Only a negative count, such as the BGM default -1, puts an entry into the
                    // record. A finite count leaves no entry to restore from save data.
                    if(count < 0)
                    {
                        var _newSound           = new Record.Sound(soundBase.name, soundBase.src, soundBase.type, volume, soundBase.loopStart, soundBase.loopEnd);
                        state.Sounds.Add(_newSound);
                    }
                }

                else
                {
                    prevSound               = _prev.Clone();

                    // When src is set, the old entry is replaced, and a new one is added only for
                    // a negative count. When src is absent, only the existing entry's volume
                    // changes.
                    if(soundBase.src != null)
                    {
                        state.Sounds.RemoveAll(s => s.Name == soundBase.name);

                        if(count < 0)
                        {
                            var _newSound           = new Record.Sound(soundBase.name, soundBase.src, soundBase.type, volume, soundBase.loopStart, soundBase.loopEnd);
                            state.Sounds.Add(_newSound);
                        }
                    }

                    else
                    {
                        // This changes the record's own entry in place; prevSound holds a clone
                        // with the old volume.
                        _prev.Volume            = volume;
                    }
                }

                return true;
            }

            public override bool Backward(Record.State state)
            {
                // Every entry with this name is removed. A clone of the saved one is added back,
                // so the saved copy stays unshared and Backward can run again. If there was no
                // earlier entry, the name is simply absent afterwards.
                state.Sounds.RemoveAll(s => s.Name == soundBase.name);

                if(prevSound != null)
                {
                    state.Sounds.Add(prevSound.Clone());
                }

                return true;
            }

            public override ActionBehaviour CreatePlay(Record.State state)
            {
                var _player             = manager.SoundPlayer;
                var _sound              = _player.FindSound(soundBase.name);

                if(_sound == null)
                {
                    _sound                  = Main(_player, soundBase.factory);
                }

                else
                {
                    // A live sound with the same name is always replaced. One that is already
                    // dying has its death sped up, and any other is stopped and destroyed at once,
                    // before Main creates the new one.
                    if(_sound.IsDead == true)
                    {
                        _sound.AccelerateDeath();
                    }

                    else
                    {
                        _sound.StopAndDestroyImmediate();
                    }

                    _sound                  = Main(_player, soundBase.factory);
                }

                // Count, volume and duration come from the last Forward, so Forward must run
                // before CreatePlay.
                _sound.SetCount(count);

                _sound.ChangeVolume(volume, duration);

                // Null is returned, so play never waits for the sound to finish.
                return null;
            }
        }
    }
}
