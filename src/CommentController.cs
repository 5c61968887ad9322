/*
 * Shows viewer comments for each novel word and animates the novel view aside to open a comment
 * input panel. Start spawns the comment panel, waits for the novel and subscribes to its word and
 * scenario events: each scenario start re-fetches the scenario's comment list, and each word start
 * filters that list by word id and queues the matches on the panel. The CommentEnable setting
 * shows or hides the panel. ShowCommentWindow records the novel texture's scale, then Sizing
 * shrinks sizingRoot upward. Tapping the cover screen, or calling Close, grows it back and removes
 * the input panel.
 */
using LanmeTia.Json;
using LanmeTia.Networking;
using NovelData;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ralviRen;

public class CommentController : MonoBehaviour, IConfigObserver
{
	[SerializeField]
	private RectTransform sizingRoot;
	[SerializeField]
	private GameObject commentInputPanelPrefab;
	[SerializeField]
	private GameObject panelPrefab;
	[SerializeField]
	private NovelUI.BaseNovelController novelController;

	private GameObject touchBlock;
	private GameObject inputPanel;
	private Vector3 initialTextureScale;
	private Vector3 novelTextureOffset;
	private float novelTextureWidth;
	private GameObject screen;
	/// <summary>
	/// Set in Awake, so Instance is null until a controller wakes and then refers to the last one
	/// that woke.
	/// </summary>
	private static CommentController _instance = null;
	public static CommentController Instance
	{
		get
		{
			return _instance;
		}
	}

	void Awake()
	{
		_instance = this;
	}

	private GameObject panelObject;
	private Comment[] currentCommentArray;
	private Comment[] commentArray = null;
	public Comment[] CurrentCommentArray
	{
		get
		{
			return currentCommentArray;
		}
	}

	private IEnumerator Start()
	{
		NovelData.ConfigCenter.Instance.AddObserver(this);
		this.panelObject = ralviRenTools.AddChild(this.novelController.gameObject, this.panelPrefab);
		panelObject.GetComponent<RectTransform>().anchoredPosition =
			this.panelPrefab.GetComponent<RectTransform>().anchoredPosition;
		panelObject.GetComponent<RectTransform>().sizeDelta =
			this.panelPrefab.GetComponent<RectTransform>().sizeDelta;
		// The panel starts visible only if the saved CommentEnable setting is on.
		this.panelObject.SetActive(NovelData.ConfigCenter.Instance.GetBoolField(NovelData.ConfigCenter.CommentEnable));
		while (this.novelController.Novel == null)
			yield return 0;
		this.novelController.Novel.OnWordStart += OnWordStart;
		this.novelController.Novel.OnScenarioStart += OnScenarioStart;
		// Run once by hand so the scenario already playing when the subscriptions are made also
		// gets its comments fetched.
		this.OnScenarioStart(this.novelController.Novel.ScenarioId, novelController.Novel.Label);
	}

	void OnDestroy()
	{
		NovelData.ConfigCenter.Instance.RemoveObserver(this);
	}

	/// <summary>
	/// Returns early when the panel is missing or hidden, or when no comment list has arrived yet.
	/// Otherwise it keeps only the entries for this word: word_ids 3, 5, 3 with wordId 3 give two
	/// comments.
	/// </summary>
	private void OnWordStart(int wordId, string text)
	{
		if (this.panelObject == null)
			return;
		if (!this.panelObject.activeInHierarchy)
			return;
		if (this.commentArray == null)
			return;
		this.currentCommentArray = this.commentArray.Where(com => com.word_id == wordId).ToArray();
		this.panelObject.GetComponent<CommentPanel>().SetWaitingComments(this.currentCommentArray);
	}

	private void OnScenarioStart(string scriptId, string label)
	{
		// The previous scenario's comments are dropped; the fetched list takes their place only on
		// success, so on failure the words show without comments.
		this.commentArray = null;
		NovelAPI.GetComment(scriptId, true, (DataComment s) =>
			{
				this.commentArray = s.comment;
			}, e =>
			{
			});
	}

	public void OnFloatValueChange(string field, float value)
	{
	}

	public void OnBoolValueChange(string field, bool value)
	{
		// The panel is activated before OnWordStart runs because OnWordStart ignores an inactive
		// panel. Turning comments off also clears the texts already on screen.
		if (field == NovelData.ConfigCenter.CommentEnable)
		{
			this.panelObject.SetActive(value);
			if (!value)
				panelObject.GetComponent<CommentPanel>().Clean();
			else
				this.OnWordStart(this.novelController.Novel.WordId, string.Empty); //refreash comment panel
		}
	}
	public void OnStringValueChange(string field, string value)
	{
	}

	/// <summary>
	/// Queues 50 copies of one comment with style 0,1,2, which is color 0, size 1, bottom lane.
	/// </summary>
	private void AddTestComment()
	{
		List<Comment> commentList = new List<Comment>();
		Comment insertComment = new Comment();
		CommentStyleTranslation translator = new CommentStyleTranslation();
		translator.color = 0;
		translator.size = 1;
		translator.locationStyle = 2;
		insertComment.style = translator.TranslateToString();
		insertComment.body = "dfjalkgjaviovfjuios";
		for (int i = 0; i < 50; i++)
		{
			commentList.Add(insertComment);
		}
		panelObject.GetComponent<CommentPanel>().SetWaitingComments(commentList.ToArray());
	}

	/// <summary>
	/// initialTextureScale is the novel texture's world scale divided by sizingRoot's. Sizing and
	/// OnSizingFinished use it to reach the target size and to size the cover screen. The clear
	/// touch block stops input until the shrink ends, and the main camera depth is lowered while
	/// the input panel is open.
	/// </summary>
	public void ShowCommentWindow()
	{
		RectTransform novelTextureRectTransform = NovelRectTransformAdjuster.Instance.GetComponent<RectTransform>();
		initialTextureScale = new Vector3(novelTextureRectTransform.lossyScale.x / sizingRoot.lossyScale.x,
			novelTextureRectTransform.lossyScale.y / sizingRoot.lossyScale.y, 1);
		Vector3 initialTransformPosition = novelTextureRectTransform.position;
		novelTextureOffset = sizingRoot.InverseTransformPoint(initialTransformPosition.x, initialTransformPosition.y, initialTransformPosition.z);
		novelTextureWidth = novelTextureRectTransform.rect.width;
		this.touchBlock = ralviRenTouchBlockScreen.Create(ralviRenRoot.Root, Color.clear);
		this.inputPanel = ralviRenTools.AddChild(ralviRenRoot.Root, commentInputPanelPrefab);
		inputPanel.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
		Camera.main.depth = -1;
		this.StartCoroutine(this.Sizing(true));
	}

	/// <summary>
	/// rate moves 0.1 per frame between 0 and 1. The target scale is lastRate, for example 0.5 -
	/// 80/800 = 0.4 for an 800-high root. Each axis is rate*(lastRate - s)/s + 1: with s = 1 and
	/// rate 0.5 this is 0.7. At rate 1 it gives lastRate/s. The root also rises by (Height/4 +
	/// 40)*rate.
	/// </summary>
	private IEnumerator Sizing(bool isScalingDown)
	{
		float rate = isScalingDown ? 0 : 1;
		float lastRate = 0.5f - 80 / ralviRenRoot.Root.GetComponent<RectTransform>().rect.height;
		while ((isScalingDown && rate < 1) || (!isScalingDown && rate > 0))
		{
			rate += isScalingDown ? 0.1f : -0.1f;
			Vector3 textureTransformScale = sizingRoot.localScale;
			textureTransformScale.x = rate * (lastRate - initialTextureScale.x) / initialTextureScale.x + 1;
			textureTransformScale.y = rate * (lastRate - initialTextureScale.y) / initialTextureScale.y + 1;
			sizingRoot.localScale = textureTransformScale;
			sizingRoot.anchoredPosition = new Vector2(0, (ralviRenRoot.Height / 4 + 40) * rate);
			yield return 0;
		}
		// Snaps to the exact end values, because the 0.1 float steps do not land exactly on 0 or
		// 1.
		sizingRoot.localScale = isScalingDown ? new Vector3(lastRate / initialTextureScale.x, lastRate / initialTextureScale.y, 1) : Vector3.one;
		sizingRoot.anchoredPosition = isScalingDown ? new Vector2(0, ralviRenRoot.Height / 4 + 40) : Vector2.zero;
		this.OnSizingFinished(isScalingDown);
	}

	private void OnSizingFinished(bool isScalingDown)
	{
		// After shrinking, a clear screen is laid on sizingRoot with a height taken from
		// (initialTextureScale.y - 1) times the texture height. Tapping it destroys the screen and
		// grows the view back.
		if (isScalingDown)
		{
			this.screen = ralviRenTouchBlockScreen.Create(this.sizingRoot.gameObject, Color.clear);
			screen.GetComponent<RectTransform>().sizeDelta = new Vector2(0, (initialTextureScale.y - 1) * NovelRectTransformAdjuster.Instance.GetComponent<RectTransform>().rect.height);
			screen.GetComponent<ralviRenTouchBlockScreen>().OnClick.AddListener(
				() =>
				{
					Destroy(screen);
					StartCoroutine(Sizing(false));
				});
		}
		else
		{
			// After growing back, the camera depth is restored and the input panel goes.
			Camera.main.depth = 1;
			Destroy(this.inputPanel);
		}
		Destroy(touchBlock);
	}

	/// <summary>
	/// Does the same as tapping the cover screen.
	/// </summary>
	public void Close()
	{
		Destroy(screen);
		this.StartCoroutine(this.Sizing(false));
	}
}
