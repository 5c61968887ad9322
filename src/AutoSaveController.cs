using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NovelUI;

public class AutoSaveController : MonoBehaviour 
{
	[SerializeField]
	float autoSaveIntervalInSeconds = 300;

	[SerializeField]
	BaseNovelController novelController;

	/// <summary>
	/// Waits frame by frame until the novel exists before subscribing.
	/// </summary>
	IEnumerator Start () 
	{
		while(novelController.Novel == null)
			yield return 0;

		novelController.Novel.OnScenarioStart += OnScenarioStart;

		StartCoroutine(PeriodicAutoSave());
	}

	void OnScenarioStart(string scriptId, string label)
	{
		// Each scenario start saves at once and restarts the interval, so the timer counts from
		// the last save.
		StopAllCoroutines();
		
		NovelData.SaveManager.Instance.AutoSave(novelController.Novel.Save());
		
		StartCoroutine(PeriodicAutoSave());
	}

	void OnApplicationPause(bool pauseState)
	{
		// Saves on pause because the app may be closed while in the background. Before the novel
		// exists there is nothing to save, and Start still waits for it.
		if(novelController.Novel == null)
			return;
		if(pauseState)
		{
			NovelData.SaveManager.Instance.AutoSave(novelController.Novel.Save());
			StopAllCoroutines();
		}
		else
		{
			StartCoroutine(PeriodicAutoSave());
		}
	}

	IEnumerator PeriodicAutoSave()
	{
		while(true)
		{
			yield return new WaitForSeconds(autoSaveIntervalInSeconds);
			
			NovelData.SaveManager.Instance.AutoSave(novelController.Novel.Save());
		}
	}

	void OnDestroy()
	{
		StopAllCoroutines();
	}
}
