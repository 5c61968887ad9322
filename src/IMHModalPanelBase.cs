/*
 * Fades modal panels in to full alpha over 0.25 s before enabling interaction, and out to zero
 * before destroying them.
 */
using UnityEngine;
using ralviRen;

public class IMHModalPanelBase : ModalPanelBase
{
	protected override void OnAwake(System.Action enableInteractAct)
	{
		TweenAlpha.Begin(this.gameObject, 0.25f, 1f).OnFinish = enableInteractAct;
	}

	protected override void OnDying(System.Action destroyAct)
	{
		TweenAlpha.Begin(this.gameObject, 0.25f, 0).OnFinish = destroyAct;
	}
}
