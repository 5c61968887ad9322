/*
 * On a memory warning during the Novel scene, autosaves and pauses any running novel, then shows a
 * dialog whose OK resumes. Other scenes ignore the warning.
 */
using ralviRen;
using UnityEngine;
using NovelData;

public class MemoryWarningReceiver : MonoBehaviour
{
	public void DidReceiveMemoryWarning(string message)
	{
		if (Application.loadedLevelName == "Novel")
		{
			if (MultiLanguageNovelController.Instance.Novel != null)
			{
				SaveManager.Instance.AutoSave(MultiLanguageNovelController.Instance.Novel.Save());
				NovelProceedingGatekeeper.Instance.Pause();
			}
			new ralviRenDialogBuilder().SetTitle("Memory Warning!").SetBody("Device's memory space is very small. Your progression was automatically saved.").AddButton(Language.Current.LocalizedText("OK"), () =>
			{
				NovelProceedingGatekeeper.Instance.Resume();
				return true;
			}).Build();
		}
	}
}
