/*
 * Plays a scripted opening sequence read from an XML asset. Each top-level element is a cluster,
 * and Update starts the clusters one at a time, in document order, as ClusterProcess coroutines
 * whenever no coroutine is recorded as running. A cluster's type attribute steers the flow:
 * "thread" starts the next cluster in the same call so they run side by side, "api" holds Update
 * back from advancing, and "skippable" lets ClickSkip stop the running coroutine and replay the
 * cluster in skip mode. The helper methods build images, fade covers and prefab instances under
 * spriteParent from element attributes. Action applies alpha, position and scale changes either as
 * tweens or, when skipping, as immediate end values.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;

public partial class OpeningAnimation : MonoBehaviour {
    [SerializeField] private GameObject imagePrefab;
    [SerializeField] private GameObject widthFitPrefab;
    [SerializeField] private TextAsset openingXML;
    [SerializeField] private GameObject spriteParent;
    [SerializeField] private GameObject titleComponentWidget;
    /// <summary>
    /// Top-level elements of the opening XML in document order; each one is a cluster run as one
    /// coroutine.
    /// </summary>
    private List<XNode> clusters;
    /// <summary>
    /// The cluster last started by StartNextCluster. It is null until the first call, and its
    /// position in clusters decides which cluster comes next.
    /// </summary>
    private XNode currentCluster;
    /// <summary>
    /// Value of the current cluster's type attribute, or an empty string when it has none; the
    /// value "api" stops Update from starting further clusters.
    /// </summary>
    private string currentClusterType;
    /// <summary>
    /// Handle of the coroutine started last. When several "thread" clusters start together it
    /// refers only to the final one, so ClickSkip can stop only that one.
    /// </summary>
    private Coroutine currentCoroutine;
    private AnimationCurve easeout;
    private bool isFinished;
    private XElement currentNode;
    /// <summary>
    /// Objects keyed by name; it starts with the title widget under the key "widget".
    /// </summary>
    private Dictionary<string, GameObject> animatedObjects;
    private static readonly string TexturePrefabPath = "GUIPrefabs/TitleScene/TextureElement";
    /// <summary>
    /// Highest depth value passed through SetupImage so far.
    /// </summary>
    private int maxDepth;

    private void Awake() {
        clusters = new List<XNode>();

        // Ease-out curve from (0,0) to (1,1). The start tangent of 2 and end tangent of 0 make the
        // value rise fast and then level off.
        easeout = new AnimationCurve(new Keyframe(0f, 0f) { outTangent = 2f }, new Keyframe(1f, 1f) { outTangent = 0f });
        animatedObjects = new Dictionary<string, GameObject> {
            { "widget", titleComponentWidget }
        };
        // The whole asset is parsed once here, so the cluster list is fixed before the first
        // Update.
        var doc = XDocument.Parse(openingXML.text);
        // Only elements count; comments and text between the clusters are skipped.
        foreach (XNode node in doc.Root.Elements()) {
            clusters.Add(node);
        }
    }

    /// <summary>
    /// スキップボタン.
    /// </summary>
    public void ClickSkip() {
        Debug.Log("skip");
        // Only skippable clusters react; for any other cluster the click just logs.
        if (currentClusterType == "skippable") {
            StopCoroutine(currentCoroutine);
            // Calling MoveNext once runs the skip-mode iterator synchronously up to its first
            // yield or its end. It is not registered as a coroutine, so any steps after that yield
            // never run.
            IEnumerator process = ClusterProcess(currentCluster, true);
            process.MoveNext();
        }
    }

    private void Update() {
        // A cluster only starts when none is recorded as running, the sequence has not finished,
        // and the current cluster is not of type "api".
        if (!isFinished && currentCoroutine == null && currentClusterType != "api") {
            StartNextCluster();
        }
    }

    private void StartNextCluster() {
        // The first call takes cluster 0, so the XML needs at least one top-level element.
        if (currentCluster == null) {
            currentCluster = clusters[0];
        } else {
            int index = clusters.IndexOf(currentCluster);
            // At the last cluster the sequence ends instead of advancing, and the Button on this
            // object is made non-interactable, which stops further skip clicks.
            if (index == clusters.Count - 1) {
                isFinished = true;
                GetComponent<Button>().interactable = false;
                return;
            }
            currentCluster = clusters[index + 1];
        }
        // The cast relies on every cluster being an element, which holds because Awake adds only
        // elements.
        if ((currentCluster as XElement).Attribute("type") != null) {
            currentClusterType = (currentCluster as XElement).Attribute("type").Value;
        } else {
            currentClusterType = string.Empty;
        }
        currentCoroutine = StartCoroutine(ClusterProcess(currentCluster, false));

        // A "thread" cluster does not wait: the next one starts in the same frame, and a run of
        // thread clusters chains recursively. For example, [thread, thread, plain] starts all
        // three at once.
        if (currentClusterType == "thread") {
            StartNextCluster();
        }
    }

    private float ParseFloatAttribute(XElement node, string tag, float defaultValue) {
        if (node.Attribute(tag) == null) {
            return defaultValue;
        }
        // Invariant culture makes "1.5" parse the same on every device locale.
        return float.Parse(node.Attribute(tag).Value, CultureInfo.InvariantCulture);
    }

    private int ParseIntAttribute(XElement node, string tag, int defaultValue) {
        if (node.Attribute(tag) == null) {
            return defaultValue;
        }
        return int.Parse(node.Attribute(tag).Value);
    }

    private GameObject CreateObjectFromPrefab(XElement node) {
        // Instantiates the prefab found at the Resources path given in the path attribute, as a
        // child of spriteParent.
        GameObject imageObject = ralviRen.ralviRenTools.AddChild(spriteParent, Resources.Load<GameObject>(node.Attribute("path").Value));

        float x = ParseFloatAttribute(node, "x", 0f);
        float y = ParseFloatAttribute(node, "y", 0f);

        // Depth defaults to 1 here, unlike the 0 used in SetupImage, and it is not recorded in
        // maxDepth.
        imageObject.transform.SetSiblingIndex(ParseIntAttribute(node, "depth", 1));
        // UI objects are placed by anchored position; others by local position.
        if (imageObject.GetComponent<RectTransform>() != null) {
            imageObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
        } else {
            imageObject.transform.localPosition = new Vector3(x, y);
        }

        return imageObject;
    }

    private GameObject CreateFadingObject(XElement node) {
        // The color comes from the color attribute, with its alpha replaced by the alpha attribute
        // (default 1).
        Color color = ralviRen.ralviRenTools.ColorWithCode(node.Attribute("color").Value);
        color.a = ParseFloatAttribute(node, "alpha", 1f);

        GameObject cover = ralviRenTouchBlockScreen.Create(spriteParent, color);
        // Unlike the other builders, this one requires the depth attribute; parsing throws if it
        // is missing.
        cover.transform.SetSiblingIndex(int.Parse(node.Attribute("depth").Value));
        cover.GetComponent<Button>().enabled = false;

        return cover;
    }

    private GameObject CreateSpriteAndSetTransform(XElement node) {
        GameObject imageObject = ralviRen.ralviRenTools.AddChild(spriteParent, imagePrefab);
        // SetupImage must run first, because SetNativeSize takes its size from the sprite it
        // assigns.
        SetupImage(imageObject, node);

        // set size to texture original
        imageObject.GetComponent<Image>().SetNativeSize();

        // Scale is applied on top of the native size, so scalex 2 on a 100-pixel-wide texture
        // shows it 200 wide.
        float scalex = ParseFloatAttribute(node, "scalex", 1f);
        float scaley = ParseFloatAttribute(node, "scaley", 1f);
        imageObject.transform.localScale = new Vector3(scalex, scaley, 1f);

        return imageObject;
    }

    private GameObject CreateFittingImage(XElement node) {
        GameObject imageObject = ralviRen.ralviRenTools.AddChild(spriteParent, widthFitPrefab);
        SetupImage(imageObject, node);
        // The size is copied from the prefab asset rather than taken from the texture.
        imageObject.GetComponent<RectTransform>().sizeDelta = widthFitPrefab.GetComponent<RectTransform>().sizeDelta;

        return imageObject;
    }

    private void SetupImage(GameObject imageObject, XElement node) {
        // set texture
        Texture2D texture = Resources.Load<Texture2D>(Language.Current.LocalizedText(node.Attribute("texture").Value));
        // The sprite covers the whole texture with a centered pivot. The texture name is localized
        // first, so each language can point to its own file.
        Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        imageObject.GetComponent<Image>().sprite = sprite;

        // alpha
        Color tempColor = imageObject.GetComponent<Image>().color;
        // Only alpha is replaced; the Image's RGB tint stays as it was.
        tempColor.a = ParseFloatAttribute(node, "alpha", 1f);
        imageObject.GetComponent<Image>().color = tempColor;

        int depth = ParseIntAttribute(node, "depth", 0);
        imageObject.transform.SetSiblingIndex(depth);
        // maxDepth keeps the largest depth seen; for example, depths 3 then 1 leave it at 3.
        maxDepth = Mathf.Max(depth, maxDepth);

        float x = ParseFloatAttribute(node, "x", 0f);
        float y = ParseFloatAttribute(node, "y", 0f);
        imageObject.GetComponent<RectTransform>().anchoredPosition = new Vector3(x, y);
    }

    private void Action(XElement element, GameObject targetObject, bool isSkipMode) {
        float duration = float.Parse(element.Attribute("duration").Value, CultureInfo.InvariantCulture);
        AnimationCurve curve = null;
        // Any curve attribute, whatever its value, selects the ease-out curve; without one the
        // curve is linear.
        if (element.Attribute("curve") == null) {
            curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        } else {
            curve = easeout;
        }
        // Names other than alpha, position and scale fall through and do nothing.
        switch (element.Attribute("name").Value) {
        case "alpha":
            float toAlpha = float.Parse(element.Attribute("to").Value, CultureInfo.InvariantCulture);
            if (!isSkipMode) {
                TweenAlpha.Begin(targetObject, duration, toAlpha);
            } else {
                // Skip mode disables an existing TweenAlpha so it cannot overwrite the value set
                // next.
                var tween = targetObject.GetComponent<TweenAlpha>();
                if (tween != null) {
                    tween.enabled = false;
                }
                // A CanvasGroup takes the alpha when one is present. Otherwise the alpha of the
                // Graphic's color is set and its RGB is kept.
                var canvasGroup = targetObject.GetComponent<CanvasGroup>();
                if (canvasGroup != null) {
                    canvasGroup.alpha = toAlpha;
                } else {
                    var color = targetObject.GetComponent<Graphic>().color;
                    color.a = toAlpha;
                    targetObject.GetComponent<Graphic>().color = color;
                }
            }
            break;
        case "position":
            Vector2 to = new Vector3(float.Parse(element.Attribute("tox").Value, CultureInfo.InvariantCulture), float.Parse(element.Attribute("toy").Value, CultureInfo.InvariantCulture));
            if (!isSkipMode) {
                TweenPosition.Begin(targetObject, duration, to);
            } else {
                // Skip mode jumps straight to the end position.
                targetObject.GetComponent<RectTransform>().anchoredPosition = to;
            }
            break;
        case "scale":
            Vector3 toScale = new Vector3(float.Parse(element.Attribute("tox").Value, CultureInfo.InvariantCulture), float.Parse(element.Attribute("toy").Value, CultureInfo.InvariantCulture), 1f);
            if (!isSkipMode) {
                TweenScale.Begin(targetObject, duration, toScale);
            } else {
                targetObject.transform.localScale = toScale;
            }
            break;
        }
    }
}
