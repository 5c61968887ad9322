/*
 * Moves a RectTransform's anchoredPosition along a Bézier curve through from, the control points
 * and to, at an even speed along the path. Start builds the point array and samples the curve into
 * normalized cumulative distances. Progress converts each eased rate into the curve parameter that
 * covers that fraction of the path length. CancelCondition never fires, so only the duration ends
 * the tween; Finish is inherited from TweenPosition.
 */
using UnityEngine;
using System.Linq;

//
// 位置トゥイーン
//
public class TweenBezierPosition: TweenPosition
{
	[SerializeField] private Vector2[]	controlPoints = new Vector2[0];
	
	private float[]		distances = new float[TweenBezierPosition.n+1];
	/// <summary>
	/// Sample count: the curve is split into 64 segments, giving 65 cumulative distance entries.
	/// </summary>
	private const int	n = 64;
	/// <summary>
	/// Scratch array holding [from, control points..., to]; it is grown only when too short and is
	/// overwritten by each Bezier evaluation.
	/// </summary>
	private Vector2[]	vectors;

	// トゥイーンアニメ開始
	public static TweenBezierPosition Begin(GameObject tweenObject, float duration, Vector2 to, Vector2[] controlPoints)
	{
		var tweenPosition = tweenObject.AddComponent<TweenBezierPosition>();
		tweenPosition.duration		= duration;
		tweenPosition.to			= to;
		tweenPosition.from			= tweenObject.GetComponent<RectTransform>().anchoredPosition;
		tweenPosition.controlPoints	= controlPoints;
		return tweenPosition;
	}

	// トゥイーンアニメ開始 待機時間付き
	public static TweenBezierPosition Begin(GameObject tweenObject, float duration, float wait, Vector2 to, Vector2[] controlPoints)
	{
		var tweenPosition = TweenBezierPosition.Begin(tweenObject, duration, to, controlPoints);
		tweenPosition.wait = wait;
		return tweenPosition;
	}

	public float Distance { get; private set; }

	private void Start()
	{
		if (this.vectors == null || this.vectors.Length < this.controlPoints.Length + 2)
		{
			this.vectors = new Vector2[this.controlPoints.Length+2];
		}
		this.vectors[0] = from;
		this.controlPoints.CopyTo(this.vectors, 1);
		this.vectors[this.controlPoints.Length+1] = to;
		
		// ベジェ曲線の各ポイントでの距離を計算する
		this.CalcBezierDistance();
	}

	protected override bool CancelCondition(bool reverse)
	{
		return false;
	}

	protected override void Progress(float rate)
	{
		// 割合を等距離の場合に補正する
		var i = 0;
		for (i=0; i<n-1; ++i)
		{
			if (distances[i] <= rate && rate <= distances[i+1])
			{
				break;
			}
		}
		var r = (rate - distances[i]) / (distances[i+1]-distances[i]);
		// Equals (i + r) / n. For example, rate 0.5 between distances[30]=0.49 and
		// distances[31]=0.51 gives r 0.5 and t = 30.5/64 ≈ 0.477.
		r = (i*(1-r)+(1+i)*r)/n;
		this.GetComponent<RectTransform>().anchoredPosition = Bezier(r);
	}
	
	// ベジェ曲線の距離を計算し、保持する
	private void CalcBezierDistance()
	{
		// A path of no length (from==to, no control points) gets evenly spaced fractions instead.
		this.distances = new float[TweenBezierPosition.n+1];
		var p = from;
		this.distances[0] = 0;
		for (var i=1; i<TweenBezierPosition.n+1; ++i)
		{
			float t = (float)i / TweenBezierPosition.n;
			var val = Bezier(t);
			this.distances[i] = this.distances[i-1] + Vector2.Distance(p, val);
			p = val;
		}
		this.Distance = this.distances[TweenBezierPosition.n];
		for (var i=0; i<TweenBezierPosition.n+1; ++i)
		{
			this.distances[i] = this.Distance > 0 ? this.distances[i] / this.Distance : (float)i / TweenBezierPosition.n;
		}
	}

	// ベジェ曲線
	private static Vector2 Bezier(Vector2[] vectors, float t)
	{
		// De Casteljau reduction in place: each pass lerps neighbouring points and drops one live
		// point, until vectors[0] holds the point at t; the input array's contents are
		// overwritten.
		for (var i=vectors.Length; i>1; --i)
		{
			for (var j=0; j<i-1; ++j)
			{
				vectors[j] = Vector2.Lerp(vectors[j], vectors[j + 1], t);
			}
		}
		return vectors[0];
	}

	// ベジェ曲線
	private Vector2 Bezier(float t)
	{
		if (this.vectors == null || this.vectors.Length < this.controlPoints.Length + 2)
		{
			this.vectors = new Vector2[this.controlPoints.Length+2];
		}
		// Refilled on every call because the static Bezier overwrites the array.
		this.vectors[0] = this.from;
		this.controlPoints.CopyTo(this.vectors, 1);
		this.vectors[this.controlPoints.Length+1] = this.to;
		return Bezier(this.vectors, t);
	}
}
