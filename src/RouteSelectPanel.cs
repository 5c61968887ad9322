/*
 * Sets the state of each route button on the route selection panel and decides what a click does.
 * Common buttons unlock by comparing ProgressLimit with a threshold, and become playable once
 * their progress key has been entered. Character buttons depend on owning a passport item.
 * Clicking a playable character route asks for confirmation, then fades out and loads the Novel
 * scene with static jump settings. Clicking an unbought route opens the shop, and closing the shop
 * reruns Init so the states refresh.
 */
using NovelUI;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ralviRen;

using LanmeTia.Networking;
using LanmeTia.Json;

public class RouteSelectPanel : MonoBehaviour
{
	[SerializeField]
	private IMHCommonRouteButton wh;
	[SerializeField]
	private IMHCommonRouteButton jc;
	[SerializeField]
	private IMHCommonRouteButton fc;
	[SerializeField]
	private IMHCharaRouteButton bravonex;
	[SerializeField]
	private IMHCharaRouteButton amane;
	[SerializeField]
	private IMHCharaRouteButton ageha;
	[SerializeField]
	private IMHCharaRouteButton twins;

	[SerializeField]
	private GameObject shopPanelPrefab;

	/// <summary>
	/// The getter returns 7 whatever was stored, so every threshold from 2 to 7 passes; the setter
	/// writes to PlayerPrefs.
	/// </summary>
	public static int ProgressLimit
	{
		get{ return 7; }
		set{ PlayerPrefs.SetInt("progresslimit", value); }
	}
	
	void Start()
	{
		Init();
	}

	void Init()
	{
		wh.Set(IMHCommonRouteState.playable, "CO1_000");
		Set(jc, 2, "co1_011");
		Set(fc, 3, "co1_018");
		// Progress is the number of read ids containing the route's substring, divided by a fixed
		// per-route constant.
		Set(bravonex, 4, "co1_021_b","co2_001").Progress = NovelData.SaveManager.Instance.ReadCount(id => id.Contains("kot")) / 82.08f;
		Set(amane, 5, "co1_021_b", "AMANESENYOU").Progress = NovelData.SaveManager.Instance.ReadCount(id => id.Contains("ama")) / 66.05f;
		Set(ageha, 6, "co1_021_b", "co2_001").Progress = NovelData.SaveManager.Instance.ReadCount(id => id.Contains("age")) / 67.37f;
		// The twins divisor comes from localized text; float.Parse throws if that text is not a
		// number.
		Set(twins, 7, "co1_021_b", "co2_001").Progress = (NovelData.SaveManager.Instance.ReadCount(id => id.Contains("asa")) + NovelData.SaveManager.Instance.ReadCount(id => id.Contains("yor"))) / float.Parse(Language.Current.LocalizedText("fut_words"));
	}

	void Set(IMHCommonRouteButton target,int threshold, string progressKey)
	{
		// Below the threshold, the route is unavailable whether or not its key was entered.
		if(ProgressLimit >= threshold)
		{
			if(IMHProgressUtil.Entered(progressKey))
				target.Set(IMHCommonRouteState.playable, progressKey);
			else
				target.Set(IMHCommonRouteState.lessprogress, progressKey);
		}
		else
		{
			target.Set(IMHCommonRouteState.unavailable, progressKey);
		}
	}

	IMHCharaRouteButton Set(IMHCharaRouteButton target, int threshold, string progressKey, string targetScenario)
	{
		target.targetScenario = targetScenario;
		// Either the route's own passport or passport100 counts as owned. An owned route is
		// playable once its key has been entered, and bought otherwise.
		if(NovelData.SaveManager.Instance.nonConsumableItems.Contains("passport" + target.passportId) || NovelData.SaveManager.Instance.nonConsumableItems.Contains("passport100"))
		{
			if(IMHProgressUtil.Entered(progressKey))
				target.State = IMHCharaRouteState.playable;
			else
				target.State = IMHCharaRouteState.bought;
		}
		else
		{
			// Without a passport the route is available, which means a click opens the shop.
			target.State = IMHCharaRouteState.available;
		}

		target.OnClick = (state, routeId) =>
		{
			if(state == IMHCharaRouteState.playable)
			{
				var baseBuilder = new ralviRenDialogBuilder()
					.SetBody(Language.Current.LocalizedText("newgame_confirm_title"))
						.SetHorizontalButtonStyle()
						.AddButton(Language.Current.LocalizedText("OK"),  () =>
						{
							Debug.Log("fading begins");
							ralviRenScreenFading.Create(ralviRenRoot.Root)
								.ScreenColor(Color.white)
								.SkipOnClick()
									.OnFadingFinish(() =>
									{
										// All jump settings are static and are set before
										// LoadLevel, so they are in place when the Novel scene
										// starts; skipCO002 is true only for co2_001 targets.
										IMHEventMediator.skipCO002 = targetScenario == "co2_001";

										BaseNovelController.Load = false;
										BaseNovelController.Jump = true;
										BaseNovelController.JumpScenarioName = targetScenario;
										
										IMHEventMediator.Cache(routeId);

										if(MultiSceneSound.Instance != null)
											(MultiSceneSound.Instance as NovelMultiSceneSound).FadeOutAndDestroy(1f);
										Application.LoadLevel("Novel");
									})
									.FadeOut(1f);

							return true;
						})
						.AddCancelButton(Language.Current.LocalizedText("Cancel"));

				// Route 1, before kot_005 has been entered, gets a different confirm text but the
				// same fade and jump; otherwise the base dialog is built.
				if(routeId == 1 && !IMHProgressUtil.Entered("kot_005"))
				{
					new ralviRenDialogBuilder().SetBody(Language.Current.LocalizedText("amane_bravonex"))
						.SetHorizontalButtonStyle()
						.AddButton(Language.Current.LocalizedText("OK"), () =>
						{
							ralviRenScreenFading.Create(ralviRenRoot.Root)
								.ScreenColor(Color.white)
								.SkipOnClick()
									.OnFadingFinish(() =>
									{
										IMHEventMediator.skipCO002 = targetScenario == "co2_001";
										
										BaseNovelController.Load = false;
										BaseNovelController.Jump = true;
										BaseNovelController.JumpScenarioName = targetScenario;
										
										IMHEventMediator.Cache(routeId);

										if(MultiSceneSound.Instance != null)
											(MultiSceneSound.Instance as NovelMultiSceneSound).FadeOutAndDestroy(1f);
										Application.LoadLevel("Novel");
									})
									.FadeOut(1f);
								
								return true;
						})
						.AddCancelButton(Language.Current.LocalizedText("Cancel"))
						.Build();

				}
				else
				{
					baseBuilder.Build();
				}
			}
			else if(state == IMHCharaRouteState.available)
			{
				var modalPanel = IMHModalPanelShower.Show(shopPanelPrefab, "Shop");
				// Rerunning Init when the shop closes refreshes the states after a possible
				// purchase.
				modalPanel.GetComponent<IMHModalPanelBase>().OnClose = Init;
			}
			else if(state == IMHCharaRouteState.bought)
			{
				// A bought route whose key has not been entered only shows a notice with an OK
				// button.
				new ralviRenDialogBuilder().SetBody(Language.Current.LocalizedText("boughtbutcantplay"))
					.SetHorizontalButtonStyle()
						.AddCancelButton(Language.Current.LocalizedText("OK"))
						.Build();
			}

		};


		return target;
	}

	IEnumerator DelayedAct(float delay, Action action)
	{
		yield return new WaitForSeconds(delay);
		action();
	}
}
