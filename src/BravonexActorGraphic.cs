using UnityEngine;

/// <summary>
/// An actor's sprite, which can take part in a crossfade to another pose without the two
/// showing through each other: the old sprite stays below (SetBefore1), the new one fades in above
/// it (SetAfter), and a copy of the old one fades out on top (SetBefore2). T is the progress.
/// </summary>
public class BravonexActorGraphic : BravonexSpriteGraphic {
	enum Part { whole, before1, before2, after }

	Part part;

	public float T {
		set { TransProgress = value; }
	}

	public void SetBefore1() {
		part = Part.before1;
	}

	public void SetBefore2() {
		part = Part.before2;
	}

	public void SetAfter() {
		part = Part.after;
	}

	/// <summary>
	/// Back to a plain sprite after the crossfade.
	/// </summary>
	public void Unset() {
		part = Part.whole;
		Apply();
	}

	protected override float Opacity {
		get {
			switch (part) {
			case Part.before2:
				return base.Opacity * (1 - TransProgress);
			case Part.after:
				return base.Opacity * TransProgress;
			default:
				return base.Opacity;
			}
		}
	}
}
