/*
 * Forwards pointer input to the onPress action, firing once per press. Whether it fires on pointer
 * down or pointer up depends on proceedInPointerDown.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class OnPressListener : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
	private static OnPressListener _instance;
	public static OnPressListener Instance {
		get { return _instance; }
	}
	
	/// <summary>
	/// A single public field, so each assignment replaces the previous handler.
	/// </summary>
	public Action onPress;
	
	/// <summary>
	/// When true, the action fires on pointer down and the up handler does nothing; when false, it
	/// fires on release only.
	/// </summary>
	[SerializeField] private bool proceedInPointerDown = true;
	
	private void Awake() {
		_instance = this;
	}
	
	public void OnPointerDown(PointerEventData eventData) {
		if (onPress != null && proceedInPointerDown) onPress();
	}
	
	public void OnPointerUp(PointerEventData eventData) {
		if (onPress != null && !proceedInPointerDown) onPress();
	}
}
