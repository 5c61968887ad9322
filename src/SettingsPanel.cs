/*
 * Binds the settings panel's controls to ConfigCenter fields. Awake loads each value into its
 * control and attaches a listener that writes user changes straight back: sliders map to float
 * fields, button sets to bool fields stored as 0 or 1, and the name field to a string saved when
 * editing ends. OnResetButton restores defaults while keeping the user name and language, and the
 * language buttons set the language and broadcast it. OnDestroy saves everything and, if the
 * language differs from the one read in Awake, reloads the novel through
 * MultiLanguageNovelController.
 */
using NovelData;
using UnityEngine;
using UnityEngine.UI;

public class SettingsPanel : MonoBehaviour {
    [SerializeField] private Slider autoPlay;
    [SerializeField] private Slider messageSpeed;
    [SerializeField] private Slider windowOpacity;

    [SerializeField] private Slider voiceVolume;
    [SerializeField] private Slider bgmVolume;
    [SerializeField] private Slider seVolume;
    [SerializeField] private ralviRenButtonSet commentEnable;
    [SerializeField] private ralviRenButtonSet movieEnable;
    [SerializeField] private ralviRenButtonSet pushEnable;
    /// <summary>
    /// Optional; Awake skips it when it is unassigned.
    /// </summary>
    [SerializeField] private InputField name;

    [SerializeField] private AudioClip seConfirmation;

    /// <summary>
    /// Language read at Awake, compared in OnDestroy to decide whether to reload.
    /// </summary>
    private string languageOnAwake;

    private void Awake () {
        this.SetSliderToConfigValue(autoPlay, ConfigCenter.AutoPlaySpeed);
        this.SetSliderToConfigValue(messageSpeed, ConfigCenter.MessageSpeed);
        this.SetSliderToConfigValue(windowOpacity, ConfigCenter.WindowOpacity);

        this.SetSliderToConfigValue(voiceVolume, ConfigCenter.VoiceVolume);
        this.SetSliderToConfigValue(bgmVolume, ConfigCenter.BGMVolume);
        this.SetSliderToConfigValue(seVolume, ConfigCenter.SEVolume);

        // The value is set before the callback is attached, and a button set value of 1 stands for
        // true.
        commentEnable.Value = ConfigCenter.Instance.GetBoolField(ConfigCenter.CommentEnable) ? 1 : 0;
        commentEnable.OnUserValueChanged = (int b) => {
            ConfigCenter.Instance.SetBoolField(ConfigCenter.CommentEnable, b == 1);
        };
        movieEnable.Value = ConfigCenter.Instance.GetBoolField(ConfigCenter.MovieEnable) ? 1 : 0;
        movieEnable.OnUserValueChanged = (int b) => {
            ConfigCenter.Instance.SetBoolField(ConfigCenter.MovieEnable, b == 1);
        };
        pushEnable.Value = ConfigCenter.Instance.GetBoolField(ConfigCenter.PushEnable)? 1 : 0;
        pushEnable.OnUserValueChanged = (int b) => {
            ConfigCenter.Instance.SetBoolField(ConfigCenter.PushEnable, b == 1);
        };

        if (name != null) {
            name.text = ConfigCenter.Instance.GetStringField(ConfigCenter.UserName);
            // Saved when editing ends, not on every keystroke.
            name.onEndEdit.AddListener((string str) => {
                ConfigCenter.Instance.SetStringField(ConfigCenter.UserName, str);
            });
        }

        languageOnAwake = ConfigCenter.Instance.GetStringField(ConfigCenter.Language);
    }

    /// <summary>
    /// A null slider is skipped. The value is set before the listener is added, so loading from
    /// config does not write it back. Each later change is stored under the same tag; for example,
    /// moving bgmVolume to 0.3 sets the BGMVolume field to 0.3.
    /// </summary>
    private void SetSliderToConfigValue (Slider slider, string tag) {
        if (slider == null) {
            return;
        }
        slider.value = ConfigCenter.Instance.GetFloatField(tag);
        slider.onValueChanged.AddListener((float f) => {
            ConfigCenter.Instance.SetFloatField(tag, f);
        });
    }

    private void SetToggleToConfigValue (Toggle toggle, string tag) {

    }

    public void OnResetButton () {
        new ralviRen.ralviRenDialogBuilder().SetBody(Language.Current.LocalizedText("setting_reset")).AddButton(Language.Current.LocalizedText("OK"), () => {
                // The user name and language survive the reset: they are read before ResetSettings
                // and written back after it.
                string userName = ConfigCenter.Instance.GetStringField(ConfigCenter.UserName);
                string language = ConfigCenter.Instance.GetStringField(ConfigCenter.Language);
                ConfigCenter.Instance.ResetSettings();
                ConfigCenter.Instance.SetStringField(ConfigCenter.UserName, userName);
                ConfigCenter.Instance.SetStringField(ConfigCenter.Language, language);
                // Setting slider values raises onValueChanged, writing the same reset values back
                // to config; a slider missing from the panel is skipped, as in Awake.
                if (autoPlay != null) autoPlay.value = ConfigCenter.Instance.GetFloatField(ConfigCenter.AutoPlaySpeed);
                if (messageSpeed != null) messageSpeed.value = ConfigCenter.Instance.GetFloatField(ConfigCenter.MessageSpeed);
                if (windowOpacity != null) windowOpacity.value = ConfigCenter.Instance.GetFloatField(ConfigCenter.WindowOpacity);

                if (voiceVolume != null) voiceVolume.value = ConfigCenter.Instance.GetFloatField(ConfigCenter.VoiceVolume);
                if (bgmVolume != null) bgmVolume.value = ConfigCenter.Instance.GetFloatField(ConfigCenter.BGMVolume);
                if (seVolume != null) seVolume.value = ConfigCenter.Instance.GetFloatField(ConfigCenter.SEVolume);

                // Button sets are refreshed from the reset config so the panel shows the defaults.
                commentEnable.Value = ConfigCenter.Instance.GetBoolField(ConfigCenter.CommentEnable) ? 1 : 0;
                movieEnable.Value = ConfigCenter.Instance.GetBoolField(ConfigCenter.MovieEnable) ? 1 : 0;
                pushEnable.Value = ConfigCenter.Instance.GetBoolField(ConfigCenter.PushEnable) ? 1 : 0;

                // Saved once, after all fields are restored.
                ConfigCenter.Instance.SaveSettings();
                return true;
            }).AddCancelButton(Language.Current.LocalizedText("Cancel")).SetHorizontalButtonStyle().Build();
    }

    public void OnLauguageChangeButton () {
        new ralviRen.ralviRenDialogBuilder().SetBody("Select your language").
            AddButton("English", () => {
                // Only the config field changes here. The broadcast reaches objects under the
                // root, ignoring any without an OnLanguageChange method, and the novel reload
                // waits for OnDestroy.
                ConfigCenter.Instance.SetStringField(ConfigCenter.Language, "en");
                ralviRen.ralviRenRoot.Root.BroadcastMessage("OnLanguageChange", "en", SendMessageOptions.DontRequireReceiver);
                return true;
            }).
            AddButton("日本語", () => {
                ConfigCenter.Instance.SetStringField(ConfigCenter.Language, "ja");
                ralviRen.ralviRenRoot.Root.BroadcastMessage("OnLanguageChange", "ja", SendMessageOptions.DontRequireReceiver);
                return true;
            }).
            AddButton("中文（简体）", () => {
                ConfigCenter.Instance.SetStringField(ConfigCenter.Language, "zh-CN");
                ralviRen.ralviRenRoot.Root.BroadcastMessage("OnLanguageChange", "zh-CN", SendMessageOptions.DontRequireReceiver);
                return true;
            }).
            AddButton("中文（繁體）", () => {
                ConfigCenter.Instance.SetStringField(ConfigCenter.Language, "zh-TW");
                ralviRen.ralviRenRoot.Root.BroadcastMessage("OnLanguageChange", "zh-TW", SendMessageOptions.DontRequireReceiver);
                return true;
            }).
            AddButton("한국어", () => {
                ConfigCenter.Instance.SetStringField(ConfigCenter.Language, "ko");
                ralviRen.ralviRenRoot.Root.BroadcastMessage("OnLanguageChange", "ko", SendMessageOptions.DontRequireReceiver);
                return true;
            }).
            AddButton ("Français", () => {
                ConfigCenter.Instance.SetStringField(ConfigCenter.Language, "fr");
                ralviRen.ralviRenRoot.Root.BroadcastMessage("OnLanguageChange", "fr", SendMessageOptions.DontRequireReceiver);
                return true;
            }).
            Build();
    }

    private void OnDestroy () {
        // Settings are saved whenever the panel is destroyed.
        ConfigCenter.Instance.SaveSettings();
        // Reloads only when a controller exists and the language changed. For example, en at Awake
        // and then ja chosen triggers a reload, while en to ja and back to en does not.
        if (MultiLanguageNovelController.Instance != null && this.languageOnAwake != ConfigCenter.Instance.GetStringField(ConfigCenter.Language)) {
            MultiLanguageNovelController.Instance.ChangeLanguageAndReload();
        }
    }
}
