/*
 * Configures a common-route button from an IMHCommonRouteState. Only the playable state makes the
 * button interactable and wires a click that fades to white and loads the Novel scene, jumping to
 * the given target scenario. If an auto-save exists, the player must confirm first.
 */
using UnityEngine;
using UnityEngine.UI;
using ralviRen;

public class IMHCommonRouteButton : MonoBehaviour
{
	[SerializeField] Text titleText;
	[SerializeField] Sprite unavailableSprite;
	Sprite cache;

	void Awake ()
	{
		this.cache = this.GetComponent<Image> ().sprite;

	}

	public void Set (IMHCommonRouteState state, string target)
	{
		this.GetComponent<Button>().interactable = state == IMHCommonRouteState.playable;
		this.GetComponent<Image>().sprite = state == IMHCommonRouteState.unavailable ? this.unavailableSprite : this.cache;
		var b = GetComponent<Button> ().colors;
		var white = Color.white;
		// The lessprogress state shows the disabled button at half alpha; every other state uses
		// opaque white.
		white.a = state == IMHCommonRouteState.lessprogress ? 0.5f : 1.0f;
		b.disabledColor = white;
		GetComponent<Button> ().colors = b;
		
		titleText.gameObject.SetActive (state != IMHCommonRouteState.unavailable);
		if (state == IMHCommonRouteState.playable) {
			
			this.GetComponent<Button> ().onClick.AddListener (delegate {System.Action fadeout = delegate {
						ralviRenScreenFading.Create (ralviRenRoot.Root).ScreenColor (Color.white).SkipOnClick ().OnFadingFinish (delegate {
							// These static flags are set before LoadLevel, so they are already in
							// place when the Novel scene starts.
							NovelUI.BaseNovelController.Load = false;
							NovelUI.BaseNovelController.Jump = true;
							NovelUI.BaseNovelController.JumpScenarioName = target;
							if (MultiSceneSound.Instance != null) {
								(MultiSceneSound.Instance as NovelMultiSceneSound).FadeOutAndDestroy(1.0f);
							}
							Application.LoadLevel("Novel");
						}).FadeOut(1.0f);
					};
					// The confirmation dialog appears only when the auto-save slot holds data. OK
					// runs the fade and returns true; Cancel leaves the player here.
					if (NovelData.SaveManager.Instance.IsIndividualDataExist (NovelData.SaveManager.AutoSaveLoadNumber)) {
						new ralviRenDialogBuilder().SetBody (Language.Current.LocalizedText ("newgame_confirm_title"))
								.SetHorizontalButtonStyle ().AddButton (Language.Current.LocalizedText ("OK"), delegate {
							fadeout ();
							return true;
						}).AddCancelButton (Language.Current.LocalizedText ("Cancel")).Build ();
					} else {
						fadeout ();
					}
				});
		}
	}
}
