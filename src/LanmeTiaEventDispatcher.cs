using LanmeTia;
using UnityEngine;

/// <summary>
/// Tells listeners of the app's pause, resume, quit and every frame; it lives across scenes, so
/// code that is not a component runs its coroutines here.
/// </summary>
public class LanmeTiaEventDispatcher : MonoBehaviour, ILanmeTiaEventDispatcher
{
	public static LanmeTiaEventDispatcher Instance
	{
		get { return SingletonAutoNew<LanmeTiaEventDispatcher>.Instance; }
	}

	public event CustomEventHandler<string> onPause;
	public event CustomEventHandler<string> onQuit;
	public event CustomEventHandler<string> onResume;
	public event CustomEventHandler<string> onUpdate;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	void OnApplicationPause(bool paused)
	{
		Raise(paused ? onPause : onResume, paused ? "pause" : "resume");
	}

	void OnApplicationQuit()
	{
		Raise(onQuit, "quit");
	}

	void Update()
	{
		Raise(onUpdate, "update");
	}

	void Raise(CustomEventHandler<string> handler, string name)
	{
		if (handler != null)
			handler(this, new CustomEventArgs<string>(name));
	}
}
