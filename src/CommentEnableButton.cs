/*
 * Shows and flips the CommentEnable setting. Awake applies the current value to the sprite before
 * registering as an observer, so the icon matches even before any change is reported. OnClick
 * inverts and saves the setting.
 */
using UnityEngine;

public class CommentEnableButton : MonoBehaviour, NovelData.IConfigObserver {
	[SerializeField]
	private Sprite onSprite;
	[SerializeField]
	private Sprite offSprite;

	void Awake()
	{
		this.OnBoolValueChange(NovelData.ConfigCenter.CommentEnable,
			NovelData.ConfigCenter.Instance.GetBoolField(NovelData.ConfigCenter.CommentEnable));
		NovelData.ConfigCenter.Instance.AddObserver(this);
	}

	void OnDestroy()
	{
		NovelData.ConfigCenter.Instance.RemoveObserver(this);
	}

	/// <summary>
	/// Swaps between onSprite and offSprite on this object's Image; changes to any other field are
	/// ignored.
	/// </summary>
	public void OnBoolValueChange(string field, bool value)
	{
		if (field == NovelData.ConfigCenter.CommentEnable)
			this.GetComponent<UnityEngine.UI.Image>().sprite = value ? this.onSprite : this.offSprite;
	}

	public void OnFloatValueChange(string field, float value)
	{
	}

	public void OnStringValueChange(string field, string value)
	{
	}

	public void OnClick()
	{
		// The new value is the inverse of the one read back from ConfigCenter, and SaveSettings
		// runs right after it.
		NovelData.ConfigCenter.Instance.SetBoolField(NovelData.ConfigCenter.CommentEnable,
			!NovelData.ConfigCenter.Instance.GetBoolField(NovelData.ConfigCenter.CommentEnable));
		NovelData.ConfigCenter.Instance.SaveSettings();
	}
}
