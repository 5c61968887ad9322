/*
 * Shows the backlog as an endless vertical list built lazily around the current log index.
 * AddReserve creates one item at a time and stages it as a top or bottom reserve; the next Update
 * reparents it into the content just above the first or below the last shown item. Scroll deltas
 * from the dummy move the content, and when it drifts more than one view height from where it
 * started, ScrollAll shifts everything back and destroys items beyond two view heights. When
 * scrolling stops, an item near the middle loads its preview image; closing the view without
 * tapping an item jumps to that previewed item.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using ralviRen;
using Bravonex;

public class BackLogScrollViewController : MonoBehaviour {
    
    /// <summary>
    /// Margin kept at the view's edges, also used in the thresholds that trigger loading more
    /// items.
    /// </summary>
    [SerializeField]
    private float padding = 10f;
    /// <summary>
    /// Vertical gap left between neighbouring items.
    /// </summary>
    [SerializeField]
    private float space = 30f;
    
    /// <summary>
    /// New items are created under this object and moved into trueContent on the next Update.
    /// </summary>
    [SerializeField]
    private GameObject reserveParent;
    [SerializeField]
    private GameObject trueContent;

    /// <summary>
    /// Supplies scroll deltas through OnScroll and receives the top and bottom limits through
    /// FixEdge once either end of the log is reached.
    /// </summary>
    [SerializeField]
    private BackLogDummyTransformer dummy;
    private BacklogManager backLogManager;
    
    private float scrollViewHeight;
    /// <summary>
    /// Baseline for the drift check in Update and for AnchoredPositionYFromThis.
    /// </summary>
    private float initialContentY;

    /// <summary>
    /// Set by AddReserve and consumed by the next Update, so at most one item per side is added
    /// each frame.
    /// </summary>
    private Pair topReserve;
    private Pair bottomReserve;

    private RectTransform content;

    private Pair currentTemporaryTexturesItem;
    
    /// <summary>
    /// Cleared when an item is tapped so that OnDestroy does not jump a second time.
    /// </summary>
    private bool jumpOnDestroy = true;
    
    /// <summary>
    /// Ordered top to bottom, so log indices rise down the list.
    /// </summary>
    private List<Pair> showingItemList = new List<Pair>();

    /// <summary>
    /// True while the view is moving; the first still frame loads the preview once and clears it.
    /// </summary>
    private bool updateTexture = true;
    private IEnumerator periodicUpdateCoroutine;

    /// <summary>
    /// Ties a log index to the GameObject showing it.
    /// </summary>
    private sealed class Pair {
        public int index;
        public GameObject itemObject;
        public Pair(int index, GameObject itemObject) {
            this.index = index;
            this.itemObject = itemObject;
        }
    }
    
    /// <summary>
    /// Item whose image is being previewed; OnDestroy jumps to it.
    /// </summary>
    Bravonex.BacklogManager.Item currentItemOfTemporaryTexture;

    private void Awake() {
        backLogManager = NovelController.Instance.CallBacklog();
    }
    
    // Use this for initialization
    private void Start() {
        scrollViewHeight = this.GetComponent<RectTransform>().rect.height;
        content = trueContent.GetComponent<RectTransform>();
        // The content is made five view heights tall, enough to hold the band of plus or minus two
        // heights that ScrollAll keeps items within.
        content.sizeDelta = new Vector2(0, scrollViewHeight * 5);

        initialContentY = content.anchoredPosition.y;

        // The current item, or item 0 when the index is negative, is staged as the first top
        // reserve, so the first Update places it using the empty-list formula.
        AddReserve(true, Math.Max(backLogManager.CurrentLog.CurrentIndex, 0));
        
        dummy.OnScroll += OnDummyScrolled;
    }

    private void OnDestroy() {
        NovelTemporaryImage.Instance.FinishChasingBacklog();
        // An empty log previews no item, so there is nothing to jump back to.
        if (jumpOnDestroy && currentItemOfTemporaryTexture != null) { 
            GameObject screenBlocker = ralviRenTouchBlockScreen.Block();
            currentItemOfTemporaryTexture.Jump(() => {
                Destroy(screenBlocker);
            });
        }
        backLogManager.Close();
    }

    /// <summary>
    /// Deltas are added to the content directly; Update later re-centres it through ScrollAll.
    /// </summary>
    private void OnDummyScrolled(Vector2 scrolledAmount) {
        Vector2 targetPos = trueContent.GetComponent<RectTransform>().anchoredPosition;
        targetPos += scrolledAmount;
        trueContent.GetComponent<RectTransform>().anchoredPosition = targetPos;
    }

    /// <summary>
    /// A negative index or an index past the last item means an end of the log was reached, and the
    /// matching edge is fixed instead of creating an item.
    /// </summary>
    private void AddReserve(bool isTop, int itemIndex) {
        if (itemIndex < 0) {
            // The top limit is one padding above the first item, but never lower than half the
            // view: with a view height of 600, a first item at 200 gives 300, and one at 400 gives
            // 410.
            float previousTop = AnchoredPositionYFromThis(showingItemList[0].itemObject);
            dummy.FixEdge(true, previousTop > (scrollViewHeight / 2.0f) ? previousTop + padding : (scrollViewHeight / 2.0f));
            return;
        }
        // Past the last log item: the bottom edge is fixed one padding below the bottom of the
        // last shown item; an empty log shows no item, so there is no edge to fix.
        if (itemIndex > backLogManager.CurrentLog.Items.Count() - 1) {
            if (showingItemList.Count == 0) {
                return;
            }
            RectTransform lastRect = showingItemList.Last().itemObject.GetComponent<RectTransform>();
            var lastBottom = AnchoredPositionYFromThis(lastRect.gameObject);
            dummy.FixEdge(false, lastBottom - lastRect.rect.height - padding);
            return;
        }
        
        if (itemIndex < 0 || itemIndex > backLogManager.CurrentLog.Items.Count() - 1) { 
            return;
        }
        BacklogManager.Item item = backLogManager.CurrentLog.Item(itemIndex);
        GameObject obj = BackLogItem.Create(reserveParent, item.Speaker, item.Text, () => {});
        // Tapping blocks input, turns off the jump on destroy, and jumps to this item before
        // destroying the whole backlog view.
        obj.GetComponent<Button>().onClick.AddListener(() => {
            var screenBlocker = ralviRenTouchBlockScreen.Create(ralviRenRoot.Root, Color.clear);
            this.jumpOnDestroy = false;
            item.Jump(() => {
                Destroy(screenBlocker);
                Destroy(this.transform.parent.gameObject);
            });    
        });
        if (isTop) {
            topReserve = new Pair(itemIndex, obj);
        } else {
            bottomReserve = new Pair(itemIndex, obj);
        }
    }

    // Update is called once per frame
    private void Update() {
        if (topReserve != null) {
            topReserve.itemObject.GetComponent<RectTransform>().SetParent(trueContent.transform);
            RectTransform rect = topReserve.itemObject.GetComponent<RectTransform>();
            if (showingItemList.Count() == 0) {
                // For the first item: with padding 10, a height of 100 and a view of 600, the
                // position is 10 + 100 - 300 = -190, so the bottom edge sits at -290.
                rect.anchoredPosition = new Vector2(0, padding + rect.rect.height - (scrollViewHeight / 2f));
            } else {
                // RectTransformのアンカーのY座標が今最上部にあるやつより低いのだから、RectTransformのアンカーのY座標の平行移動を加えればよい。
                rect.anchoredPosition = new Vector2(0, space + rect.rect.height + showingItemList[0].itemObject.GetComponent<RectTransform>().anchoredPosition.y);
            }
            showingItemList.Insert(0, topReserve);
            topReserve = null;
        }
        if (bottomReserve != null) {
            bottomReserve.itemObject.GetComponent<RectTransform>().SetParent(trueContent.transform);
            RectTransform bottomReserveRect = bottomReserve.itemObject.GetComponent<RectTransform>();
            // A bottom reserve is only staged after the list has items, so Last() has an element
            // here.
            RectTransform pastLastRect = showingItemList.Last().itemObject.GetComponent<RectTransform>();
            // Placed one space below the bottom edge of the last item, taking the bottom as
            // position minus height.
            bottomReserveRect.anchoredPosition = new Vector2(0, pastLastRect.anchoredPosition.y - pastLastRect.rect.height - space);
            showingItemList.Add(bottomReserve);
            bottomReserve = null;
        }
        if (showingItemList.Count == 0) { 
            return;
        }
        // More items are loaded above until the top item reaches two view heights minus padding:
        // with a view of 600 and padding 10, that is 1190.
        if (AnchoredPositionYFromThis(showingItemList[0].itemObject) < scrollViewHeight * 2 - padding) {
            AddReserve(true, showingItemList[0].index - 1);
        }
        if (AnchoredPositionYFromThis(showingItemList.Last().itemObject) > padding - scrollViewHeight * 2) {
            AddReserve(false, showingItemList.Last().index + 1);
        }

        // diff grows as the content moves down; beyond one view height, everything is shifted by a
        // whole height. With a view of 600, a diff of 650 calls ScrollAll(-600).
        float diff = initialContentY - content.anchoredPosition.y;
        if (diff > this.scrollViewHeight) {
            ScrollAll(-scrollViewHeight);
        } else if (diff < -this.scrollViewHeight) {
            ScrollAll(scrollViewHeight);
        }

        UpdateTemporaryTextureRoutine();
    }
    
    /// <summary>
    /// Stopping loads the preview once and ends the periodic refresh; starting to move restarts a
    /// refresh every five seconds.
    /// </summary>
    private void UpdateTemporaryTextureRoutine() {
        if (updateTexture) {
            if (this.GetComponent<ScrollRect>().velocity.sqrMagnitude < 0.01f) { 
                updateTexture = false;
                UpdateTexture();
                if (periodicUpdateCoroutine != null) {
                    StopCoroutine(periodicUpdateCoroutine);
                }
            }
        } else {
            if (this.GetComponent<ScrollRect>().velocity.sqrMagnitude > 0.01f) { 
                updateTexture = true;
                periodicUpdateCoroutine = PeriodicUpdateTexture();
                StartCoroutine(periodicUpdateCoroutine);
            }
        }
    }

    private IEnumerator PeriodicUpdateTexture() {
        while (true) {
            UpdateTexture();
            yield return new WaitForSeconds(5f);
        }
    }

    /// <summary>
    /// Takes the lowest shown item whose bottom edge, offset by the content position, lies above
    /// minus half the view height.
    /// </summary>
    private void UpdateTexture() {
        // 一番下に表示されてるバックログアイテム
        Pair temporaryTexturesItem = showingItemList.LastOrDefault(
            item =>item.itemObject.GetComponent<RectTransform>().Edges().bottom + content.anchoredPosition.y > -scrollViewHeight / 2f
        );
        
        currentItemOfTemporaryTexture = backLogManager.CurrentLog.Item(temporaryTexturesItem.index);
        currentItemOfTemporaryTexture.Load(renderTexture => {
            NovelTemporaryImage.Instance.SetTexture(renderTexture);
        });
    }

    /// <summary>
    /// Children move by contentDelta and the content by the opposite amount, so what is on screen
    /// stays put while positions return near the baseline.
    /// </summary>
    private void ScrollAll(float contentDelta) {
        foreach(Transform tf in content.transform) {
            RectTransform childRectTransform = tf.GetComponent<RectTransform>();
            childRectTransform.anchoredPosition = new Vector2(0,  childRectTransform.GetComponent<RectTransform>().anchoredPosition.y + contentDelta);
        }
        content.anchoredPosition = new Vector2(0, content.anchoredPosition.y - contentDelta);
        
        List<Transform> deleting = new List<Transform>();
        foreach(Transform tf in content.transform) {
            RectTransform rect = tf.GetComponent<RectTransform>();
            // Items beyond two view heights either way are destroyed and dropped from
            // showingItemList; AddReserve recreates them when they are needed again.
            if (rect.anchoredPosition.y > scrollViewHeight * 2f) {
                deleting.Add(tf);
                continue;
            }
            if (rect.anchoredPosition.y < -scrollViewHeight * 2f) {
                deleting.Add(tf);
                continue;
            }
        }
        this.showingItemList = showingItemList.Where(item => !deleting.Select(del => del.gameObject).Contains(item.itemObject)).ToList();
        
        foreach (Transform tf in deleting) {
            Destroy(tf.gameObject);
        }
    }

    /// <summary>
    /// Gives the item's position adjusted for how far the content has moved: with initialContentY 0
    /// and the content at 100, an item at 50 returns 150.
    /// </summary>
    private float AnchoredPositionYFromThis(GameObject targetObject) {
        return targetObject.GetComponent<RectTransform>().anchoredPosition.y - (initialContentY - content.anchoredPosition.y);
    }
    
}
