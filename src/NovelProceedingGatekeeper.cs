/*
 * Routes screen presses and the skip, auto-play and hide-window buttons to the novel through a
 * four-state machine. Each button toggles its own mode, ending any other mode first. Registered
 * predicates gate advancing, skipping and auto play. A one-shot override can capture the next
 * press; setting it pauses the novel until the override runs. Start waits for the novel, then
 * hooks up the press listener and the optional download indicator, and application pause and
 * resume are passed on to the novel.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class NovelProceedingGatekeeper : MonoBehaviour {
	private static NovelProceedingGatekeeper _instance;
	
	private enum ProceedingState {
		Neutral,
		Skipping,
		AutoPlaying,
		WindowHiding,
	}
	
	[SerializeField] private NovelUI.BaseNovelController novelController;

	[SerializeField] private GameObject autoImage;
	[SerializeField] private GameObject downloadingIndicate;

	private ProceedingState state;
	
	/// <summary>
	/// All must return true to proceed; they are checked in order and the first false stops the
	/// check. An empty list always allows proceeding.
	/// </summary>
	private List<Func<bool>> novelProceedingRequirements = new List<Func<bool>>();
	
	public void AddRequirement(Func<bool> func) {
		novelProceedingRequirements.Add(func);
	}
	
	/// <summary>
	/// Receives true when the window becomes hidden and false when it is shown again. The no-op
	/// default means it never needs a null check.
	/// </summary>
	public Action<bool> OnMessageWindowHide = windowHiding => {};
	
	public static NovelProceedingGatekeeper Instance {
		get {
			if (_instance == null) _instance = Singleton<NovelProceedingGatekeeper>.Instance;
			return _instance;
		}
	}

	public bool CanProceed {
		get {
			foreach (var func in novelProceedingRequirements)
				if (!func()) return false;
			return true;
		}
	}
	
	public void OnPress() {
		// The override takes priority over every state. Running it calls the caller's action and
		// then RemoveOncePress, which clears it and resumes, and Resume is then called again here.
		if (onceOnPressOverride != null) {
			onceOnPressOverride();
			Resume();
			return;
		}

		// In any non-neutral state a press only ends that mode and never advances: a tap during
		// auto play stops it, and the next tap advances.
		switch (state) {
			case ProceedingState.AutoPlaying:
				autoImage.SetActive(false);
				novelController.Novel.StopAuto();
				state = ProceedingState.Neutral;
				return;
				
			case ProceedingState.Skipping:
				novelController.Novel.StopSkip();
				state = ProceedingState.Neutral;
				return;
				
			case ProceedingState.WindowHiding:
				novelController.Novel.ShowWindow();
				state = ProceedingState.Neutral;
				OnMessageWindowHide(false);
				return;
		}
		
		// Only a press in the neutral state reaches this check, and it advances only when every
		// requirement passes.
		if (!CanProceed) return;
		
		novelController.Novel.Next();
	}

	public void Pause() {
		Debug.Log("pause");
		if (state == ProceedingState.AutoPlaying) {
			autoImage.SetActive(false);
			novelController.Novel.StopAuto();
			state = ProceedingState.Neutral;
		}
		else if (state == ProceedingState.Skipping) {
			novelController.Novel.StopSkip();
			state = ProceedingState.Neutral;
		}
		
		// The novel is paused even in neutral or hidden-window states; the hidden window stays
		// hidden. Before the novel has loaded there is nothing to pause.
		if (novelController.Novel != null) novelController.Novel.Pause();
	}
	
	public void Resume() {
		if (novelController.Novel != null) novelController.Novel.Play();
	}

	public void OnWindowHideButton() {
		switch (state) {
			case ProceedingState.Neutral:
				novelController.Novel.HideWindow();
				break;

			case ProceedingState.Skipping:
				novelController.Novel.StopSkip();
				novelController.Novel.HideWindow();
				break;

			case ProceedingState.AutoPlaying:
				autoImage.SetActive(false);
				novelController.Novel.StopAuto();
				novelController.Novel.HideWindow();
				break;

			case ProceedingState.WindowHiding:
				novelController.Novel.ShowWindow();
				break;
		}

		// Toggles: any other state becomes WindowHiding and WindowHiding becomes Neutral, and the
		// listener is told the resulting visibility.
		state = (state == ProceedingState.WindowHiding ? ProceedingState.Neutral : ProceedingState.WindowHiding);
		OnMessageWindowHide(state == ProceedingState.WindowHiding);
	}

	public void OnSkipButton() {
		// This check runs before the switch, so while any requirement fails the button changes
		// nothing, even while already skipping.
		if (!CanProceed) return;
		
		switch (state) {
			case ProceedingState.Neutral:
				novelController.Novel.Skip();
				break;

			case ProceedingState.Skipping:
				novelController.Novel.StopSkip();
				break;

			case ProceedingState.AutoPlaying:
				autoImage.SetActive(false);
				novelController.Novel.StopAuto();
				novelController.Novel.Skip();
				break;

			case ProceedingState.WindowHiding:
				novelController.Novel.ShowWindow();
				novelController.Novel.Skip();
				OnMessageWindowHide(false);
				break;
		}
		
		// Skipping returns to Neutral, and Neutral, AutoPlaying and WindowHiding all end in
		// Skipping.
		state = (state == ProceedingState.Skipping ? ProceedingState.Neutral : ProceedingState.Skipping);
	}

	public void OnAutoPlayButton() {
		if (!CanProceed) return;
		
		switch (state) {
			case ProceedingState.Neutral:
				autoImage.SetActive(true);
				novelController.Novel.AutoPlay();
				break;

			case ProceedingState.Skipping:
				autoImage.SetActive(true);
				novelController.Novel.StopSkip();
				novelController.Novel.AutoPlay();
				break;

			case ProceedingState.AutoPlaying:
				autoImage.SetActive(false);
				novelController.Novel.StopAuto();
				break;

			case ProceedingState.WindowHiding:
				autoImage.SetActive(true);
				novelController.Novel.ShowWindow();
				novelController.Novel.AutoPlay();
				OnMessageWindowHide(false);
				break;
		}

		// AutoPlaying returns to Neutral, and every other state ends in AutoPlaying with the auto
		// image shown.
		state = (state == ProceedingState.AutoPlaying ? ProceedingState.Neutral : ProceedingState.AutoPlaying);
	}
	
	private Action onceOnPressOverride = null;
	
	/// <summary>
	/// Setting this pauses at once, which also stops auto play or skipping. The action is wrapped
	/// so it clears itself and resumes after its first run, and only the most recent value is kept.
	/// </summary>
	public Action OnceOnPressOverride { 
		set {
			Pause();
			
			onceOnPressOverride = () => {
				value();
				RemoveOncePress();
			};
		}
	}
	
	/// <summary>
	/// Can also be called directly to cancel a pending override without running it.
	/// </summary>
	public void RemoveOncePress() {
		onceOnPressOverride = null;
		Resume();
	}
	
	private IEnumerator Start() {
		while (novelController.Novel == null) yield return 0;
		
		// Replaces any handler already on the listener; OnPressListener sets Instance in its
		// Awake.
		OnPressListener.Instance.onPress = OnPress;
		
		// The indicator is optional: when it is null the download events are not hooked.
		if (downloadingIndicate != null) {
			novelController.Novel.OnWaitAssetDownload += () => {
				downloadingIndicate.SetActive(true);
			};
			novelController.Novel.OnResumeGame += () => {
				downloadingIndicate.SetActive(false);
			};
		}
	}
	
	private void OnApplicationPause(bool pause) {
		// Going to the background pauses the novel, and returning resumes it.
		if (pause) Pause();
		else Resume();
	}
}
