/*
 * Stops a named sound or the BGM. Forward turns the millisecond duration into seconds, clones the
 * first record sound with that name and removes every sound with it. Backward adds one clone back.
 * CreatePlay asks the sound player to stop the sound over the duration.
 */
using System;
using System.Xml.Linq;
using System.Linq;
using Bravonex.Helper;
using Bravonex.Scenario;
using Bravonex.Class;

namespace Bravonex.XML.Scenario
{
	public class SoundStop : XComponentBase
	{
		string name;
		Evaluate<float> duration;

		public SoundStop(XElement e, BravonexSoundPlayer.Type type) : base(e)
		{
			// A sound needs a name, while BGM defaults to "__bgm__"; any other type value leaves
			// name null.
			switch (type) {
			case BravonexSoundPlayer.Type.sound:
				name = e.AttributeNNStrictString("name");
				break;
			case BravonexSoundPlayer.Type.bgm:
				name = e.AttributeStrictString("name", "__bgm__");
				break;
			}
			duration = new EvaluateFloat(e.AttributeString("duration"));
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
			SoundStop sound;
			NovelManager manager;
			float duration;
			Record.Sound prevSound;

			public StepContent(SoundStop sound, NovelManager manager)
			{
				this.sound = sound;
				this.manager = manager;
			}


			public override bool Forward(bool onPlaying, Record.State state)
			{
				// For example a duration of 500 becomes 0.5f seconds, which CreatePlay passes to
				// Stop.
				duration = sound.duration.Eval() * 0.001f;
				Record.Sound recordSound = state.Sounds.FirstOrDefault(s => s.Name == sound.name);
				prevSound = null;
				if (recordSound != null) {
					prevSound = recordSound.Clone();
				}
				state.Sounds.RemoveAll(s => s.Name == sound.name);
				return true;
			}
			public override bool Backward(Record.State state)
			{
				if (prevSound != null) {
					// Only the first match was saved, so if several sounds shared the name,
					// Backward brings back just one.
					state.Sounds.Add(prevSound.Clone());
				}
				return true;
			}
			public override ActionBehaviour CreatePlay(Record.State state)
			{
				manager.SoundPlayer.Stop(sound.name, duration);
				return null;
			}			
		}
	}
}
