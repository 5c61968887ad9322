/*
 * Records entered scenarios by adding their IDs to the save's nonConsumableItems. StepIn adds an
 * ID only once, and Entered checks for it.
 */
using System.Linq;
using NovelData;
using UnityEngine;
using UnityEngine.UI;
using Bravonex.Lib.Xkomachi;

public static class IMHProgressUtil
{
	public static void StepIn (string scenarioId)
	{
		if (!Entered (scenarioId)) {
			SaveManager.Instance.nonConsumableItems.Add (scenarioId);
			SaveManager.Instance.GainLife (0);
		}
	}
	
	public static bool Entered (string scenarioId)
	{
		return SaveManager.Instance.nonConsumableItems.Contains (scenarioId);
	}

}
