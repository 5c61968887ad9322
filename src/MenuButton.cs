/*
 * Keeps the menu button's alpha in step with the WindowOpacity setting and with the novel window.
 * The button starts invisible. When the window opens it fades in and becomes clickable; when the
 * window closes it fades out and stops taking clicks.
 */
using NovelData;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using NovelUI;

public class MenuButton
	:
	MonoBehaviour,
	IConfigObserver
{
	System.Collections.IEnumerator Start ()
	  {
		// Runs before the alpha is zeroed, so the tween target comes from config even though the
		// button starts hidden.
		this.OnFloatValueChange (ConfigCenter.WindowOpacity, ConfigCenter.Instance.GetFloatField (ConfigCenter.WindowOpacity));
		var c = base.GetComponent<Image> ().color;
		c.a = 0.0f;
		base.GetComponent<Image> ().color = c;
		// Waits one frame at a time until the novel exists before subscribing to its window
		// events.
		while (MultiLanguageNovelController.Instance.Novel == null) {
			yield return 0;
		}
		MultiLanguageNovelController.Instance.Novel.OnWindowOpen += delegate(float obj) {
			this.GetComponent<Button> ().interactable = true;
			this.GetComponent<TweenAlpha> ().Start ();
		}
				;
		MultiLanguageNovelController.Instance.Novel.OnWindowClose += delegate(float obj) {
			this.GetComponent<Button> ().interactable = false;
			this.GetComponent<TweenAlpha> ().StartReverse ();
		} ;
		ConfigCenter.Instance.AddObserver(this);
	}
	
	void OnDestroy ()
	{
		ConfigCenter.Instance.RemoveObserver(this);
	}
	
	#region IConfigObserver implementation
	public void OnFloatValueChange (string field, float value)
	{
		if (field == ConfigCenter.WindowOpacity) {
			// Maps opacity 0 to 0.1/1.1, about 0.09, and 1 to 1.0, so even zero opacity leaves the
			// button faintly visible.
			this.GetComponent<TweenAlpha>().to = (value + 0.1f) / 1.1f;
			var color = base.GetComponent<Image> ().color;
			color.a = (value + 0.1f) / 1.1f;
			base.GetComponent<Image> ().color = color;
		}
	}
	
	public void OnBoolValueChange (string field, bool value)
	{
	}
	
	public void OnStringValueChange (string field, string value)
	{
	}
	#endregion
}
