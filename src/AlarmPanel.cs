/*
 * Lets the player pick a voice, hour and minute on three snap scrollers, and schedules or cancels
 * a single alarm. The chosen time is saved under AlarmSetFlagTag as a binary DateTime, and the
 * voice choice goes to PlayerPrefs. While that time lies ahead, the scrollers are locked and the
 * button offers reset. Reset and the OK path of OnSetButton both call onSet and update the title
 * screen's alarm icon, so these stay consistent with storage.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlarmPanel : MonoBehaviour
{
	public static readonly string AlarmSetFlagTag = "alarmsetflag";
	static readonly string AlarmVoiceIndexTag = "voiceindex";

	[SerializeField]
	Sprite[] characterSprites;

	[SerializeField]
	AudioClip[] alarmVoice;

	[SerializeField]
	ralviRenScrollSnap voiceSelection;

	[SerializeField]
	ralviRenScrollSnap hourSelection;
	
	[SerializeField]
	ralviRenScrollSnap minuteSelection;

	[SerializeField]
	Image characterImage;

	[SerializeField]
	Text alarmSetButtonText;

	readonly string[] alarmNames = new string[]{"Good morning!", "Wake up!","Aluere","Goodbye!","Hey you! Cut it out!","That's enough!"};

    int voiceIndex = 0;
	int hour = 0;
	int minute = 0;

	public System.Action<bool> onSet;

	void Start()
	{
		voiceSelection.onPageChange = i =>
		{
			voiceIndex = i;
			OnVoiceIndexChange(i);
		};

		hourSelection.onPageChange = i =>
		{
			hour = i;
		};

		minuteSelection.onPageChange = i =>
		{
			// Minute pages step by five, so page 3 gives 15; Start restores the page with Minute /
			// 5.
			minute = i*5;
		};

		if(ES2.Exists(AlarmSetFlagTag))
		{
			var cachedTime = System.DateTime.FromBinary(ES2.Load<long>(AlarmSetFlagTag));
			if(cachedTime < System.DateTime.Now)
			{
				// A stored time that has already passed counts as no alarm, so storage and the
				// registered alarm are cleared.
				Reset();
			}
			else
			{
				voiceSelection.MoveToPageIndex(PlayerPrefs.GetInt(AlarmVoiceIndexTag));
				hourSelection.MoveToPageIndex(cachedTime.Hour);
				minuteSelection.MoveToPageIndex(cachedTime.Minute / 5);
				EnableScroll(false);
			}
		}
	}

	void Reset()
	{
		ES2.Delete(AlarmSetFlagTag);
		if(onSet != null)
			onSet(false);
		TitleSceneController.Instance.SetAlarmIcon(false);
		EnableScroll(true);
		Alarm.Instance.UnRegister();
	}

	void EnableScroll(bool enable)
	{
		voiceSelection	.GetComponent<ScrollRect>().enabled = enable;
		hourSelection	.GetComponent<ScrollRect>().enabled = enable;
		minuteSelection	.GetComponent<ScrollRect>().enabled = enable;

		alarmSetButtonText.text = Language.Current.LocalizedText(enable ? "alarm_set_button" : "alarm_reset_button");
	}

	void OnVoiceIndexChange(int index)
	{
		characterImage.sprite = characterSprites[index];
	}

	public void OnSampleVoiceButton()
	{
		// Voice index 0 is the random choice and has no sample; every other index maps to the
		// alarmVoice entry one lower.
		if(voiceIndex != 0)
			NovelSoundEffect.Instance.Play(alarmVoice[voiceIndex-1]);
	}

	public void OnSetButton()
	{
		// The button's current label is the mode flag: the set label means no alarm is pending,
		// and any other label means reset.
		if(alarmSetButtonText.text == Language.Current.LocalizedText("alarm_set_button"))
		{
			new ralviRen.ralviRenDialogBuilder().SetBody(Language.Current.LocalizedText("alarm_set", new string[]{hour.ToString("D2")+":"+minute.ToString("D2")}))
				.AddButton(Language.Current.LocalizedText("OK"), () =>
				{
					SetAlarm();
					EnableScroll(false);
					if(onSet != null)
						onSet(true);
					TitleSceneController.Instance.SetAlarmIcon(true);
					return true;
				})
					.AddCancelButton(Language.Current.LocalizedText("Cancel"))
						.SetHorizontalButtonStyle()
						.Build();
		}
		else
		{
			Reset();
		}
	}

	void SetAlarm()
	{	
		var now = System.DateTime.Now;
		var date = now.Date;
		// A time not later than now in hours and minutes moves to tomorrow. At 22:30, choosing
		// 07:00 gives 07:00 the next day, while choosing the current hour and minute stays today.
		if(now.Hour > hour || (now.Hour == hour && now.Minute > minute))
			date = date.AddDays(1);
		date = date.AddHours(hour).AddMinutes(minute);
		// Random.Range with int arguments excludes the upper bound, so vi always indexes inside
		// alarmVoice.
		var vi = voiceIndex == 0 ? Random.Range(0, alarmVoice.Length) : voiceIndex - 1;
		Alarm.Instance.Register(date, "IMH", alarmNames[vi], string.Empty, alarmVoice[vi].name+".wav");
		ES2.Save(date.ToBinary(), AlarmSetFlagTag);
		PlayerPrefs.SetInt(AlarmVoiceIndexTag, voiceIndex);
	}
}
