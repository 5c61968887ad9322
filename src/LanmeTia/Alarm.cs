/*
 * Provides a lazily created Alarm singleton that forwards register and unregister calls to an
 * alarm implementation, plus a DummyAlarm that only logs.
 */
using UnityEngine;
using System;
using LanmeTia;

namespace LanmeTia {
	public class DummyAlarm : IAlarmManagerImpl {
		public void Register(System.DateTime time, string title, string text, string icon, string sound) {
			Debug.Log("Alarm.Register");
		}
		
		public void UnRegister() {
			Debug.Log("Alarm.Unregister");
		}
	}
}

public class Alarm {

	private LanmeTia.IAlarmManagerImpl impl;
	private static Alarm instance;

	protected Alarm ()
	{
		Init();
	}


	public void Register (System.DateTime time, string title, string text, string icon, string sound)
	{
		impl.Register(time, title, text, icon, sound);
	}


	public void UnRegister ()
	{
		impl.UnRegister();
	}

	private void Init() {
		impl = CreateImpl();
	}

	/// <summary>
	/// Always returns the Android implementation; DummyAlarm is not chosen here.
	/// </summary>
	public static LanmeTia.IAlarmManagerImpl CreateImpl() {
		return new LanmeTia.AndroidAlarm();
	}

	public static Alarm Instance
	{
		get
		{
			// Built on first access; with a protected constructor, this property is how code
			// outside subclasses gets an instance.
			if (instance == null) {			
				instance = new Alarm();
			}
			return instance;
		}
	}

	public void DestroyInstance () {
		// The next Instance access builds a new Alarm with a new implementation.
		instance = null;
	}
	
}
