/*
 * On awake, if general.dat has a life tag, deletes it together with Save00 to Save09 and the
 * autosave. On start it turns off multi-touch and sets a no-op present callback.
 */
using LanmeTia.Networking;
using UnityEngine;

public class IMHDialogInit : MonoBehaviour
{
	void Awake()
	{
		if (ES2.Exists("general.dat?tag=life"))
		{
			ES2.Delete("general.dat");
			for (var index = 0; index < 10; index++)
			{
				if (ES2.Exists("Save" + index.ToString("D2") + ".dat"))
					ES2.Delete("Save" + index.ToString("D2") + ".dat");
			}
			if (ES2.Exists("autosave.dat")) ES2.Delete("autosave.dat");
		}
	}

	void Start()
	{
		Input.multiTouchEnabled = false;

		PresentManager.Instance.onPresentGot = p => { };
	}
}
