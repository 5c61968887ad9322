/*
 * Posts a comment on the current word from a text field. OnPostButton ignores empty text;
 * SendComment sends the scenario and word ids from NovelManager, the text, and the style string
 * built by CommentStyleView. On success or failure it shows a dialog on a freshly loaded
 * BlankCanvas. Close hands control back to CommentController.
 */
using UnityEngine;
using LanmeTia.Networking;
using ralviRen;
using UnityEngine.UI;
using LanmeTia.Json;

public class CommentInputPanel : MonoBehaviour
{
	[SerializeField]
	protected InputField commentInputField;
	[SerializeField]
	private CommentStyleView commentStyleView;

	void Start()
	{
	}

	private void SendComment()
	{
		// A full-screen clear block stays up until either callback removes it, so the post button
		// can't be pressed again while the request is pending.
		GameObject blockScreen = ralviRenTouchBlockScreen.Create(ralviRenRoot.Root, Color.clear);
		NovelAPI.SendComment(NovelManager.Instance.ScenarioId, NovelManager.Instance.WordId, commentInputField.text,
			commentStyleView.Translation().TranslateToString(),
			(DataDefault s) =>
			{
				Destroy(blockScreen);
				var canvas = CreateBlankCanvas();
				new ralviRenDialogBuilder()
					.SetRoot(canvas)
					.SetBody(Language.Current.LocalizedText("comment_send"))
					.AddButton(Language.Current.LocalizedText("OK"), () =>
						{
							// Each dialog destroys its own canvas when dismissed.
							Destroy(canvas);
							return false;
						})
					.Build();
				// The field is cleared only on success, so the text stays for another try after a
				// failure.
				commentInputField.text = string.Empty;
			},
			(string e) =>
			{
				Destroy(blockScreen);
				var canvas = this.CreateBlankCanvas();
				new ralviRenDialogBuilder()
					.SetRoot(canvas)
					.SetTitle(Language.Current.LocalizedText("network_error"))
					.SetBody(Language.Current.LocalizedText("comment_send_failed"))
					.AddButton(Language.Current.LocalizedText("OK"), () =>
						{
							Destroy(canvas);
							return false;
						})
					.Build();
				Debug.Log(e);
			});
	}

	private GameObject CreateBlankCanvas()
	{
		return Instantiate(Resources.Load<GameObject>("BlankCanvas"));
	}

	public void OnPostButton()
	{
		if(string.IsNullOrEmpty(this.commentInputField.text))
		{
			return;
		}
		this.SendComment();
	}

	public void Close()
	{
		CommentController.Instance.Close();
	}
}
