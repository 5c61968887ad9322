// Part of the start program: the prefabs of the Title scene (the panels that its buttons open and
// the pieces that its components instantiate or load from Resources), each composed by its own
// function so that a test can take one panel alone. Art and voices are blank placeholders.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        // New game, continue, load, and the pre-download, validate and delete buttons.
        public static GameObject NewGameOrContinuePanel()
        {
            var panel = PrefabRoot("NewGameOrContinuePanel", new Vector2(600f, 600f));
            panel.AddComponent<VerticalLayoutGroup>();
            var component = panel.AddComponent<NewGameOrContinuePanel>();
            FillField(component, "newGameButton", UiButton("NewGame", panel, "New game"));
            FillField(component, "continueButton", UiButton("Continue", panel, "Continue"));
            FillField(component, "loadDataButton", UiButton("Load", panel, "Load"));
            var reset = UiButton("Reset", panel, "Delete data");
            reset.onClick.AddListener(component.DeleteAllData);
            FillField(component, "resetButton", reset);
            var download = UiButton("PreDownload", panel, "Download");
            download.onClick.AddListener(component.ScenarioDataPreDownload);
            FillField(component, "preDownloadButton", download.gameObject);
            var validate = UiButton("Validate", panel, "Validate");
            validate.onClick.AddListener(component.ScenarioDataPreDownload);
            FillField(component, "validateButton", validate.gameObject);
            var indication = UiObject("PreDownloadIndication", panel, new Vector2(600f, 60f));
            LocalizedLabel("Text", indication, "predownload_download_body");
            FillField(component, "preDownloadIndication", indication);
            FillField(component, "saveLoadPanelPrefab", SaveLoadPanel());
            FillField(component, "preDownloadDialogPrefab", PreDownloadDialog());
            FillField(component, "fadeoutColor", Color.black);
            return AsPrefab(panel);
        }

        // The list of the ten save slots: each slot's thumbnail, number, date and text.
        public static GameObject SaveLoadPanel()
        {
            var panel = PrefabRoot("SaveLoadPanel", new Vector2(600f, 600f));
            var content = UiObject("Content", panel, new Vector2(600f, 1400f));
            content.AddComponent<VerticalLayoutGroup>();
            panel.AddComponent<ScrollRect>().content = content.GetComponent<RectTransform>();
            var feeder = panel.AddComponent<IMHSaveDataScrollViewItemFeeder>();
            feeder.Container = content.GetComponent<VerticalLayoutGroup>();
            var slot = PrefabRoot("Slot", new Vector2(600f, 140f));
            slot.AddComponent<Image>();
            slot.AddComponent<Button>();
            UiObject("Image", slot, new Vector2(240f, 135f)).AddComponent<Image>();
            foreach (var name in new[] { "Title", "Date", "Body", "Number" }) UiText(name, slot, "");
            feeder.ItemPrefab = AsPrefab(slot);
            return AsPrefab(panel);
        }

        // The download's progress, on a modal panel, with a button that cancels it.
        public static GameObject PreDownloadDialog()
        {
            var dialog = PrefabRoot("PreDownloadDialog", new Vector2(600f, 300f));
            dialog.AddComponent<Image>();
            dialog.AddComponent<ModalPanelBase>();
            var component = dialog.AddComponent<PreDownloadDialog>();
            FillField(component, "progressText", UiText("Progress", dialog, ""));
            UiButton("CancelDownload", dialog, "Cancel").onClick.AddListener(component.CancelDownloadAndDestroy);
            return AsPrefab(dialog);
        }

        // The three common routes and the four character routes, which open the shop while locked.
        public static GameObject RouteSelectPanel()
        {
            var panel = PrefabRoot("RouteSelectPanel", new Vector2(1000f, 600f));
            var component = panel.AddComponent<RouteSelectPanel>();
            foreach (var route in new[] { "wh", "jc", "fc" })
            {
                var common = RouteButton(route, panel).AddComponent<IMHCommonRouteButton>();
                FillField(common, "titleText", UiText("Title", common.gameObject, route));
                FillField(common, "unavailableSprite", BlankSprite("unavailable"));
                FillField(component, route, common);
            }
            // Route ids 0-3; the passports are those of the shop's items (IMHShopPanel.IdToIndex).
            var charas = new[] { "bravonex", "amane", "ageha", "twins" };
            for (int i = 0; i < charas.Length; i++)
            {
                var chara = RouteButton(charas[i], panel).AddComponent<IMHCharaRouteButton>();
                var shopImage = UiObject("ShopBadge", chara.gameObject, new Vector2(40f, 40f)).AddComponent<Image>();
                FillField(chara, "shopImage", shopImage);
                FillField(chara, "nameText", UiText("Name", chara.gameObject, charas[i]));
                FillField(chara, "progressText", UiText("Progress", chara.gameObject, ""));
                FillField(chara, "unavailableSprite", BlankSprite("unavailable"));
                FillField(chara, "routeId", i);
                chara.passportId = System.Math.Min(i, 2);
                FillField(component, charas[i], chara);
            }
            FillField(component, "shopPanelPrefab", ShopPanel());
            return AsPrefab(panel);
        }

        static GameObject RouteButton(string name, GameObject parent)
        {
            var button = UiObject(name, parent, new Vector2(200f, 100f));
            button.AddComponent<Image>().sprite = BlankSprite(name);
            button.AddComponent<Button>();
            return button;
        }

        // The shop: the three passports and the set of them (inner ids 0, 1, 2 and 100), shown
        // once the store gives its items, and the restore button. It is a modal panel itself.
        public static GameObject ShopPanel()
        {
            var panel = PrefabRoot("ShopPanel", new Vector2(1000f, 600f));
            panel.AddComponent<CanvasGroup>().alpha = 0f;
            panel.AddComponent<IMHModalPanelBase>();
            var shop = panel.AddComponent<IMHShopPanel>();
            var items = UiObject("Items", panel, new Vector2(1000f, 400f));
            items.AddComponent<HorizontalLayoutGroup>();
            items.SetActive(false);
            FillField(shop, "shopItemsRoot", items);
            FillField(shop, "itemButtons", new[] { 0, 1, 2, 100 }.Select(id => ShopItem(items, id)).ToList());
            foreach (var badge in new[] { "discount33", "discount66", "discountSP" }) FillField(shop, badge, BlankSprite(badge));
            UiButton("Restore", panel, "Restore").onClick.AddListener(shop.OnRestoreButton);
            return AsPrefab(panel);
        }

        static IMHShopItemButton ShopItem(GameObject parent, int innerId)
        {
            var go = UiObject("Item" + innerId, parent, new Vector2(200f, 300f));
            var item = go.AddComponent<IMHShopItemButton>();
            FillField(item, "mainImage", go.AddComponent<Image>());
            FillField(item, "button", go.AddComponent<Button>());
            FillField(item, "priceText", UiText("Price", go, ""));
            foreach (var field in new[] { "discountRibbonImage", "discountBadgeImage" })
            {
                var image = UiObject(field, go, new Vector2(60f, 60f));
                image.SetActive(false);
                FillField(item, field, image.AddComponent<Image>());
            }
            FillField(item, "innerId", innerId);
            return item;
        }

        // The alarm: pickers of the voice (0 is random), the hour and the minute in five-minute
        // steps, the character of the voice, a sample voice button and the set/reset button.
        public static GameObject AlarmPanel()
        {
            var panel = PrefabRoot("AlarmPanel", new Vector2(600f, 500f));
            var alarm = panel.AddComponent<AlarmPanel>();
            FillField(alarm, "alarmVoice", new[] { BlankClip("alarm_voice_1"), BlankClip("alarm_voice_2") });
            FillField(alarm, "characterSprites", new[] { BlankSprite("random"), BlankSprite("voice1"), BlankSprite("voice2") });
            FillField(alarm, "voiceSelection", Picker("VoicePicker", panel, new[] { "Random", "1", "2" }));
            FillField(alarm, "hourSelection", Picker("HourPicker", panel, Enumerable.Range(0, 24).Select(h => h.ToString("D2"))));
            FillField(alarm, "minuteSelection", Picker("MinutePicker", panel, Enumerable.Range(0, 12).Select(m => (m * 5).ToString("D2"))));
            FillField(alarm, "characterImage", UiObject("Character", panel, new Vector2(200f, 300f)).AddComponent<Image>());
            UiButton("SampleVoice", panel, "Sample").onClick.AddListener(alarm.OnSampleVoiceButton);
            var set = UiObject("SetAlarm", panel, new Vector2(200f, 80f));
            set.AddComponent<Image>();
            set.AddComponent<Button>().onClick.AddListener(alarm.OnSetButton);
            FillField(alarm, "alarmSetButtonText", LocalizedLabel("Text", set, "alarm_set_button"));
            return AsPrefab(panel);
        }

        // A snapping vertical picker with one item per label.
        static ralviRenScrollSnap Picker(string name, GameObject parent, IEnumerable<string> labels)
        {
            var view = SnapScrollView();
            view.name = name;
            view.transform.SetParent(parent.transform, false);
            foreach (var label in labels) UiText(label, view.GetComponent<ScrollRect>().content.gameObject, label);
            return view.GetComponent<ralviRenScrollSnap>();
        }

        // A news entry: its name, message, date, icon and the "New" mark.
        public static GameObject NewsItem()
        {
            var item = PrefabRoot("NewsItem", new Vector2(600f, 120f));
            item.AddComponent<Image>();
            item.AddComponent<Button>();
            foreach (var name in new[] { "Title", "Body", "Date" }) UiText(name, item, "");
            UiObject("Image", item, new Vector2(100f, 100f)).AddComponent<Image>();
            UiText("New", item, "New");
            return AsPrefab(item);
        }

        // The menu of the title: settings, support and help.
        public static GameObject TitlePopupMenu()
        {
            var menu = PrefabRoot("TitlePopupMenu", new Vector2(400f, 400f));
            menu.AddComponent<VerticalLayoutGroup>();
            var component = menu.AddComponent<TitlePopupMenuPanel>();
            UiButton("Settings", menu, "Settings").onClick.AddListener(component.OnSettingsButton);
            UiButton("Support", menu, "Support").onClick.AddListener(component.OnSupportButton);
            UiButton("Help", menu, "Help").onClick.AddListener(component.OnHelpButton);
            return AsPrefab(menu);
        }

        // The contact form: an e-mail address, a message and the send button.
        public static GameObject SupportPanel()
        {
            var panel = PrefabRoot("SupportPanel", new Vector2(600f, 500f));
            var support = panel.AddComponent<SupportPanel>();
            FillField(support, "email", UiObject("Email", panel, new Vector2(600f, 60f)).AddComponent<InputField>());
            FillField(support, "inquiry", UiObject("Inquiry", panel, new Vector2(600f, 300f)).AddComponent<InputField>());
            UiButton("Send", panel, "Send").onClick.AddListener(support.OnSendButton);
            return AsPrefab(panel);
        }

        // Settings/SettingsPanel: the sliders, the on/off toggles and the name, reset, the language
        // dialog, and a picture that follows the language.
        public static GameObject SettingsPanelToggle()
        {
            var panel = SettingsRoot("SettingsPanel", out var toggles);
            var settings = panel.AddComponent<SettingsPanelToggle>();
            FillSettings(settings, panel);
            foreach (var name in new[] { "commentEnable", "movieEnable", "pushEnable" })
                FillField(settings, name, UiObject(name, toggles, new Vector2(100f, 60f)).AddComponent<Toggle>());
            SettingsButtons(panel, settings.OnResetButton, settings.OnLauguageChangeButton);
            return AsPrefab(panel);
        }

        // The same settings with on/off button pairs in place of toggles.
        public static GameObject SettingsPanel()
        {
            var panel = SettingsRoot("SettingsPanel", out var sets);
            var settings = panel.AddComponent<SettingsPanel>();
            FillSettings(settings, panel);
            foreach (var name in new[] { "commentEnable", "movieEnable", "pushEnable" })
            {
                var set = UiObject(name, sets, new Vector2(200f, 60f));
                set.AddComponent<HorizontalLayoutGroup>();
                UiButton("Off", set, "Off");
                UiButton("On", set, "On");
                FillField(settings, name, set.AddComponent<ralviRenButtonSet>());
            }
            SettingsButtons(panel, settings.OnResetButton, settings.OnLauguageChangeButton);
            return AsPrefab(panel);
        }

        static GameObject SettingsRoot(string name, out GameObject switches)
        {
            var panel = PrefabRoot(name, new Vector2(800f, 600f));
            panel.AddComponent<VerticalLayoutGroup>();
            switches = UiObject("Switches", panel, new Vector2(800f, 60f));
            switches.AddComponent<HorizontalLayoutGroup>();
            var picture = UiObject("LanguagePicture", panel, new Vector2(100f, 60f));
            picture.AddComponent<Image>();
            var sprite = picture.AddComponent<LocalizedSprite>();
            foreach (var language in new[] { "en", "ja", "ko", "zn_ch", "zn_tw", "fr" }) FillField(sprite, language, BlankSprite(language));
            return panel;
        }

        static void FillSettings(MonoBehaviour settings, GameObject panel)
        {
            foreach (var name in new[] { "autoPlay", "messageSpeed", "windowOpacity", "voiceVolume", "bgmVolume", "seVolume" })
                FillField(settings, name, UiObject(name, panel, new Vector2(600f, 40f)).AddComponent<Slider>());
            FillField(settings, "name", UiObject("Name", panel, new Vector2(600f, 60f)).AddComponent<InputField>());
            FillField(settings, "seConfirmation", BlankClip("se_confirmation"));
        }

        static void SettingsButtons(GameObject panel, UnityEngine.Events.UnityAction reset, UnityEngine.Events.UnityAction language)
        {
            UiButton("ResetSettings", panel, "Reset").onClick.AddListener(reset);
            UiButton("LanguageButton", panel, "Language").onClick.AddListener(language);
        }

        static Button UiButton(string name, GameObject parent, string label)
        {
            var button = UiObject(name, parent, new Vector2(200f, 80f));
            button.AddComponent<Image>();
            UiText("Text", button, label);
            return button.AddComponent<Button>();
        }

        static Text UiText(string name, GameObject parent, string text)
        {
            var label = UiObject(name, parent, new Vector2(200f, 60f)).AddComponent<Text>();
            label.text = text;
            return label;
        }

        // A Text that LocalizedText fills from the localization key.
        static Text LocalizedLabel(string name, GameObject parent, string key)
        {
            var label = UiText(name, parent, "");
            FillField(label.gameObject.AddComponent<LocalizedText>(), "key", key);
            return label;
        }

        static Sprite BlankSprite(string name)
        {
            var sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        static AudioClip BlankClip(string name)
        {
            return AudioClip.Create(name, 44100, 1, 44100, false);
        }
    }
}
