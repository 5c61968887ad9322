// Part of the start program: the Title scene. Its controller's Start holds the genuine check, which
// this copy never passes, so the scene goes back to Splash after its first frame; the panels
// behind it are composed by their own functions (TitlePrefabs) and tried alone.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        // A white cover over the title that fades out; a click skips it.
        const string TitleOpeningXML = @"<opening>
	<cluster type=""skippable"">
		<fade object=""cover"" color=""#ffffff"" alpha=""1"" depth=""0""/>
		<action object=""cover"" name=""alpha"" to=""0"" duration=""1""/>
	</cluster>
	<cluster>
		<destroy object=""cover""/>
	</cluster>
</opening>";

        public static void Title()
        {
            var canvas = UiRoot();
            TitleMusic();
            foreach (var voice in new[] { "Voice/KOT_PUSH_12", "Voice/KOT_PUSH_13", "Voice/KOT_PUSH_14" })
                Resources.Register(voice, BlankClip(voice));
            Resources.Register("Settings/SettingsPanel", SettingsPanelToggle());
            var controller = TitleController(canvas);
            var ui = canvas.transform.Find("UI").gameObject;
            ModalButton(UiButton("StartButton", ui, "Start"), NewGameOrContinuePanel(), "Start");
            ModalButton(UiButton("RouteButton", ui, "Routes"), RouteSelectPanel(), "Routes");
            ModalButton(UiButton("MenuButton", ui, "Menu"), TitlePopupMenu(), "Menu");
            ModalButton(UiButton("SupportButton", ui, "Support"), SupportPanel(), "Support");
            UiButton("GalleryButton", ui, "Gallery").onClick.AddListener(controller.OnGalleryButton);
            AlarmButton(ui);
            News(ui);
            Links(ui);
            Opening(canvas, new TextAsset(TitleOpeningXML));
        }

        // The background, the press that skips its scroll, and the title's interface, faded in
        // after: the shop button with its discount badge, the alarm icon and the share buttons.
        public static TitleSceneController TitleController(GameObject canvas)
        {
            var background = UiObject("Background", canvas, Vector2.zero);
            Stretch(background);
            var tap = UiObject("TapArea", canvas, Vector2.zero);
            Stretch(tap);
            tap.AddComponent<Image>();
            tap.AddComponent<OnPressListener>();
            var ui = UiObject("UI", canvas, Vector2.zero);
            Stretch(ui);
            ui.AddComponent<CanvasGroup>().alpha = 0f;
            var shop = UiButton("ShopButton", ui, "Shop");
            ModalButton(shop, ShopPanel(), "Shop");
            var discount = UiObject("Discount", shop.gameObject, new Vector2(40f, 40f));
            discount.SetActive(false);
            var alarmIcon = UiObject("AlarmIcon", ui, new Vector2(40f, 40f));
            alarmIcon.AddComponent<Image>();
            alarmIcon.SetActive(false);
            var share = UiObject("Share", ui, new Vector2(400f, 80f)).AddComponent<ShareUnlock>();
            var fb = UiButton("Facebook", share.gameObject, "Facebook");
            fb.onClick.AddListener(share.OnFbButton);
            UiButton("Twitter", share.gameObject, "Twitter").onClick.AddListener(share.OnTwButton);

            var controller = new GameObject("TitleSceneController").AddComponent<TitleSceneController>();
            FillField(controller, "backgroundImage", background.AddComponent<Image>());
            FillField(controller, "discountIndicatorImage", discount.AddComponent<Image>());
            FillField(controller, "uiPanel", ui);
            FillField(controller, "alarmIcon", alarmIcon);
            FillField(controller, "titleBGM", BlankClip("title"));
            FillField(controller, "shopButton", shop);
            FillField(controller, "fbButton", fb.gameObject);
            return controller;
        }

        public static AlarmButton AlarmButton(GameObject parent)
        {
            var button = UiObject("AlarmButton", parent, new Vector2(80f, 80f));
            button.AddComponent<Image>();
            button.AddComponent<Button>();
            var alarm = button.AddComponent<AlarmButton>();
            FillField(alarm, "onSprite", BlankSprite("alarm_on"));
            FillField(alarm, "offSprite", BlankSprite("alarm_off"));
            FillField(alarm, "alarmPanelPrefab", AlarmPanel());
            return alarm;
        }

        // The news list, filled from the start call's answer.
        public static NewsScrollViewItemFeeder News(GameObject parent)
        {
            var view = UiObject("News", parent, new Vector2(600f, 400f));
            var content = UiObject("Content", view, new Vector2(600f, 400f));
            content.AddComponent<VerticalLayoutGroup>();
            view.AddComponent<ScrollRect>().content = content.GetComponent<RectTransform>();
            var feeder = view.AddComponent<NewsScrollViewItemFeeder>();
            feeder.ItemPrefab = NewsItem();
            feeder.Container = content.GetComponent<VerticalLayoutGroup>();
            return feeder;
        }

        // The official site, and the page of the player's language.
        public static void Links(GameObject parent)
        {
            var site = UiButton("Homepage", parent, "Homepage").gameObject.AddComponent<OpenURL>();
            site.url = LocalRoot;
            site.GetComponent<Button>().onClick.AddListener(site.Open);
            var page = UiButton("LocalPage", parent, "News page").gameObject.AddComponent<OpenURLLoc>();
            page.url = LocalRoot + "en/";
            page.jpUrl = LocalRoot + "jp/";
            page.GetComponent<Button>().onClick.AddListener(page.Open);
        }

        // A button that shows the panel on the modal screen under that title.
        static void ModalButton(Button button, GameObject panel, string title)
        {
            var shower = button.gameObject.AddComponent<IMHModalPanelShower>();
            FillField(shower, "showingPanelPrefab", panel);
            FillField(shower, "title", title);
        }
    }
}
