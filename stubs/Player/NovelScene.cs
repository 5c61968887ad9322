// Part of the start program: the Novel scene, which Title loads. MultiLanguageNovelController reads
// the sample novel from the asset host that the localization's remoteroot names (Scenes.Port); the
// scene's objects take the taps, run the menu, the choices, the autosaves, the comments and the
// backlog.
using System;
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
            var sidebar = menu.transform.Find("Sidebar").gameObject;
            FillField(panel, "menuButton", root.transform.Find("MenuButton").GetComponent<Button>());
            FillField(panel, "sidebar", sidebar.GetComponent<RectTransform>());
            FillField(panel, "closeMenu", BlankClip("close_menu"));
            FillField(panel, "saveloadPanelPrefab", SaveLoadPanel());
            UiButton("Save", sidebar, "Save").onClick.AddListener(() => panel.OnSaveLoadButton(true));
            UiButton("Load", sidebar, "Load").onClick.AddListener(() => panel.OnSaveLoadButton(false));
            UiButton("Skip", sidebar, "Skip").onClick.AddListener(panel.OnSkipButton);
            UiButton("Auto", sidebar, "Auto").onClick.AddListener(panel.OnAutoButton);
            UiButton("HideWindow", sidebar, "Hide").onClick.AddListener(panel.OnHideWindowButton);
            UiButton("Title", sidebar, "Title").onClick.AddListener(panel.OnTitleButton);
            ModalButton(UiButton("Backlog", sidebar, "Backlog"), PastOnlyBacklog(), "Backlog");
            ModalButton(UiButton("Settings", sidebar, "Settings"), SettingsPanel(), "Settings");
            UiButton("Comment", sidebar, "Comment").onClick.AddListener(comments.ShowCommentWindow);
            var commentEnable = UiButton("CommentEnable", sidebar, "Comments on/off");
            commentEnable.onClick.AddListener(commentEnable.gameObject.AddComponent<CommentEnableButton>().OnClick);
        }

        // The UI root with the API set up (Splash does that before Title), the story view that the
        // novel's canvas follows, the preview image of the backlog, the area that takes the taps on
        // the story (under the novel's own panels, which come after it), and what the sample's
        // words and effects load from Resources.
        static GameObject NovelRoot()
        {
            APIInitForTest();
            Resources.Register("Fonts/default", new Font());
            RainPrefabs();
            Resources.Register("BlankCanvas", BlankCanvas());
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
            FillField(gatekeeper, "autoImage", Hidden(UiText("AutoPlaying", root, "Auto").gameObject));
            FillField(gatekeeper, "downloadingIndicate", Hidden(UiText("Downloading", root, "Downloading").gameObject));
        }

        static GameObject Hidden(GameObject go)
        {
            go.SetActive(false);
            return go;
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
    }
}
