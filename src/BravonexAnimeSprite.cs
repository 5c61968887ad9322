using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Shows its sprites in turn, each for its duration in seconds, over and over.
/// </summary>
public class BravonexAnimeSprite : BravonexSpriteGraphic {
	public class SpriteDuration {
		public Sprite sprite;
		public float duration;
	}

	SpriteDuration[] frames;
	int frame;
	float time;

	public IEnumerable<SpriteDuration> Sprites {
		set {
			frames = value.ToArray();
			frame = 0;
			time = 0;
			Sprite = frames[0].sprite;
		}
	}

	void Update() {
		if (frames == null)
			return;
		time += Time.deltaTime;
		while (time >= frames[frame].duration) {
			time -= frames[frame].duration;
			frame = (frame + 1) % frames.Length;
		}
		Sprite = frames[frame].sprite;
	}
}
