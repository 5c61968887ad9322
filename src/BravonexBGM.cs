/*
 * Plays a looping background track without gaps by alternating two AudioSources on the DSP clock.
 * The first Play schedules the whole clip on this object's source. From then on, a timer ticked in
 * Update schedules the section from LoopStart to Length on the child and on this source in turn,
 * each starting at the previous section's scheduled end. OnCreate must run first, because the Clip
 * setter and the volume mirroring write to the child it creates.
 */
using UnityEngine;
using UnityEngine.UI;
using Bravonex;
using Bravonex.Record;
using Bravonex.Helper;

public class BravonexBGM : BravonexSound {
    private BravonexBGMChild child;

    public float LoopStart { get; set; }

    public float LoopEnd { get; set; }

    private double? startDspTime;
    private int playCount;

    private UpdateCounter altTimer;

    public override void SetCount(int count) {}

    /// <summary>
    /// Setting the clip also hands it to the child, so both sources schedule the same audio.
    /// </summary>
    protected override AudioClip Clip {
        get {
            return base.Clip;
        }
        set {
            base.Clip = value;
            child.Clip = value;
        }
    }

    protected override void Play() {
        if (Clip == null) {
            return;
        }
        // Only the first call with a clip schedules anything. Later calls find startDspTime
        // already set and leave the running loop alone.
        if (!startDspTime.HasValue) {
            startDspTime = AudioSettings.dspTime;
            PlayAtFirst();
        }
    }

    /// <summary>
    /// A negative LoopEnd means the loop runs to the clip's end; otherwise playback is cut at
    /// LoopEnd seconds.
    /// </summary>
    float Length {
        get { return LoopEnd < 0f ? Clip.length : LoopEnd; }
    }

    void PlayAtFirst() {
        var src = GetComponent<AudioSource>();
        src.PlayScheduled(startDspTime.Value);
        src.SetScheduledEndTime(startDspTime.Value + Length);

        altTimer = new UpdateCounter();
        // Reserving halfway through the intro leaves time to schedule the child before the intro
        // ends.
        altTimer.Duration = Length * 0.5f;
        altTimer.CallBack = () => {
            altTimer = null;
            PlayReserveChild();
        };
    }

    /// <summary>
    /// Trace with Length 10 and LoopStart 2: the intro plays 0 to 10 and the child 10 to 18. Self
    /// then plays 18 to 26 (playCount 1, offset 10 + 1*8), and the child 26 to 34 (offset 10 +
    /// 2*8).
    /// </summary>
    void PlayReserveSelf() {
        float offset = Length + (2 * playCount - 1)*(Length - LoopStart);

        var src = GetComponent<AudioSource>();
        src.PlayScheduled(startDspTime.Value + offset);
        src.SetScheduledEndTime(startDspTime.Value + offset + Length - LoopStart);
        src.time = LoopStart;

        altTimer = new UpdateCounter();
        altTimer.Duration = Length - LoopStart;
        altTimer.CallBack = () => {
            altTimer = null;
            PlayReserveChild();
        };
    }

    void PlayReserveChild() {
        float offset = Length + 2 * playCount * (Length - LoopStart);
        child.Audio.PlayScheduled(startDspTime.Value + offset);
        child.Audio.SetScheduledEndTime(startDspTime.Value + offset + Length - LoopStart);
        child.Audio.time = LoopStart;

        altTimer = new UpdateCounter();
        altTimer.Duration = Length - LoopStart;
        altTimer.CallBack = () => {
            altTimer = null;
            playCount++;
            PlayReserveSelf();
        };
    }

    protected override void UpdateVolume() {
        base.UpdateVolume();
        child.Volume = GetComponent<AudioSource>().volume;
    }

    public override bool IsIdenticalResource(Sound other) {
        return base.IsIdenticalResource(other) && LoopStart == other.LoopStart && LoopEnd == other.LoopEnd;
    }

    protected override void Awake() {
        base.Awake();
        playCount = 0;
    }

    protected override void Update() {
        base.Update();
        if (altTimer != null) {
            altTimer.Update();
        }
    }

    public override void OnCreate() {
        GetComponent<AudioSource>().playOnAwake = false;
        child = Prefab<BravonexBGMChild>.Create("child", gameObject);
    }
}
