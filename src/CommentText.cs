/*
 * Drives one comment label on a panel. Text, Color and Size restyle the label, and PseudoTop
 * places it vertically. Setting Position picks the mode: 1 starts a right-to-left scroll, and any
 * other value centres the label horizontally. Both modes destroy the object after
 * durationInSeconds, and OnDestroyAct is then called with the label. Conflict compares two
 * scrolling labels using the speeds worked out when Position was set.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scrolling or fixed comment label; needs Text, Outline and RectTransform on the same object.
/// PanelWidth and PanelHeight are shared by all labels and must be set before Position or PseudoTop.
/// </summary>
public class CommentText : MonoBehaviour {
	/// <summary>
	/// Lifetime in seconds in both modes; in scrolling mode it is also the divisor that sets the
	/// speed.
	/// </summary>
	[SerializeField] private int durationInSeconds;
	
	public static float PanelWidth;
	public static float PanelHeight;
	
	public string Text {
		set { GetComponent<Text>().text = value; }
	}
	
	public Color Color {
		set {
			GetComponent<Text>().color = value;
			// The outline contrasts with the fill: a fill whose grayscale is above 0.5, such as
			// white at 1, gets a black outline, and darker fills such as black at 0 get a white
			// one.
			GetComponent<Outline>().effectColor = value.grayscale > 0.5f ? Color.black : Color.white;
		}
	}
	
	[SerializeField] private int smallSize = 25;
	[SerializeField] private int mediumSize = 35;
	[SerializeField] private int largeSize = 45;
	
	public int Size {
		// 0 gives the large size, 1 the medium size, and any other value the small size.
		set { GetComponent<Text>().fontSize = value == 0 ? largeSize : value == 1 ? mediumSize : smallSize; }
	}
	
	private float velocity;

	public int Position {
		set {
			if (value == 1) {
				// Speed is set so the label covers the panel width plus its own width in
				// durationInSeconds: a panel of 800, a label of 200 and 4 seconds give 250 units
				// per second.
				velocity = (PanelWidth + GetComponent<RectTransform>().rect.width) / durationInSeconds;
				StartCoroutine(Move());
			} else {
				// Fixed mode hangs the label from its top-centre pivot at half the panel width.
				GetComponent<RectTransform>().pivot = new Vector2(0.5f, 1);
				var anchoredPosition2D = GetComponent<RectTransform>().anchoredPosition;
				anchoredPosition2D.x = PanelWidth / 2;
				GetComponent<RectTransform>().anchoredPosition = anchoredPosition2D;
				
				StartCoroutine(ScheduledDestroy());
			}
		}
	}
	
	private float pseudoTop;
	public float PseudoTop {
		get { return pseudoTop; }
		set {
			pseudoTop = value;
			
			var pos = pseudoTop;
			
			// Both loops step by PanelHeight minus Height and rely on Height being smaller than
			// PanelHeight. The first moves pos up until the label's bottom is at or above
			// -PanelHeight, and the second moves it down until pos is at most 0. With PanelHeight
			// 600 and Height 50, a value of -1200 becomes -650 and then -100, and a value of 100
			// becomes -450.
			for (; pos - Height < -PanelHeight; pos += PanelHeight - Height);
			while (pos > 0) pos -= PanelHeight - Height;

			var anchoredPosition2D = GetComponent<RectTransform>().anchoredPosition;
			anchoredPosition2D.y = pos;
			GetComponent<RectTransform>().anchoredPosition = anchoredPosition2D;
		}
	}
	
	public float Height {
		get { return GetComponent<RectTransform>().rect.height; }
	}
	
	public bool Conflict(CommentText followingTarget) {
		// Each side divides an edge coordinate by that label's speed, which gives a time in
		// seconds. The result is true when this label's right edge takes longer than the following
		// label's left edge.
		return GetComponent<RectTransform>().Edges().right / velocity > followingTarget.GetComponent<RectTransform>().Edges().left / followingTarget.velocity; 
	}
	
	public Action<CommentText> OnDestroyAct { get; set; }
	/// <summary>
	/// Runs for every destruction, including those started by Move and ScheduledDestroy.
	/// </summary>
	void OnDestroy() {
		if (OnDestroyAct != null) OnDestroyAct(this);
	}
	
	IEnumerator Move() {
		yield return 0; // wait for Layout
		
		// Movement uses wall-clock DateTime deltas, so each frame moves the label by velocity
		// times the real seconds since the previous frame, and the scroll ends after
		// durationInSeconds of wall-clock time.
		var starting = DateTime.Now;
		var previous = starting;
		while ((DateTime.Now - starting).TotalSeconds < durationInSeconds) {
			var now = DateTime.Now;
			var position2D = GetComponent<RectTransform>().anchoredPosition;
			position2D.x -= velocity * (float)(now - previous).TotalSeconds;
			GetComponent<RectTransform>().anchoredPosition = position2D;
			
			previous = now;
			yield return 0;
		}
		
		Destroy(gameObject);
	}
	
	IEnumerator ScheduledDestroy() {
		// WaitForSeconds counts scaled game time, unlike the wall-clock timing in Move.
		yield return new WaitForSeconds(durationInSeconds);
		Destroy(gameObject);
	}
}
