/*
 * Initializes the novel API in Awake with the base URL, user ID, novel ID and version from shared
 * settings.
 */
using UnityEngine;

public class APIInitForTest : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		LanmeTia.Networking.NovelAPI.Init(NovelConstants.Instance.APIBaseUrl, NovelData.SaveManager.Instance.User_ID, NovelConstants.Instance.NovelId, NovelConstants.Instance.Version);
	}
}
