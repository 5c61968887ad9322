using System;
using UnityEngine;

/// <summary>
/// Names the event that stops the story where a scenario is entered: the scenarios that wait for
/// the next update, each with its event.
/// </summary>
public class ScenarioProgressGatekeeper : MonoBehaviour
{
	[SerializeField] private string[] gatedScenarioIds;
	[SerializeField] private string[] events;

	public static ScenarioProgressGatekeeper Instance { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// The event for that scenario, or null when the story goes on.
	/// </summary>
	public string ScenarioEnteringEvent(string scenarioId)
	{
		int index = Array.IndexOf(gatedScenarioIds, scenarioId);
		return index < 0 ? null : events[index];
	}
}
