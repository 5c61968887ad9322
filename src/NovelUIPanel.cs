/*
 * Runs the in-game sidebar menu. Opening it auto-saves, slides the menu button and then the
 * sidebar in behind a touch blocker, and arms a one-shot press override that slides them back.
 * Each sidebar action clears that override, closes the menu through TemporaryOnClick and then
 * triggers its gatekeeper action. Other buttons open the save/load panel or confirm a return to
 * the title scene.
 */
using NovelUI;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using ralviRen;
using NovelData;

public class NovelUIPanel :
MonoBehaviour
{
	[SerializeField] Button menuButton;
	[SerializeField] RectTransform sidebar;

	[SerializeField] AudioClip closeMenu;

	[SerializeField] GameObject saveloadPanelPrefab;

	void Start ()
	  {
		ralviRenScreenFading.Create (ralviRenRoot.Root).ScreenColor (Color.white).FadeIn (1.0f);

		menuButton.onClick.AddListener (delegate {
			SaveManager.Instance.AutoSave (MultiLanguageNovelController.Instance.Novel.Save ());

			// The blocker is destroyed only when the sidebar tween finishes, so input stays
			// blocked through both slides.
			var touchBlock = ralviRenTouchBlockScreen.Create (ralviRenRoot.Root);
			menuButton.GetComponent<TweenPosition> ().enabled = true;

			menuButton.GetComponent<TweenPosition> ().OnFinish = delegate {
				sidebar.GetComponent<TweenPosition> ().enabled = true;
			};
			sidebar.GetComponent<TweenPosition> ().OnFinish = delegate {
				Destroy (touchBlock);
			};
			// The override closes the menu with no follow-up action.
			NovelProceedingGatekeeper.Instance.OnceOnPressOverride = delegate {TemporaryOnClick(null);};
		});
	}

	IEnumerator AutoSave ()
	{
		while (true) {
			yield return new WaitForSeconds (300);
			SaveManager.Instance.AutoSave (MultiLanguageNovelController.Instance.Novel.Save ());
		}
	}

	void TemporaryOnClick (System.Action onFinish)
	{
		NovelSoundEffect.Instance.Play (closeMenu);
		var touchBlockScreen = ralviRenTouchBlockScreen.Create (ralviRenRoot.Root);
		// Closing reverses the opening order: the sidebar goes first, then the menu button, and
		// then the blocker is removed.
		sidebar.GetComponent<TweenPosition> ().StartReverse ();
		sidebar.GetComponent<TweenPosition> ().OnFinish = delegate {
			menuButton.GetComponent<TweenPosition> ().StartReverse ();
		};
		menuButton.GetComponent<TweenPosition> ().OnFinish = delegate {
			Destroy (touchBlockScreen);
		};
		// onFinish runs immediately, while the slide-out is still animating.
		if (onFinish != null) {
			onFinish();
		}
	}

	public void OnSaveLoadButton (bool save)
	{
		var panel = IMHModalPanelShower.Show (saveloadPanelPrefab, save ? "Save" : "Load");

		var viewer = panel.GetComponentInChildren<IMHSaveDataScrollViewItemFeeder> ();
		viewer.isSaving = save;
	}
	
	public void OnTitleButton ()
	{
		new ralviRenDialogBuilder ()
				.SetBody (Language.Current.LocalizedText("dialog_title_body"))
				.AddButton (Language.Current.LocalizedText("OK"), delegate {
						NovelSoundEffect.Instance.Play(Resources.Load<AudioClip>("Voice/KOT_PUSH_15"));
						ralviRenScreenFading.Create(ralviRenRoot.Root).ScreenColor(Color.white).SkipOnClick().OnFadingFinish(delegate {
							Application.LoadLevel("Title");
						}).FadeOut(1.0f);
						return false;
				})
				.AddCancelButton(Language.Current.LocalizedText("Cancel"))
		        .SetHorizontalButtonStyle().Build ();
	}
	
	/// <summary>
	/// Raises the auto button event.
	/// </summary>
	public void OnAutoButton ()
	{
		// Clears the override armed on opening, because TemporaryOnClick closes the menu here
		// instead.
		NovelProceedingGatekeeper.Instance.RemoveOncePress ();
		TemporaryOnClick (delegate {
			NovelProceedingGatekeeper.Instance.OnAutoPlayButton ();
		});
	}
	
	public void OnHideWindowButton ()
	{
		NovelProceedingGatekeeper.Instance.RemoveOncePress ();
		TemporaryOnClick (delegate {
			// Also hides the menu button and arms a new override. The next press toggles the
			// window back and restores the saved colour.
			var c = this.menuButton.gameObject.GetComponent<Image> ().color;
			var originalColor = c;
			c.a = 0.0f;
			this.menuButton.gameObject.GetComponent<Image> ().color = c;
			NovelProceedingGatekeeper.Instance.OnWindowHideButton ();
			NovelProceedingGatekeeper.Instance.OnceOnPressOverride = delegate {
				NovelProceedingGatekeeper.Instance.OnWindowHideButton ();
				this.menuButton.gameObject.GetComponent<Image>().color = originalColor;
			};
		});
	}
	
	public void OnSkipButton ()
	{
		NovelProceedingGatekeeper.Instance.RemoveOncePress ();
		TemporaryOnClick (delegate {
			NovelProceedingGatekeeper.Instance.OnSkipButton ();
		});
	}
}
