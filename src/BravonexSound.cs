/*
 * Plays one audio clip on the AudioSource of its GameObject, with a scripted volume, an optional
 * play count and fade-outs that end by destroying the GameObject. The audible volume is the
 * product of the scripted volume, a user preference and the AudioSource volume captured at Awake.
 * Two UpdateCounters are ticked from Update: counter drives volume fades, and timer ends playback
 * after a set number of clip lengths. Both counters are cleared when the sound destroys itself.
 */
using System;
using UnityEngine;

using Bravonex.Helper;
using Bravonex.Lib.Asset;
using Bravonex.Record;

[RequireComponent(typeof(AudioSource))]
public class BravonexSound : BravonexBehaviour, Bravonex.Prefabable {

    private string _name;
    public string Name {
        get { return _name; }
        set { _name = value; }
    }

    private AudioSource _audio;

    /// <summary>
    /// Play count. A negative value means loop with no stop timer, and once the count is negative
    /// SetCount ignores further changes.
    /// </summary>
    private int count;
    private float volume;
    public float Volume {
        get { return volume; }
        set {
            volume = value;
            UpdateVolume();
        }
    }

    /// <summary>
    /// AudioSource volume captured in Awake and used as a factor in UpdateVolume.
    /// </summary>
    private float defaultVolume;
    /// <summary>
    /// Starts at 0, so the sound stays silent until VolumePreference is assigned.
    /// </summary>
    private float volumePreference;

    private bool isDead;
    public bool IsDead {
        get { return isDead; }
    }

    private ICounter counter;
    private ICounter timer;

    private float playCounter;
    private float stopCountAt;

    private AssetInstance<AudioClip> instance;
    private string audioId;

    // MonoBehaviourが肥大化してメモリを消費されないようにするためのAudioSouce要求
    private AudioSource Audio {
        get {
            if (_audio == null) {
                _audio = gameObject.GetComponent<AudioSource>();
            }
            return _audio;
        }
    }

    public BravonexSoundPlayer.Type Type { get; set; }

    /// <summary>
    /// A count of 2 restarts the clip and arms a stop timer of two clip lengths. A negative count
    /// drops the timer, so the looping clip plays on.
    /// </summary>
    public virtual void SetCount(int count) {
        if (this.count < 0) return;

        if (count < 0) {
            this.count = -1;
            timer      = null;
        }
        else {
            this.count = count;
            Audio.Stop();
            Play();
        }
    }

    /// <summary>
    /// Interpolates linearly from the current volume to the target over duration, replacing any
    /// running fade including a StopAndDestroy fade, after which the sound is no longer dying.
    /// </summary>
    public void ChangeVolume(float volume, float duration) {
        var v = Volume;
        isDead = false;
        UpdateVolume();
        
        counter = new UpdateCounter {
            CallUpdate = (t) => {
                // v is read before the counter starts, so fading from 0.2 to 1.0 gives 0.6 at t =
                // 0.5.
                Volume = v * (1.0f - t) + volume * t;
            },
            CallBack = () => {
                Volume = volume;
                counter = null;
            },
            Duration = duration
        };
    }

    protected virtual AudioClip Clip {
        get { return Audio.clip; }
        set { Audio.clip = value; }
    }

    /// <summary>
    /// The component stays disabled until the clip loads, which pauses fades and the stop timer,
    /// and the previous asset is released first. The this != null check skips the callback if the
    /// object was destroyed while loading.
    /// </summary>
    public void SetAudio(string id, AssetInstance<AudioClip> _audio) {
        enabled = false;
        if (instance != null) instance.Release();

        instance = _audio;
        audioId = id;
        instance.AddLoadCallback((clip) => {
            if (this != null) {
                enabled = true;
                Clip    = clip;
                Play();
            }
        });
    }

    public float VolumePreference {
        get { return volumePreference; }
        set {
            volumePreference = value;
            UpdateVolume();
        }
    }

    /// <summary>
    /// Starts the source only if it is not already playing. With a count of 3 and a 4 s clip, the
    /// timer destroys the sound after 12 s.
    /// </summary>
    protected virtual void Play() {
        if (Clip == null) return;
        if (!Audio.isPlaying) Audio.Play();

        if (count >= 0) {
            var duration = count * Clip.length;
            timer = StopCounter(duration);
        }
    }

    private UpdateCounter StopCounter(float duration) {
        return new UpdateCounter {
            Duration = duration,
            CallBack = StopAndDestroyImmediate
        };
    }

    /// <summary>
    /// Replaces counter with a stop timer whose updates fade the volume linearly to zero and whose
    /// end destroys the object.
    /// </summary>
    public void StopAndDestroy(float duration) {

        var v  = Volume;
        isDead = true;

        var timeout = StopCounter(duration);
        timeout.CallUpdate = (t) => {
            Volume = (1.0f - t) * v;
        };
        counter = timeout;
    }

    public void StopAndDestroyImmediate() {
        Volume  = 0.0f;
        name    = "__destroyed__";
        timer   = null;
        counter = null;
        // The GameObject is renamed first, because Destroy takes effect only at the end of the
        // frame.
        Destroy(gameObject);
    }

    public void AccelerateDeath() {
        // Acts only while a StopAndDestroy fade is pending; ChangeVolume clears that state.
        if (isDead) {
            counter.Skip();
            name = "__dying__";
        }
    }

    protected virtual void UpdateVolume() {
        // For example, a volume of 0.5, a preference of 0.8 and an AudioSource volume of 1 give
        // 0.4.
        Audio.volume = volume * volumePreference * defaultVolume;
    }

    public virtual bool IsIdenticalResource(Sound other) {
        return audioId == other.Src;
    }

    protected virtual void Awake() {
        count = 0;
        volume = 0.0f;
        defaultVolume = Audio.volume;
    }

    protected virtual void Update() {
        if (counter != null) counter.Update();
        if (timer != null) timer.Update();
    }

    /// <summary>
    /// Looping is on, so play length is bounded only by the stop timer set from the count.
    /// </summary>
    public virtual void OnCreate() {
        Audio.playOnAwake = false;
        Audio.loop        = true;
    }

    void OnDestroy() {
        if (instance != null) instance.Release();
    }
}
