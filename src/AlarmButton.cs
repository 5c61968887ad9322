using UnityEngine;
using UnityEngine.UI;

public class AlarmButton : MonoBehaviour
{
	[SerializeField]
	Sprite onSprite;

	[SerializeField]
	Sprite offSprite;

	[SerializeField]
	GameObject alarmPanelPrefab;

	void Start()
	{
		if(ES2.Exists(AlarmPanel.AlarmSetFlagTag))
		{
			// The alarm time is loaded here as a DateTime, while AlarmPanel saves and reads the
			// same tag as a long from ToBinary.
			var cachedTime = ES2.Load<System.DateTime>(AlarmPanel.AlarmSetFlagTag);
			// A past alarm time shows the on sprite here.
			if(cachedTime < System.DateTime.Now)
			{
				//already alarmed
				GetComponent<Image>().sprite = onSprite;
			}
		}

		GetComponent<Button>().onClick.AddListener(()=>
		           {
			var modalPanel = IMHModalPanelShower.Show(alarmPanelPrefab, "Alarm");
			modalPanel.GetComponent<AlarmPanel>().onSet = b =>
			{
				GetComponent<Image>().sprite = b ? onSprite : offSprite;
			};
		});
	}
}
