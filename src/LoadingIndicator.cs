/*
 * Keeps a text label hidden until the novel exists. It then shows a blinking "Loading" text while
 * the novel waits for an asset download, and hides it and stops the blink when the game resumes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LoadingIndicator : MonoBehaviour {
	private Text text;
	
	private IEnumerator coroutine;
	
	private IEnumerator Start() {
		text = GetComponent<Text>();
		// A clear colour hides the text while the object stays active, so this coroutine keeps
		// polling.
		text.color = Color.clear;
		
		while (NovelController.Instance.Novel == null) yield return 0;
		
		NovelController.Instance.Novel.OnWaitAssetDownload += () => {
			text.color = Color.white;
			// Each download wait starts a new blink and overwrites the stored reference.
			coroutine = LoadingTextBlink();
			
			StartCoroutine(coroutine);
		};
		
		NovelController.Instance.Novel.OnResumeGame += () => {
			text.color = Color.clear;
			// A resume before any download wait has no coroutine to stop.
			if (coroutine != null) StopCoroutine(coroutine);
		};
	}
	
	private IEnumerator LoadingTextBlink() {
		// One cycle takes 1 + 1 + 1 + 2 = 5 seconds.
		while (true) {
			text.text = "Loading";
			yield return new WaitForSeconds(1);
			text.text = "Loading.";
			yield return new WaitForSeconds(1);
			text.text = "Loading..";
			yield return new WaitForSeconds(1);
			text.text = "Loading...";
			yield return new WaitForSeconds(2);
		}
	}
}
