/*
 * Binds the settings sliders, toggles and user name field to ConfigCenter. Awake loads the values
 * and adds listeners that write each change back. A confirmed reset restores the defaults but
 * keeps the name and language, then reloads the controls without adding listeners again. Language
 * is chosen in a dialog that stores the code and broadcasts it. On destroy, settings are saved,
 * and a language that differs from the one at Awake makes the novel controller reload.
 */
using UnityEngine;
using UnityEngine.UI;

using uLU = ralviRen.ralviRenTools;

using LanmeTia.Networking;
using NovelData;

public class SettingsPanelToggle : MonoBehaviour
{
	[SerializeField] Slider autoPlay;
	[SerializeField] Slider messageSpeed;
	[SerializeField] Slider windowOpacity;
	[SerializeField] Slider voiceVolume;
	[SerializeField] Slider bgmVolume;
	[SerializeField] Slider seVolume;
	[SerializeField] Toggle commentEnable;
	[SerializeField] Toggle movieEnable;
	[SerializeField] Toggle pushEnable;
	[SerializeField] InputField name;
	[SerializeField] AudioClip seConfirmation;
	/// <summary>
	/// Language at Awake, compared in OnDestroy to decide whether to reload.
	/// </summary>
	string languageOnAwake;

	void Awake()
	{
		// True adds the write-back listeners once; later resets pass false so listeners are not
		// duplicated.
		ResetAllToConfigValue(true);
		
		languageOnAwake = ConfigCenter.Instance.GetStringField(ConfigCenter.Language);
	}

	void ResetAllToConfigValue(bool addListener)
	{
		SetSliderToConfigValue(autoPlay, ConfigCenter.AutoPlaySpeed, addListener);
		SetSliderToConfigValue(messageSpeed, ConfigCenter.MessageSpeed, addListener);
		SetSliderToConfigValue(windowOpacity, ConfigCenter.WindowOpacity, addListener);
		SetSliderToConfigValue(voiceVolume, ConfigCenter.VoiceVolume, addListener);
		SetSliderToConfigValue(bgmVolume, ConfigCenter.BGMVolume, addListener);
		SetSliderToConfigValue(seVolume, ConfigCenter.SEVolume, addListener);
		
		SetToggleToConfigValue(commentEnable, ConfigCenter.CommentEnable, addListener);
		SetToggleToConfigValue(movieEnable, ConfigCenter.MovieEnable, addListener);
		SetToggleToConfigValue(pushEnable, ConfigCenter.PushEnable, addListener);
		
		
		// The name is stored only when editing ends, not on each keystroke.
		if(name != null) {
			name.text = ConfigCenter.Instance.GetStringField(ConfigCenter.UserName);
			if(addListener)
				name.onEndEdit.AddListener((str) => ConfigCenter.Instance.SetStringField(ConfigCenter.UserName, str));
		}
			
	}
	
	void SetSliderToConfigValue(Slider slider, string tag, bool addListener)
	{
		// Unassigned controls are skipped, so a panel layout can leave some out.
		if(slider == null) return;
		
		// The value is set before the listener is added, so the first load does not write back. On
		// later resets the existing listener fires and stores the same value again.
		slider.value = ConfigCenter.Instance.GetFloatField(tag);
		if(addListener)
			slider.onValueChanged.AddListener((f) => ConfigCenter.Instance.SetFloatField(tag, f));
	}
	
	void SetToggleToConfigValue(Toggle toggle, string tag, bool addListener)
	{
		if(toggle == null) return;
		
		toggle.isOn = ConfigCenter.Instance.GetBoolField(tag);
		if(addListener) {
			toggle.onValueChanged.AddListener((b) => ConfigCenter.Instance.SetBoolField(tag, b));
			// The push toggle also sends its state through NovelAPI, with empty success and error
			// callbacks.
			if(tag == ConfigCenter.PushEnable)
				toggle.onValueChanged.AddListener((b) => NovelAPI.SendPushEnable(b, (s) => {}, (e) => {}));
		}
	}
	
	public void OnResetButton()
	{
		new ralviRen.ralviRenDialogBuilder()
		.SetBody(Language.Current.LocalizedText("setting_reset"))
		.AddButton(Language.Current.LocalizedText("OK"), () => {
			// Name and language are read before ResetSettings and written back after it, so a
			// reset never changes them.
			string username = ConfigCenter.Instance.GetStringField(ConfigCenter.UserName);
			string lang     = ConfigCenter.Instance.GetStringField(ConfigCenter.Language);
			
			ConfigCenter.Instance.ResetSettings();
			ConfigCenter.Instance.SetStringField(ConfigCenter.UserName, username);
			ConfigCenter.Instance.SetStringField(ConfigCenter.Language, lang);
			ConfigCenter.Instance.SaveSettings();
			
			ResetAllToConfigValue(false);
			
			return true;
		})
		.AddCancelButton(Language.Current.LocalizedText("Cancel"))
		.SetHorizontalButtonStyle()
		.Build();
	}
	
	/// <summary>
	/// Method name that BroadcastMessage calls on every object under the root; DontRequireReceiver
	/// keeps objects without it from raising errors.
	/// </summary>
	const string LanguageChangeMessage = "OnLanguageChange";
	
	public void OnLauguageChangeButton()
	{
		 new ralviRen.ralviRenDialogBuilder()
		.SetBody("Select your language")
		.AddButton("English", () => {
			// Each button stores the language code and broadcasts it at once; the full reload
			// waits for OnDestroy.
			ConfigCenter.Instance.SetStringField(ConfigCenter.Language, "en");
			ralviRen.ralviRenRoot.Root.BroadcastMessage(LanguageChangeMessage, "en", SendMessageOptions.DontRequireReceiver);
			return true;
		})
		.AddButton("日本語", () => {
			ConfigCenter.Instance.SetStringField(ConfigCenter.Language, "ja");
			ralviRen.ralviRenRoot.Root.BroadcastMessage(LanguageChangeMessage, "ja", SendMessageOptions.DontRequireReceiver);
			return true;
		})
		.AddButton("中文（简体）", () => {
			ConfigCenter.Instance.SetStringField(ConfigCenter.Language, "zh-CN");
			ralviRen.ralviRenRoot.Root.BroadcastMessage(LanguageChangeMessage, "zh-CN", SendMessageOptions.DontRequireReceiver);
			return true;
		})
		.AddButton("中文（繁體）", () => {
			ConfigCenter.Instance.SetStringField(ConfigCenter.Language, "zh-TW");
			ralviRen.ralviRenRoot.Root.BroadcastMessage(LanguageChangeMessage, "zh-TW", SendMessageOptions.DontRequireReceiver);
			return true;
		})
		.AddButton("한국어", () => {
			ConfigCenter.Instance.SetStringField(ConfigCenter.Language, "ko");
			ralviRen.ralviRenRoot.Root.BroadcastMessage(LanguageChangeMessage, "ko", SendMessageOptions.DontRequireReceiver);
			return true;
		})
		.AddButton("Français", () => {
			ConfigCenter.Instance.SetStringField(ConfigCenter.Language, "fr");
			ralviRen.ralviRenRoot.Root.BroadcastMessage(LanguageChangeMessage, "fr", SendMessageOptions.DontRequireReceiver);
			return true;
		})
		.Build();
	}

	void OnDestroy()
	{
		ConfigCenter.Instance.SaveSettings();
		
		// Reloads only if the controller exists and the language changed since Awake; switching
		// "en" to "ja" and back to "en" reloads nothing.
		if(MultiLanguageNovelController.Instance != null 
		&& languageOnAwake != ConfigCenter.Instance.GetStringField(ConfigCenter.Language)) {
			MultiLanguageNovelController.Instance.ChangeLanguageAndReload();
		}
	}
}
