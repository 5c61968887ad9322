/*
 * Configures the shared sound component for background music. It sets the bgm type, a default
 * name, an endless-style default count and loop points read from attributes. Its step content
 * creates the live sound through AddBGM, passing those loop points.
 */
using System;
using Bravonex.Helper;
using Bravonex.Scenario;
using UnityEngine;


namespace Bravonex.XML.Scenario
{
    public class BGM : SoundBase
    {
        public BGM(System.Xml.Linq.XElement e)
            : base(e)
        {
            type        = BravonexSoundPlayer.Type.bgm;

            name        = e.AttributeStrictString("name", "__bgm__");
            // With the -1 default, count is below zero, so SoundBase.StepContent.Forward keeps
            // this music in the record state's sound list and it is written into save data.
            count       = new EvaluateInt(e.AttributeString("count"), -1);
            loopStart   = e.AttributeFloat("loop_start", 0.0f);
            loopEnd     = e.AttributeFloat("loop_end", -1.0f);

        }

        protected override IStepContent MyCreateStep(NovelManager manager)
        {
            return new MyStepContent(this, manager);
        }

        public class MyStepContent : SoundBase.StepContent
        {
            private BGM     bgm;
            public MyStepContent(BGM sound, NovelManager manager)
                : base(sound, manager)
            {
                this.bgm        = sound;
            }

            protected override BravonexSound Main(BravonexSoundPlayer player, Lib.Asset.AssetFactory<AudioClip> factory)
            {
                return player.AddBGM(bgm.name, bgm.src, bgm.loopStart, bgm.loopEnd, factory);
            }
        }
    }
}
