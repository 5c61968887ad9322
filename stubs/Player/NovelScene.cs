// Part of the start program: the Novel scene, which the Title scene loads. MultiLanguageNovelController
// reads the sample novel from the asset host that the localization's remoteroot names; the scene's
// objects read taps, run the menu, the choices, the autosaves, the comments and the backlog.
using System;
using System.Linq;
using System.Xml.Linq;
using NovelUI;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        public static void Novel()
        {
            var root = NovelRoot();
            var story = root.transform.Find("Story").gameObject;
            var novel = UiObject("Novel", story, Vector2.zero);
            Stretch(novel);
            var controller = novel.AddComponent<MultiLanguageNovelController>();
            var selectionPanel = SelectionPanel();
            FillField(controller, "selectionPanelPrefab", selectionPanel);
            var receiver = novel.AddComponent<IMHSelectionReceiver>();
            FillField(receiver, "selectionPanelPrefab", selectionPanel);
            FillField(receiver, "novelController", controller);
            FillField(novel.AddComponent<AutoSaveController>(), "novelController", controller);
            NovelControls(root, controller);

            var events = new GameObject("Events");
            FillField(events.AddComponent<IMHEventMediator>(), "waitForUpdatePanelPrefab", WaitForUpdatePanel());
            var gates = events.AddComponent<ScenarioProgressGatekeeper>();
            FillField(gates, "gatedScenarioIds", new[] { "s_011" });
            FillField(gates, "events", new[] { "wait_for_update" });
            new GameObject("MemoryWarningReceiver").AddComponent<MemoryWarningReceiver>();

            var comments = new GameObject("Comments").AddComponent<CommentController>();
            FillField(comments, "sizingRoot", story.GetComponent<RectTransform>());
            FillField(comments, "commentInputPanelPrefab", CommentInputPanel());
            FillField(comments, "panelPrefab", CommentPanel());
            FillField(comments, "novelController", controller);

            var menu = NovelMenu(root);
            var panel = menu.AddComponent<NovelUIPanel>();
            FillField(panel, "menuButton", root.transform.Find("MenuButton").GetComponent<Button>());
            FillField(panel, "sidebar", menu.transform.Find("Sidebar").GetComponent<RectTransform>());
            FillField(panel, "closeMenu", AudioClip.Create("close_menu", 4410, 1, 44100, false));
            FillField(panel, "saveloadPanelPrefab", NovelSaveLoadPanel());
            var sidebar = menu.transform.Find("Sidebar").gameObject;
            SidebarButton(sidebar, "Save").onClick.AddListener(() => panel.OnSaveLoadButton(true));
            SidebarButton(sidebar, "Load").onClick.AddListener(() => panel.OnSaveLoadButton(false));
            SidebarButton(sidebar, "Skip").onClick.AddListener(panel.OnSkipButton);
            SidebarButton(sidebar, "Auto").onClick.AddListener(panel.OnAutoButton);
            SidebarButton(sidebar, "HideWindow").onClick.AddListener(panel.OnHideWindowButton);
            SidebarButton(sidebar, "Title").onClick.AddListener(panel.OnTitleButton);
            ShowerButton(sidebar, "Backlog", PastOnlyBacklog());
            ShowerButton(sidebar, "Settings", NovelSettingsPanel());
            SidebarButton(sidebar, "Comment").onClick.AddListener(comments.ShowCommentWindow);
            var commentEnable = SidebarButton(sidebar, "CommentEnable");
            commentEnable.onClick.AddListener(commentEnable.gameObject.AddComponent<CommentEnableButton>().OnClick);
        }

        // The UI root with the API set up (the Splash does that before Title), the story view that
        // the novel's canvas follows, the preview image of the backlog, the area that takes the
        // taps on the story (under the novel's own panels, which come after it), and the font of
        // the sample.
        static GameObject NovelRoot()
        {
            PointSettingsAtHost();
            Resources.Register("Fonts/default", new Font());
            Resources.Register("BlankCanvas", BlankCanvas());
            new GameObject("API").AddComponent<APIInitForTest>();
            var root = UiRoot();
            var camera = new GameObject("Main Camera").AddComponent<Camera>();
            camera.tag = "MainCamera";
            var story = UiObject("Story", root, Vector2.zero);
            Stretch(story);
            var view = UiObject("NovelView", story, new Vector2(1280f, 720f));
            view.AddComponent<NovelRectTransformAdjuster>();
            // NovelTexture is internal to the game's assembly, so it is added by its name.
            var texture = typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes)
                .MakeGenericMethod(typeof(NovelManager).Assembly.GetType("LanmeTia.Novel.GUI.NovelTexture")).Invoke(view, null);
            FillField(texture, "root", root);
            var preview = UiObject("TemporaryImage", story, new Vector2(1280f, 720f));
            preview.AddComponent<RawImage>().color = Color.clear;
            preview.AddComponent<NovelTemporaryImage>();
            var tap = UiObject("Tap", story, Vector2.zero);
            Stretch(tap);
            tap.AddComponent<Image>().color = Color.clear;
            tap.AddComponent<OnPressListener>();
            return root;
        }

        // The gatekeeper with its marks of auto play and of a download; the story view follows the
        // controller's novel.
        static void NovelControls(GameObject root, BaseNovelController controller)
        {
            FillField(root.transform.Find("Story/NovelView").GetComponent<NovelRectTransformAdjuster>(), "novelController", controller);
            var gatekeeper = new GameObject("Gatekeeper").AddComponent<NovelProceedingGatekeeper>();
            FillField(gatekeeper, "novelController", controller);
            FillField(gatekeeper, "autoImage", Mark(root, "AutoPlaying"));
            FillField(gatekeeper, "downloadingIndicate", Mark(root, "Downloading"));
        }

        // The menu button, and the menu with the sidebar that its tweens slide in.
        static GameObject NovelMenu(GameObject root)
        {
            var menuButton = UiObject("MenuButton", root, new Vector2(80f, 80f));
            menuButton.SetActive(false);
            menuButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(590f, 310f);
            menuButton.AddComponent<Image>();
            menuButton.AddComponent<Button>();
            Slide(menuButton, new Vector2(590f, 310f), new Vector2(720f, 310f));
            menuButton.AddComponent<TweenAlpha>().enabled = false;
            FillField(menuButton.GetComponent<TweenAlpha>(), "duration", 0.1f);
            menuButton.AddComponent<MenuButton>();
            menuButton.SetActive(true);

            var menu = UiObject("Menu", root, Vector2.zero);
            Stretch(menu);
            var sidebar = UiObject("Sidebar", menu, new Vector2(300f, 720f));
            sidebar.GetComponent<RectTransform>().anchoredPosition = new Vector2(800f, 0f);
            sidebar.AddComponent<VerticalLayoutGroup>();
            Slide(sidebar, new Vector2(800f, 0f), new Vector2(490f, 0f));
            return menu;
        }

        // A tween of the anchored position that waits, disabled, for its owner to start it.
        static void Slide(GameObject go, Vector2 from, Vector2 to)
        {
            var tween = go.AddComponent<TweenPosition>();
            tween.enabled = false;
            FillField(tween, "from", from);
            FillField(tween, "to", to);
            FillField(tween, "duration", 0.1f);
        }

        static GameObject Mark(GameObject root, string name)
        {
            var mark = UiObject(name, root, new Vector2(100f, 40f));
            mark.AddComponent<Text>().text = name;
            mark.SetActive(false);
            return mark;
        }

        static Button SidebarButton(GameObject sidebar, string name)
        {
            var go = UiObject(name, sidebar, new Vector2(300f, 60f));
            go.AddComponent<Image>();
            UiObject("Text", go, new Vector2(300f, 60f)).AddComponent<Text>().text = name;
            return go.AddComponent<Button>();
        }

        // A button that shows that prefab on the modal panel, with its name as the title.
        static void ShowerButton(GameObject parent, string name, GameObject prefab)
        {
            var go = SidebarButton(parent, name).gameObject;
            var shower = go.AddComponent<IMHModalPanelShower>();
            FillField(shower, "showingPanelPrefab", prefab);
            FillField(shower, "title", name);
        }

        // The settings name the server on this machine at Port: NovelConstants's API and remote
        // root, and the localization's remoteroot (Language reads its resource once, so the copy
        // it has read is pointed there too).
        static void PointSettingsAtHost()
        {
            NovelConstants.Instance.APIBaseUrl = LocalRoot + "api/";
            NovelConstants.Instance.NovelResourceRemoteRoot = LocalRoot;
            var localization = XDocument.Parse(Resources.Load<TextAsset>("localization").text);
            foreach (var text in localization.Descendants("translation").Where(t => (string)t.Attribute("key") == "remoteroot").Elements())
                text.Value = LocalRoot;
            FillField(Language.Current, "localizationElements", localization.Descendants("translation").ToList());
        }
    }
}
