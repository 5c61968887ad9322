// Part of the start program: the Gallery scene, its three tab panels and the CG viewer, reading the
// gallery index from the asset host on this machine (Scenes.Port) through NovelConstants.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        // With the API set up, as Splash leaves it for the scenes after it.
        public static void Gallery()
        {
            PointSettingsAtHost();
            APIInitForTest();
            var root = UiRoot();
            var gallery = UiObject("Gallery", root, new Vector2(1280f, 720f));
            var controller = gallery.AddComponent<GallerySceneController>();
            FillField(controller, "characterPanelPrefab", AsPrefab(GalleryPanel<GalleryPanelBase>("CharacterPanel", 400f)));
            FillField(controller, "cgPanelPrefab", CGPanel());
            FillField(controller, "moviePanelPrefab", MoviePanel());
            FillField(controller, "panelRoot", UiObject("PanelRoot", gallery, new Vector2(1280f, 0f)));
            FillField(controller, "characterButton", LabelledButton("CharacterButton", gallery));
            FillField(controller, "cgButton", LabelledButton("CGButton", gallery));
            FillField(controller, "movieButton", LabelledButton("MovieButton", gallery));
            LabelledButton("TitleButton", gallery).onClick.AddListener(controller.OnTitleButton);
        }

        // The game's settings name the asset host and its API on this machine at Port, and so does
        // the localization's remoteroot (Language reads its resource once, so in the copy it has read).
        public static void PointSettingsAtHost()
        {
            NovelConstants.Instance.NovelResourceRemoteRoot = LocalRoot;
            NovelConstants.Instance.APIBaseUrl = LocalRoot + "api/";
            var translations = (IEnumerable<XElement>)typeof(Language).GetField("localizationElements", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Language.Current);
            foreach (var text in translations.Where(t => (string)t.Attribute("key") == "remoteroot").Elements()) text.Value = LocalRoot;
        }

        // The CG tab: the thumbnail grid (the panel is its own content), the offline warning over
        // it, and the gallery list the app carries.
        public static GameObject CGPanel()
        {
            var panel = GalleryPanel<IMHGalleryPanel>("CGPanel", 300f);
            panel.AddComponent<GridLayoutGroup>().padding.top = 60;
            var warning = UiObject("OfflineWarning", panel, new Vector2(1280f, 60f));
            warning.AddComponent<Text>().text = "offline";
            var cgPanel = panel.GetComponent<IMHGalleryPanel>();
            FillField(cgPanel, "content", panel);
            FillField(cgPanel, "offlineWarning", warning);
            FillField(cgPanel, "galleryXML", new TextAsset(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "gallery.xml"))));
            FillField(cgPanel, "cgItemPrefab", CGItem());
            FillField(cgPanel, "cgViewPanelPrefab", CGViewPanel());
            return AsPrefab(panel);
        }

        // A thumbnail: locked until CGItem unlocks it; "Detail" shows the unlocked count.
        public static GameObject CGItem()
        {
            var item = PrefabRoot("CGItem", new Vector2(160f, 120f));
            item.AddComponent<Image>();
            item.AddComponent<Button>().interactable = false;
            var cgItem = item.AddComponent<CGItem>();
            var detail = UiObject("Detail", item, new Vector2(160f, 30f));
            detail.AddComponent<Text>();
            detail.SetActive(false);
            var loading = UiObject("Loading", item, new Vector2(160f, 120f));
            loading.SetActive(false);
            FillField(cgItem, "detail", detail);
            FillField(cgItem, "thumbnailLoading", loading);
            return AsPrefab(item);
        }

        // The full-screen viewer: a click anywhere shows the next variant; "Index" shows its
        // number.
        public static GameObject CGViewPanel()
        {
            var panel = PrefabRoot("CGViewPanel", Vector2.zero);
            Stretch(panel);
            panel.AddComponent<Image>();
            var view = panel.AddComponent<CGViewPanel>();
            panel.AddComponent<ModalPanelBase>();
            panel.AddComponent<Button>().onClick.AddListener(view.ShowNextCG);
            FillField(view, "indexText", UiObject("Index", panel, new Vector2(100f, 60f)).AddComponent<Text>());
            var fixedView = PrefabRoot("FixedCGView", Vector2.zero);
            fixedView.AddComponent<Image>();
            fixedView.AddComponent<FixedCGView>();
            FillField(view, "fixedCGViewPrefab", AsPrefab(fixedView));
            var scrollableView = PrefabRoot("ScrollableCGView", Vector2.zero);
            // The outgoing view fades by its CanvasGroup; its Image is the child's.
            scrollableView.AddComponent<CanvasGroup>();
            var scrollRect = scrollableView.AddComponent<ScrollRect>();
            scrollableView.AddComponent<ScrollableCGView>();
            var image = UiObject("Image", scrollableView, Vector2.zero);
            image.AddComponent<Image>();
            scrollRect.content = image.GetComponent<RectTransform>();
            FillField(view, "scrollableCGViewPrefab", AsPrefab(scrollableView));
            return AsPrefab(panel);
        }

        // The movie tab: one YouTube item per special under "Movies"; an item shows the icon
        // and the name, and opens the link when clicked.
        public static GameObject MoviePanel()
        {
            var panel = GalleryPanel<IMHMovieGalleryPanel>("MoviePanel", 200f);
            var movies = UiObject("Movies", panel, new Vector2(1280f, 200f));
            movies.AddComponent<VerticalLayoutGroup>();
            var item = PrefabRoot("YoutubeItem", new Vector2(1280f, 100f));
            item.AddComponent<Image>();
            item.AddComponent<Button>();
            item.AddComponent<YoutubeItem>();
            UiObject("Icon", item, new Vector2(160f, 90f)).AddComponent<RawImage>();
            UiObject("Name", item, new Vector2(1000f, 90f)).AddComponent<Text>();
            FillField(panel.GetComponent<IMHMovieGalleryPanel>(), "youtubeItemPrefab", AsPrefab(item));
            FillField(panel.GetComponent<IMHMovieGalleryPanel>(), "youtubeRoot", movies);
            return AsPrefab(panel);
        }

        static GameObject GalleryPanel<T>(string name, float height) where T : GalleryPanelBase
        {
            var panel = PrefabRoot(name, new Vector2(1280f, height));
            panel.AddComponent<T>();
            return panel;
        }

        static Button LabelledButton(string name, GameObject parent)
        {
            var go = UiObject(name, parent, new Vector2(200f, 80f));
            go.AddComponent<Image>();
            UiObject("Text", go, new Vector2(200f, 80f)).AddComponent<Text>().text = name;
            return go.AddComponent<Button>();
        }
    }
}
