// Part of the start program: the engine's other example scenes, beside NovelExample, each reading
// the sample novel or the API on the asset host of this machine (Scenes.Port), and the debug
// chapter select, which is no scene here: it grants every route, so only a test composes it.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        public static void GalleryExampleController()
        {
            var example = new GameObject("GalleryExample");
            example.AddComponent<SpriteRenderer>();
            FillExample(example.AddComponent<GalleryExampleController>());
        }

        public static void DownloadAllExample()
        {
            FillExample(new GameObject("DownloadAllExample").AddComponent<DownloadAllExample>());
        }

        public static void APIInitForTest()
        {
            PointSettingsAtHost();
            new GameObject("APIInitForTest").AddComponent<APIInitForTest>();
        }

        // The chapter select under parent: a button per scenario id, labelled by its child Text.
        public static NovelSceneSelector ChapterSelect(GameObject parent)
        {
            var go = UiObject("ChapterSelect", parent, new Vector2(1280f, 720f));
            var selector = go.AddComponent<NovelSceneSelector>();
            FillField(selector, "contents", UiObject("Contents", go, new Vector2(1280f, 720f)));
            var button = PrefabRoot("ChapterButton", new Vector2(200f, 60f));
            button.AddComponent<Image>();
            button.AddComponent<Button>();
            UiObject("Text", button, new Vector2(200f, 60f)).AddComponent<Text>();
            FillField(selector, "buttonPrefab", AsPrefab(button));
            return selector;
        }

        static void FillExample(MonoBehaviour example)
        {
            FillField(example, "remoteRoot", LocalRoot);
            FillField(example, "indexPath", "xml/android/index.xml");
        }
    }
}
