/*
 * Creates a screen object over its parent from the "TouchBlockScreen" resource prefab to catch
 * clicks meant for what lies beneath it. Its color can be set when it is created or later, and
 * OnClick exposes its Button's click event.
 */
using UnityEngine;
using ralviRen;
using UnityEngine.UI;

// クリックを受け付けないスクリーン
public class ralviRenTouchBlockScreen : MonoBehaviour {

    private static readonly string PrefabPath = "TouchBlockScreen";
    /// <summary>
    /// Static and mutable, so changing it affects later Create(root) calls; by default it is clear,
    /// which makes the screen invisible.
    /// </summary>
    public static Color ScreenColorDefault = Color.clear;

    public static GameObject Create(GameObject rootObject, Color color)
    {
        var original = Resources.Load<GameObject>(ralviRenTouchBlockScreen.PrefabPath);
        var screen = Object.Instantiate<GameObject>(original);
        screen.transform.SetParent(rootObject.transform);
        // Scale, size offset and position are reset after SetParent so the screen follows its
        // anchors under any parent.
        screen.transform.localScale = Vector3.one;
        screen.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        screen.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        screen.GetComponent<Image>().color = color;
        return screen;
    }

    public Color ScreenColor
    {
        set
        {
            GetComponent<Image>().color = value;
        }
    }

    public static GameObject Create(GameObject rootObject)
    {
        return Create(rootObject, ScreenColorDefault);
    }

    public Button.ButtonClickedEvent OnClick
    {
        get
        {
            return GetComponent<Button>().onClick;
        }
    }

    public static GameObject Block()
    {
        // Uses ralviRenRoot.Root, which throws when no root has registered.
        return Create(ralviRenRoot.Root, Color.clear);
    }
}
