/*
 * Snaps a ScrollRect's content to the nearest child page after release and reports page changes.
 * Start records one entry per direct child of the content; placing the content at the negated
 * entry shows that child. Each frame, Update picks the nearest entry and fires onPageChange when
 * the page changes. While snap is set, it halves the remaining offset. Pointer down and up toggle
 * snapping and the movement type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

//
// スクロールビューにスナップ機能を追加する
//
public class ralviRenScrollSnap : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
{
	[SerializeField] ScrollRect scrollRect;

	// 現在表示しているページが変わったときに呼ばれる
	public Action<int> onPageChange = i => { };


	List<float> centerOfElements;
	int currentPage;
	ScrollRect.MovementType initialMovementType;
	/// <summary>
	/// True only between a pointer release and the frame the offset drops below 1.
	/// </summary>
	bool snap = false;
	[SerializeField] bool isHorizontal = true;

	// 指定したページを表示させる
	public void MoveToPageIndex(int index)
	{
		this.StartCoroutine(ActualMoveToPageIndex(index));
	}

	// 指定したページを表示させる本体
	IEnumerator ActualMoveToPageIndex(int index)
	{
		while (this.centerOfElements == null)
		{
			yield return 0;
		}
		// index must lie within the recorded pages; the content is placed at the negated entry.
		scrollRect.content.anchoredPosition = (isHorizontal ? new Vector2(-centerOfElements[index], 0) : new Vector2(0, -centerOfElements[index]));
	}

	float TargetAxis(Vector2 vector)
	{
		return (isHorizontal ? vector.x : vector.y);
	}

	float TargetLength(Rect rect)
	{
		return (isHorizontal ? rect.width : rect.height);
	}

	IEnumerator Start()
	{
		yield return 0;
		this.scrollRect = this.scrollRect != null ? this.scrollRect : this.GetComponent<ScrollRect>();

		// Each entry is the child's axis value from Center() plus half the ScrollRect's own width
		// or height; for example, 1200 + 800/2 = 1600, which is shown by content position -1600.
		this.centerOfElements =
			this.scrollRect.content.GetComponentsInChildren<RectTransform>()
										.Where(item => item.transform.parent == this.scrollRect.content.transform)
										.Select(item => TargetAxis(item.Center()) + TargetLength(this.scrollRect.GetComponent<RectTransform>().rect) / 2)
										.ToList();

		this.initialMovementType = this.scrollRect.movementType;
		this.enabled = !(this.centerOfElements.Count() == 0);
	}

	void Update()
	{
		if (this.centerOfElements == null)
		{
			return;
		}

		// 最も近い値を持つ要素を探し、インデックスを更新
		var mostApproachElement = this.centerOfElements.OrderBy(item => Mathf.Abs(item + TargetAxis(this.scrollRect.content.anchoredPosition))).First();
		var index = 	this.centerOfElements
						.Select((v, i) => new { v, i })
						.First(item => item.v == mostApproachElement).i;
		var diff = mostApproachElement + TargetAxis(this.scrollRect.content.anchoredPosition);
		if (this.currentPage != index)
		{
			this.currentPage = index;
			this.onPageChange(this.currentPage);
		}

		// スナップが無効の場合(ボタン押下とかで切り替えた場合)はここで終了
		if (!this.snap)
		{
			return;
		}

		// 自動移動
		if (Mathf.Abs(diff)/2 > Mathf.Abs(TargetAxis(this.scrollRect.velocity * Time.deltaTime)))
		{
			this.scrollRect.velocity = Vector2.zero;
			this.scrollRect.content.anchoredPosition += (isHorizontal ? new Vector2(-diff/2, 0) : new Vector2(0, -diff / 2));
		}

		// 十分に近づけば終了
		if (Mathf.Abs(diff) < 1)
		{
			this.scrollRect.movementType = initialMovementType;
			this.snap = false;
			return;
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		// ドラッグ終了
		this.scrollRect.movementType = ScrollRect.MovementType.Unrestricted;
		this.snap = true;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		// ドラッグ開始
		this.scrollRect.movementType = this.initialMovementType;
		this.snap = false;
	}
}
