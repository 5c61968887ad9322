/*
 * Scrolls comments across the panel in three lanes: top, middle and bottom. SetWaitingComments
 * replaces the queue and restarts AutoCommentPush, which releases comments one by one over time.
 * ReserveComment creates a CommentText at the right edge using the comment's parsed style. The
 * next Update gives it a vertical slot in its lane's list that avoids the texts already there.
 * Each text's OnDestroyAct takes it back out of its list.
 */
using LanmeTia.Json;
using LanmeTia.Novel.GUI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ralviRen;
using UnityEngine;

public class CommentPanel : MonoBehaviour
{
	[SerializeField]
	private GameObject commentTextPrefab;
	[SerializeField]
	private float commentYSpace = 5;

	private Comment[] waitingComments;
	private float waitFrameCoefficient;
	private List<CommentText> mediumShowingList;
	private List<CommentText> upsideShowingList;
	private List<CommentText> downsideShowingList;
	/// <summary>
	/// Holds at most one text waiting for a slot; Update places it and clears the field.
	/// </summary>
	private CommentText reservedCommentText;
	private int reservedCommentLocationStyle;

	void Awake()
	{
		this.mediumShowingList = new List<CommentText>();
		this.upsideShowingList = new List<CommentText>();
		this.downsideShowingList = new List<CommentText>();
	}

	void Start()
	{
		// These are static, so every CommentText shares the size of the latest panel to start.
		CommentText.PanelWidth = this.GetComponent<RectTransform>().rect.width;
		CommentText.PanelHeight = this.GetComponent<RectTransform>().rect.height;
	}

	public void Clean()
	{
		foreach (var mes in this.mediumShowingList)
		{
			Destroy(mes.gameObject);
		}
		foreach (var mes in this.upsideShowingList)
		{
			Destroy(mes.gameObject);
		}
		foreach (var mes in this.downsideShowingList)
		{
			Destroy(mes.gameObject);
		}
		// The lists are emptied at once, because Destroy only takes effect at the end of the
		// frame.
		this.mediumShowingList.Clear();
		this.upsideShowingList.Clear();
		this.downsideShowingList.Clear();
	}

	public void SetWaitingComments(Comment[] comments)
	{
		// A new word's comments replace the pending queue. Texts already on screen keep moving.
		this.StopAllCoroutines();
		this.waitingComments = comments;
		// For 4 comments the coefficient is 20/16 = 1.25. The waits are then 2.5, 1.25, 0 and 1.25
		// seconds, so the middle of the queue comes in bunched and the two ends come in spread
		// out. An empty array gives an infinite coefficient without an error, and the loop never
		// runs.
		this.waitFrameCoefficient = 20f / comments.Length / comments.Length;
		this.StartCoroutine(this.AutoCommentPush());
	}

	private IEnumerator AutoCommentPush()
	{
		for (int i = 0; i < this.waitingComments.Length; i++)
		{
			if (i < this.waitingComments.Length / 2)
			{
				yield return new WaitForSeconds(this.waitFrameCoefficient * (this.waitingComments.Length / 2 - i));
			}
			else
			{
				yield return new WaitForSeconds(this.waitFrameCoefficient * (i - this.waitingComments.Length / 2));
			}
			this.ReserveComment(this.waitingComments[i]);
		}
	}

	private void ReserveComment(Comment comment)
	{
		// A comment is skipped if its style is empty or malformed, or if its color index falls
		// outside the palette.
		CommentStyleTranslation styleCom = ParseStyle(comment.style);
		if (styleCom == null)
			return;
		Color[] colors = this.GetComponent<CommentColorBase>().commentColors();
		if (colors == null || styleCom.color < 0 || styleCom.color >= colors.Length)
			return;
		this.reservedCommentText = ralviRenTools.AddChild(this.gameObject, this.commentTextPrefab).GetComponent<CommentText>();
		// The new text starts at x = panel width, on the right edge.
		this.reservedCommentText.GetComponent<RectTransform>().anchoredPosition =
			new Vector2(this.GetComponent<RectTransform>().rect.width, 0);
		this.reservedCommentText.Text = comment.body;
		this.reservedCommentText.Color = colors[styleCom.color];
		this.reservedCommentText.Size = styleCom.size;
		this.reservedCommentLocationStyle = styleCom.locationStyle;
	}

	private static CommentStyleTranslation ParseStyle(string style)
	{
		// Returns null for an empty style, for one with fewer than three parts (IndexOutOfRange),
		// for one with non-numbers (Format), or for one with numbers too large (Overflow).
		if (string.IsNullOrEmpty(style))
			return null;
		try
		{
			return CommentStyleTranslation.TranslateFrom(style);
		}
		catch (System.FormatException)
		{
			return null;
		}
		catch (System.OverflowException)
		{
			return null;
		}
		catch (System.IndexOutOfRangeException)
		{
			return null;
		}
	}

	/// <summary>
	/// topStd is the candidate top edge, where 0 is the panel top and lower positions are negative.
	/// Each lane tests its shown texts for vertical overlap with the reserved text and moves topStd
	/// until nothing overlaps. Location values other than 0, 1 and 2 leave the text at 0 and in no
	/// list.
	/// </summary>
	void Update()
	{
		if (this.reservedCommentText == null)
			return;
		else
			this.reservedCommentText.Position = this.reservedCommentLocationStyle;
		float topStd = 0;
		switch (this.reservedCommentLocationStyle)
		{
			case 1:
				while (true)
				{
					// A shown text spans PseudoTop-Height to PseudoTop, and the reserved one spans
					// topStd-Height to topStd. Both tests hold only when the two spans overlap.
					var bounds = this.mediumShowingList.Where(com =>
						com.PseudoTop >= topStd - this.reservedCommentText.Height && com.PseudoTop - com.Height <= topStd);
					if (bounds.Count() == 0)
						break;
					bool noConflict = true;
					foreach (var showing in bounds)
					{
						if (showing.Conflict(this.reservedCommentText))
						{
							noConflict = false;
							// In the middle lane only texts that Conflict count, and when several
							// do, the last one in list order sets the next try.
							topStd = showing.PseudoTop - showing.Height - this.commentYSpace;
						}
					}
					if (noConflict)
						break;
				}
				this.mediumShowingList.Add(this.reservedCommentText);
				this.reservedCommentText.OnDestroyAct = (com) => { this.mediumShowingList.Remove(com); };
				break;
			case 0:
				while (true)
				{
					var bounds = this.upsideShowingList.Where(com =>
						com.PseudoTop >= topStd - this.reservedCommentText.Height && com.PseudoTop - com.Height <= topStd);
					if (bounds.Count() == 0)
						break;
					// OrderByDescending followed by Last picks the lowest overlapping text, and
					// the new one goes just below it.
					var last = bounds.OrderByDescending((com) => com.PseudoTop).Last();
					topStd = last.PseudoTop - last.Height - commentYSpace;
				}
				this.upsideShowingList.Add(this.reservedCommentText);
				this.reservedCommentText.OnDestroyAct = (com) => { this.upsideShowingList.Remove(com); };
				break;
			case 2:
				// The bottom lane starts at the bottom edge: for a 300-high panel and a 30-high
				// text this is -269. Each overlap pushes the text up above the highest overlapping
				// one.
				topStd = this.reservedCommentText.Height - this.GetComponent<RectTransform>().rect.height + 1;
				while (true)
				{
					var bounds = this.downsideShowingList.Where(com =>
						com.PseudoTop >= topStd - this.reservedCommentText.Height && com.PseudoTop - com.Height <= topStd);
					if (bounds.Count() == 0)
						break;
					var last = bounds.OrderBy((com) => com.PseudoTop).Last();
					topStd = last.PseudoTop + this.reservedCommentText.Height + commentYSpace;
				}
				this.downsideShowingList.Add(this.reservedCommentText);
				this.reservedCommentText.OnDestroyAct = (com) => { this.downsideShowingList.Remove(com); };
				break;
		}
		// The slot is applied last, and clearing the field lets the next reserved comment be
		// placed.
		this.reservedCommentText.PseudoTop = topStd;
		this.reservedCommentText = null;
	}
}
