/*
 * A scenario picker. Each category button replaces the buttons under contents with one button per
 * scenario name. Clicking a name tells BaseNovelController to jump to that scenario, then loads
 * the Novel scene. Start adds passport100 to the save data's non-consumable items, calls
 * GainLife(0) and shows the first list.
 */
using System.Collections.Generic;
using UnityEngine;
using ralviRen;
using NovelData;
using NovelUI;
using UnityEngine.UI;
using UnityEngine.Events;

public class NovelSceneSelector : MonoBehaviour {
	[SerializeField] GameObject buttonPrefab;
	[SerializeField] GameObject contents;

	// 1期シナリオ
	private static readonly string[] Common1Scenarios = new string[] {
		"CO1_000",
		"co1_001",
		"co1_002",
		"co1_003",
		"co1_004",
		"co1_005",
		"co1_006",
		"co1_007",
		"co1_008",
		"co1_009",
		"co1_010",
		"co1_011",
		"co1_012",
		"co1_013",
		"co1_014",
		"co1_015",
		"co1_016",
		"co1_017",
		"co1_018",
		"co1_019",
		"co1_020",
		"co1_021",
	};

	// 2期シナリオ
	private static readonly string[] Common2Scenarios = new string[] {
		"co2_001",
		"co2_002",
		"co2_003",
		"co2_004",
		"co2_005",
	};
	private static readonly string[] BravonexScenarios = new string[] {
		"kot_001",
		"kot_002",
		"kot_003",
		"kot_004",
		"kot_005",
		"kot_006",
		"kot_007",
		"kot_008",
		"kot_009",
	};
	private static readonly string[] AmaneScenarios = new string[] {
		"ama_001",
		"ama_002",
		"ama_003",
		"ama_004",
		"ama_005",
		"ama_006",
		"ama_007",
		"ama_008",
		"ama_009",
		"ama_010",
	};
	private static readonly string[] AgehaScenarios = new string[] {
		"age_001",
		"age_002",
		"age_003",
		"age_004",
		"age_005",
		"age_006",
		"age_007",
		"age_008",
		"age_009",
		"age_010",
		"age_011",
		"age_012",
	};
	/// <summary>
	/// This list mixes three name prefixes.
	/// </summary>
	private static readonly string[] TwinsScenarios = new string[] {
		"hut_001",
		"hut_002",
		"hut_003",
		"hut_004",
		"hut_005",
		"asa_001",
		"asa_003",
		"asa_005",
		"yor_001",
		"yor_002",
		"yor_004",
		"yor_006",
		"yor_008",
	};

	void Start() {
		SaveManager.Instance.nonConsumableItems.Add("passport100");
		SaveManager.Instance.GainLife(0);

		OnCommon1Button();
	}

	private void CreateButtonsWithArray(string[] array) {
		var objects = new List<GameObject>();
		// Old buttons are gathered first and then destroyed, so enumerating the transform ends
		// before any removal is requested.
		foreach (Transform child in contents.transform) {
			objects.Add(child.gameObject);
		}
		foreach (var go in objects) {
			Destroy(go);
		}

		foreach (string scenario in array) {
			// A per-iteration copy gives each click handler its own name; in older C# compilers
			// the foreach variable is shared by all closures.
			string _str = scenario;
			var buttonObj = ralviRenTools.AddChild(contents, buttonPrefab);
			buttonObj.GetComponentInChildren<Text>().text = _str;

			buttonObj.GetComponent<Button>().onClick.AddListener(() => {
				// These static fields carry the chosen scenario across the scene load below.
				BaseNovelController.Load = false;
				BaseNovelController.Jump = true;
				BaseNovelController.JumpScenarioName = _str;
				// Any running sound fades out over 3 seconds, if a sound instance exists.
				if (MultiSceneSound.Instance != null) {
					(MultiSceneSound.Instance as NovelMultiSceneSound).FadeOutAndDestroy(3.0f);
				}
				// Loading the Novel scene replaces the current one, ending this selector.
				Application.LoadLevel("Novel");
			});
		}
	}

	public void OnCommon1Button() {
		CreateButtonsWithArray(Common1Scenarios);
	}
	public void OnCommon2Button() {
		CreateButtonsWithArray(Common2Scenarios);
	}
	public void OnBravonexButton() {
		CreateButtonsWithArray(BravonexScenarios);
	}
	public void OnAmaneButton() {
		CreateButtonsWithArray(AmaneScenarios);
	}
	public void OnAgehaBytton() {
		CreateButtonsWithArray(AgehaScenarios);
	}
	public void OnTwinsButton() {
		CreateButtonsWithArray(TwinsScenarios);
	}
}
