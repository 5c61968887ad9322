/*
 * Creates one back-log line from a prefab under the given parent. It puts the speaker on its own
 * line above the body and turns each backslash-n sequence in the body into a real line break.
 */
using UnityEngine;
using ralviRen;
using UnityEngine.UI;

public class BackLogItem : MonoBehaviour
{
	static readonly string PrefabPath = "NovelScene/BackLog/BackLogItem";

	public static GameObject Create(GameObject parent, string speaker, string body, System.Action onClick)
	{
		var uiObject = ralviRenTools.AddChild(parent, Resources.Load<GameObject>(PrefabPath));

		uiObject.GetComponent<Text>().text = string.IsNullOrEmpty(speaker) ? body.Replace("\\n", "\r\n") : speaker + "\r\n" + body.Replace("\\n", "\r\n");

		return uiObject;
	}
}
