/*
 * Keeps the alarm button's sprite in step with the stored alarm. Start shows the on sprite while
 * the saved alarm time is still ahead. Each click opens the alarm panel as a modal, whose onSet
 * callback then switches the sprite between on and off.
 */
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
			// The stored value is a DateTime in binary form, as AlarmPanel.SetAlarm writes it.
			var cachedTime = System.DateTime.FromBinary(ES2.Load<long>(AlarmPanel.AlarmSetFlagTag));
			// An alarm time still to come shows the on sprite.
			if(cachedTime > System.DateTime.Now)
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
