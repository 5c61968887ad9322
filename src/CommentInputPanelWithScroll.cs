/*
 * Lists the current word's comments in a scroll view, lets a viewer report them, and posts new
 * ones. Start sizes the scroll view and style view from the root and novel texture, then adds one
 * cell for each comment in CommentController's current array, tagged with its comment_id. Tapping
 * another viewer's cell opens a report dialog that mutes that comment through NovelAPI. A sent
 * comment is added as an own cell that has no report action.
 */
using LanmeTia.Networking;
using LanmeTia.Json;
using System.Linq;
using ralviRen;
using UnityEngine;
using UnityEngine.UI;

public class CommentInputPanelWithScroll : MonoBehaviour
{
	[SerializeField]
	private InputField commentInputField;
	[SerializeField]
	private GameObject commentCellPrefab;
	[SerializeField]
	private CommentStyleView commentStyleView;
	[SerializeField]
	private RectTransform commentScrollView;
	[SerializeField]
	private Color myCommentColor;

	void Start()
	{
		Vector2 novelTextureSize = LanmeTia.Novel.GUI.NovelTexture.Instance.GetComponent<RectTransform>().rect.size;
		// Width is the root width minus half the texture width and height is half the root: a
		// 1280x720 root with a 960-wide texture gives 800x360.
		this.commentScrollView.sizeDelta = new Vector2(ralviRenRoot.Width - novelTextureSize.x / 2, ralviRenRoot.Height / 2);
		this.commentStyleView.GetComponent<RectTransform>().sizeDelta = new Vector2(0, novelTextureSize.y / 2);
		this.commentInputField.transform.parent.GetComponent<LayoutElement>().minWidth = this.commentScrollView.rect.width;
		// Nothing has been fetched for this word yet, so the list stays empty.
		if (CommentController.Instance.CurrentCommentArray == null)
			return;
		foreach (Comment com in CommentController.Instance.CurrentCommentArray)
		{
			this.AddCommentCell(com.body, com.comment_id.ToString(), false);
		}
	}

	public void FixScrollViewWidth(float width)
	{
		this.commentScrollView.sizeDelta = new Vector2(width, ralviRenRoot.Height / 2);
	}

	public void AddCommentCell(string text, string tag, bool isMine)
	{
		GameObject obj = ralviRenTools.AddChild(this.commentScrollView.GetComponent<ScrollRect>().content.gameObject, commentCellPrefab);
		// The cell prefab may carry its Text and Button on the root or on a child; both layouts
		// are handled.
		if (obj.GetComponent<Text>() != null)
		{
			obj.GetComponent<Text>().text = text;
		}
		else
		{
			obj.GetComponentInChildren<Text>().text = text;
		}
		// Own cells get a disabled button so they can't be reported, myCommentColor for the text,
		// and sibling index 1. Their tag is null.
		if (isMine)
		{
			obj.GetComponentInChildren<Button>().enabled = false;
			obj.GetComponentInChildren<Text>().color = myCommentColor;
			obj.transform.SetSiblingIndex(1);
		}
		else
		{
			if (obj.GetComponent<Button>() != null)
			{
				obj.GetComponent<Button>().onClick.AddListener(() =>
					this.ReportComment(tag, obj));
			}
			else
			{
				obj.GetComponentInChildren<Button>().onClick.AddListener(() =>
					this.ReportComment(tag, obj));
			}
		}
	}

	private void ReportComment(string tag, GameObject cell)
	{
		// The tag is matched against the current word's array as it is at tap time, not when the
		// cell was created.
		Comment comment = CommentController.Instance.CurrentCommentArray.FirstOrDefault(item => item.comment_id.ToString() == tag);
		new ralviRenDialogBuilder()
			.SetTitle(Language.Current.LocalizedText("report_comment"))
			.SetBody(comment.body)
			.AddButton(Language.Current.LocalizedText("OK"), () =>
				{
					// Only the OK button triggers the mute request; Cancel just closes the dialog.
					NovelAPI.MuteComment(comment.comment_id, s =>
						{
							new ralviRenDialogBuilder()
								.SetBody(Language.Current.LocalizedText("report_comment_success"))
								.AddCancelButton(Language.Current.LocalizedText("OK")).Build();
							// Removes the reported comment's cell after a successful mute.
							if (cell != null)
								Destroy(cell);
						}, e =>
						{
							new ralviRenDialogBuilder()
								.SetBody(Language.Current.LocalizedText("dialog_networkerror_body"))
								.AddCancelButton(Language.Current.LocalizedText("OK")).Build();
						});
					return true;
				}).AddCancelButton(Language.Current.LocalizedText("Cancel"))
				.SetHorizontalButtonStyle().Build();
	}

	public void OnCommentSendButton()
	{
		GameObject blockScreen = ralviRenTouchBlockScreen.Create(ralviRenRoot.Root, Color.clear);
		NovelAPI.SendComment(NovelManager.Instance.ScenarioId, NovelManager.Instance.WordId, commentInputField.text,
			commentStyleView.Translation().TranslateToString(),
			(DataDefault s) =>
			{
				Destroy(blockScreen);
				// The cell takes the field's text before it is cleared. Reversing these two lines
				// would add an empty cell.
				this.AddCommentCell(commentInputField.text, null, true);
				commentInputField.text = string.Empty;
			},
			(string e) =>
			{
				Destroy(blockScreen);
				// On failure the text is kept and a fixed-text error dialog is shown.
				new ralviRenDialogBuilder()
					.SetTitle("ネットワークエラー")
					.SetBody("コメントの送信に失敗しました。\r\n通信状態をご確認ください。")
					.AddCancelButton("OK")
					.Build();
				Debug.Log(e);
			});
	}
}
