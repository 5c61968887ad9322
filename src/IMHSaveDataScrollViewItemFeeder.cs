/*
 * Fills a scroll list with one row per save slot and handles row clicks in either saving or
 * loading mode, chosen by isSaving. In saving mode a click asks for confirmation, writes the
 * current novel state with a screenshot or specialTexture, then refreshes that row. In loading
 * mode a click asks for confirmation, then fades into the Novel scene with static flags naming the
 * slot to load.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using NovelData;

public class IMHSaveDataScrollViewItemFeeder : ScrollItemFeeder<IndividualSaveInfoTranslator>
{
	[SerializeField]
	Texture2D noDataTexture;

	[HideInInspector]
	public Texture2D specialTexture;

	[HideInInspector]
	public bool isSaving{ get; set; }
	
	[SerializeField]
	Image testImage;

	[SerializeField]
	RawImage testRawImage;
	
	void Awake()
	{
		for(int i=0;i<NovelData.SaveManager.SaveSlotNumber;++i)
		{
			AddItem(new IndividualSaveInfoTranslator(NovelData.SaveManager.Instance.IndividualSaveInformation(i)));
		}
	}
	
	protected override void InitPrefab(GameObject target, IndividualSaveInfoTranslator item)
	{
		// Rows are matched to items by reference, so index is the slot number and is shown
		// 1-based: slot 0 appears as 01.
		var index = Items.FindIndex(i => i.content == item);
		
		SetTexture(target, "Image", item.Image);
		SetString(target, "Title", (index + 1).ToString("D2"));
		SetString(target, "Date", item.Date);
		SetString(target, "Body", item.Body);
		SetString(target, "Number", "■" + (index+1).ToString("D2"));
		target.GetComponent<Button>().onClick.AddListener(()=>
		{
			if(isSaving)
			{
				NovelSoundEffect.Instance.Play(Resources.Load<AudioClip>("Voice/KOT_PUSH_14"));
				new ralviRen.ralviRenDialogBuilder().SetBody(
					Language.Current.LocalizedText(NovelData.SaveManager.Instance.IsIndividualDataExist(index) ? "overwrite_confirm" : "save_confirm"))
					.AddButton(Language.Current.LocalizedText("OK"), () =>
					            {
					Save(target, index);
					return true;
				})
					.AddCancelButton(Language.Current.LocalizedText("Cancel"))
						.SetHorizontalButtonStyle()
						.Build();
			}
			else
			{
				// In loading mode, clicks on empty slots are ignored.
				if(!NovelData.SaveManager.Instance.IsIndividualDataExist(index))
					return;
				
				NovelSoundEffect.Instance.Play(Resources.Load<AudioClip>("Voice/KOT_PUSH_13"));
				// The confirm text differs when the list is opened from the Novel scene itself.
				new ralviRen.ralviRenDialogBuilder().SetBody(Language.Current.LocalizedText(Application.loadedLevelName != "Novel" ? "load_confirm_title" : "load_confirm_novel"))
				.AddButton(Language.Current.LocalizedText("OK"), () =>
        		    {
						Load(index);
						return true;
					})
						.AddCancelButton(Language.Current.LocalizedText("Cancel"))
						.SetHorizontalButtonStyle()
						.Build();
			}
		});
	}
	
	void Load(int index)
	{
		// These static fields are set before the scene load so they are in place when the Novel
		// scene starts.
		NovelUI.BaseNovelController.Load = true;
		NovelUI.BaseNovelController.SaveSlot = index;
		
		ralviRen.ralviRenScreenFading.Create(ralviRen.ralviRenRoot.Root)
			.ScreenColor(Color.black)
				.SkipOnClick()
				.OnFadingFinish(() =>
					            {
					Application.LoadLevel("Novel");
		}).FadeOut(5f);
		
		// The music fades over the same five seconds as the screen.
		if(MultiSceneSound.Instance != null)
			(MultiSceneSound.Instance as NovelMultiSceneSound).FadeOutAndDestroy(5f);
	}
	
	void Save(GameObject target, int index)
	{
		var manager = MultiLanguageNovelController.Instance.Novel;
		var binary = manager.Save();
		// Text, speaker and save binary are taken before the screenshot callback runs, so the slot
		// stores the state at the moment of the click.
		var body = manager.Text.Replace("\\n", string.Empty);
		var name = manager.Speaker;

		Action<Texture2D> callback = texture =>
		{
			var information = new NovelData.SaveStructure.IndividualSaveInformation(
				name, 
				body,
				texture
				);
			
			NovelData.SaveManager.Instance.SaveIndividualData(index, binary, information);

			SetTexture(target, "Image", NovelData.SaveManager.Instance.IndividualSaveInformation(index).screenShot);
			SetString(target, "Date", information.savedDate.ToString());
			SetString(target, "Body", information.BodyText);
		};

		if(specialTexture != null)
		{
			callback(specialTexture);
		}
		else
		{
			// Without specialTexture, the game view is captured at 240 by 135, and the save
			// happens inside the callback.
			manager.SnapGame(new Vector2(240, 135), callback);
		}
	}
}
