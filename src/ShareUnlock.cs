/*
 * Removes itself once share_unlock is owned. Either share button posts localized text, records the
 * unlock item, calls GainLife(0) and destroys this object, so the offer stays until one share.
 */
using LanmeTia;
using NovelData;
using DalreVan;
using UnityEngine;

public class ShareUnlock : MonoBehaviour
{
	private static readonly string UnlockTag = "share_unlock";

	private void Start()
	{
		if (SaveManager.Instance.nonConsumableItems.Contains(UnlockTag))
		{
			GameObject.Destroy(gameObject);
		}
	}

	public void OnFbButton()
	{
		LanmeTiaShare.ShareText(Language.Current.LocalizedText("sharetext_fb"), ShareType.Facebook);
		SaveManager.Instance.nonConsumableItems.Add(UnlockTag);
		SaveManager.Instance.GainLife(0);
		GameObject.Destroy(gameObject);
	}

	public void OnTwButton()
	{
		LanmeTiaShare.ShareText(Language.Current.LocalizedText("sharetext_tw"), ShareType.Twitter);
		SaveManager.Instance.nonConsumableItems.Add(UnlockTag);
		SaveManager.Instance.GainLife(0);
		GameObject.Destroy(gameObject);
	}
}
