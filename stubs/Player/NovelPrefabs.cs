// Part of the start program: the prefabs of the Novel scene (the choices, the wait-for-update panel,
// the comments, the backlog), each composed by its own function.
using ralviRen;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        // One button per option, each a SelectionItem with its text.
        public static GameObject SelectionPanel()
        {
            var panel = PrefabRoot("SelectionPanel", Vector2.zero);
            Stretch(panel);
            panel.AddComponent<VerticalLayoutGroup>();
            var item = PrefabRoot("SelectionItem", new Vector2(600f, 80f));
            item.AddComponent<Image>();
            var selection = item.AddComponent<SelectionItem>();
            selection.button = item.AddComponent<Button>();
            selection.text = UiObject("Text", item, new Vector2(600f, 80f)).AddComponent<Text>();
            FillField(panel.AddComponent<SelectionPanel>(), "selectionItemPrefab", AsPrefab(item));
            return AsPrefab(panel);
        }

        // The message, the waiting text, the shop and route buttons it turns on (both lead to
        // Title, where the shop and the routes are), and the title and save buttons.
        public static GameObject WaitForUpdatePanel()
        {
            var go = PrefabRoot("WaitForUpdatePanel", Vector2.zero);
            Stretch(go);
            go.AddComponent<Image>();
            var panel = go.AddComponent<WaitForUpdatePanel>();
            FillField(panel, "saveLoadPanelPrefab", SaveLoadPanel());
            FillField(panel, "text", UiText("Message", go, ""));
            FillField(panel, "waitForUpdateTextObject", UiText("WaitForUpdate", go, "Wait for the next update!").gameObject);
            FillField(panel, "specialTexture", new Texture2D(240, 135));
            var shop = UiButton("Shop", go, "Shop");
            shop.onClick.AddListener(panel.OnTitleButton);
            FillField(panel, "shopButtonObject", Hidden(shop.gameObject));
            var routes = UiButton("RouteSelect", go, "Routes");
            routes.onClick.AddListener(panel.OnTitleButton);
            FillField(panel, "routeSelectButtonObject", Hidden(routes.gameObject));
            UiButton("ToTitle", go, "Title").onClick.AddListener(panel.OnTitleButton);
            UiButton("SaveData", go, "Save").onClick.AddListener(panel.OnSaveButton);
            return AsPrefab(go);
        }

        // The panel over the story where comments run, in the palette of IMHCommentColor.
        public static GameObject CommentPanel()
        {
            var panel = PrefabRoot("CommentPanel", new Vector2(1280f, 720f));
            panel.AddComponent<IMHCommentColor>();
            var text = PrefabRoot("CommentText", new Vector2(400f, 50f));
            text.AddComponent<Text>();
            text.AddComponent<Outline>();
            FillField(text.AddComponent<CommentText>(), "durationInSeconds", 5);
            FillField(panel.AddComponent<CommentPanel>(), "commentTextPrefab", AsPrefab(text));
            return AsPrefab(panel);
        }

        // The comment window: the word's comments on a list (a click reports one), the field and
        // its send button, and the colour, size and place of the comment.
        public static GameObject CommentInputPanel()
        {
            var go = PrefabRoot("CommentInputPanel", Vector2.zero);
            var panel = go.AddComponent<CommentInputPanelWithScroll>();
            var list = UiObject("CommentList", go, new Vector2(600f, 300f));
            list.AddComponent<ScrollRect>().content = UiObject("Content", list, new Vector2(600f, 600f)).GetComponent<RectTransform>();
            list.GetComponent<ScrollRect>().content.gameObject.AddComponent<VerticalLayoutGroup>();
            FillField(panel, "commentScrollView", list.GetComponent<RectTransform>());
            var cell = PrefabRoot("CommentCell", new Vector2(600f, 40f));
            cell.AddComponent<Text>();
            cell.AddComponent<Button>();
            FillField(panel, "commentCellPrefab", AsPrefab(cell));

            var row = UiObject("InputRow", go, new Vector2(600f, 60f));
            row.AddComponent<LayoutElement>();
            FillField(panel, "commentInputField", UiObject("CommentInput", row, new Vector2(500f, 60f)).AddComponent<InputField>());
            UiButton("Send", row, "Send").onClick.AddListener(panel.OnCommentSendButton);
            FillField(panel, "myCommentColor", Color.yellow);

            var style = UiObject("CommentStyle", go, new Vector2(600f, 100f));
            var view = style.AddComponent<CommentStyleView>();
            FillField(panel, "commentStyleView", view);
            FillField(view, "colorSeletion", ButtonSet(style, "Color", 3));
            FillField(view, "sizeSelection", ButtonSet(style, "Size", 3));
            FillField(view, "positionSelection", ButtonSet(style, "Position", 3));
            return AsPrefab(go);
        }

        // Buttons NAME0..NAMEn-1; the one of the set's value is the disabled one.
        static ralviRenButtonSet ButtonSet(GameObject parent, string name, int count)
        {
            var set = UiObject(name, parent, new Vector2(600f, 40f));
            set.AddComponent<HorizontalLayoutGroup>();
            for (int i = 0; i < count; i++)
            {
                var button = UiObject(name + i, set, new Vector2(60f, 40f));
                button.AddComponent<Image>();
                button.AddComponent<Button>();
            }
            return set.AddComponent<ralviRenButtonSet>();
        }

        // The lines read, on a list laid out from the top.
        public static GameObject PastOnlyBacklog()
        {
            var backlog = PrefabRoot("Backlog", new Vector2(1000f, 600f));
            var content = UiObject("Content", backlog, new Vector2(1000f, 600f));
            content.AddComponent<VerticalLayoutGroup>();
            backlog.AddComponent<ScrollRect>().content = content.GetComponent<RectTransform>();
            var controller = backlog.AddComponent<PastOnlyBacklogScrollViewController>();
            var item = PrefabRoot("BacklogItem", new Vector2(1000f, 80f));
            item.AddComponent<Text>();
            FillField(controller, "backlogItemPrefab", AsPrefab(item));
            FillField(controller, "messageHeightFixer", 80f);
            return AsPrefab(backlog);
        }

        // The canvas that the comment window puts its dialogs on.
        public static GameObject BlankCanvas()
        {
            var canvas = PrefabRoot("BlankCanvas", Vector2.zero);
            Stretch(canvas);
            return AsPrefab(canvas);
        }
    }
}
