// Part of the start program: the NovelController scene, the older form of the Novel scene.
// NovelController reads the sample novel from the asset host that its RemoteRoot field names;
// LoadingIndicator and the endless backlog find it through NovelController.Instance.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        public static void NovelController()
        {
            var root = NovelRoot();
            var novel = UiObject("Novel", root.transform.Find("Story").gameObject, Vector2.zero);
            Stretch(novel);
            var controller = novel.AddComponent<global::NovelController>();
            FillField(controller, "IndexPath", "xml/android/index.xml");
            FillField(controller, "RemoteRoot", LocalRoot);
            var selectionPanel = SelectionPanel();
            FillField(controller, "selectionPanelPrefab", selectionPanel);
            var receiver = novel.AddComponent<BaseSelectionReceiver>();
            FillField(receiver, "selectionPanelPrefab", selectionPanel);
            FillField(receiver, "novelController", controller);
            NovelControls(root, controller);

            UiText("Loading", root, "").gameObject.AddComponent<LoadingIndicator>();
            ModalButton(UiButton("Backlog", root, "Backlog"), BackLog(), "Backlog");
        }

        // The endless backlog: items are made under "Reserve", moved onto "Content", and scrolled by
        // dragging "Dummy"; each is the BackLogItem prefab from Resources, a button that jumps back.
        public static GameObject BackLog()
        {
            var item = PrefabRoot("BackLogItem", new Vector2(1000f, 80f));
            item.AddComponent<Text>();
            item.AddComponent<Button>();
            Resources.Register("NovelScene/BackLog/BackLogItem", AsPrefab(item));

            var backlog = PrefabRoot("BackLog", new Vector2(1000f, 600f));
            var reserve = UiObject("Reserve", backlog, new Vector2(1000f, 0f));
            var content = UiObject("Content", backlog, new Vector2(1000f, 600f));
            var dummy = UiObject("Dummy", backlog, new Vector2(1000f, 600f));
            backlog.AddComponent<ScrollRect>().content = dummy.GetComponent<RectTransform>();
            var controller = backlog.AddComponent<BackLogScrollViewController>();
            FillField(controller, "reserveParent", reserve);
            FillField(controller, "trueContent", content);
            FillField(controller, "dummy", dummy.AddComponent<BackLogDummyTransformer>());
            return AsPrefab(backlog);
        }
    }
}
