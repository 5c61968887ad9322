/*
 * Forwards the UI submit event to an assignable callback, doing nothing when none is set.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InputFieldExtend : MonoBehaviour, ISubmitHandler
{
	public Action onSubmitAct;

	public void OnSubmit(BaseEventData eventData)
	{
		if (this.onSubmitAct != null) this.onSubmitAct();
	}
}
