/*
 * Configures the shared sound component for one-shot sounds. The name is required, the count
 * defaults to 1 and there are no loop points. Its step content creates the live sound through
 * AddSound.
 */
using System.Xml.Linq;
using Bravonex.Record;
using Bravonex.Helper;
using Bravonex.Scenario;
using Bravonex.XML.Scenario;
using UnityEngine;


namespace Bravonex.XML.Scenario
{
    public class Sound : SoundBase
    {
        public Sound(System.Xml.Linq.XElement e)
            : base(e)
        {
            type        = BravonexSoundPlayer.Type.sound;

            name        = e.AttributeNNStrictString("name");
            // With the default of 1, count is not below zero, so Forward never adds this sound to
            // the record state's sound list, although it still removes an earlier entry of the
            // same name when src is set.
            count       = new EvaluateInt(e.AttributeString("count"), 1);
            loopStart   = 0.0f;
            loopEnd     = -1.0f;
        }

        protected override IStepContent MyCreateStep(NovelManager manager)
        {
            return new MyStepContent(this, manager);
        }

        public class MyStepContent : SoundBase.StepContent
        {
            private Sound     sound;
            public MyStepContent(Sound sound, NovelManager manager)
                : base(sound, manager)
            {
                this.sound      = sound;
            }

            protected override BravonexSound Main(BravonexSoundPlayer player, Lib.Asset.AssetFactory<AudioClip> factory)
            {
                return player.AddSound(sound.name, sound.src, factory);
            }
        }
    }
}
