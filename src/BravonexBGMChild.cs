using UnityEngine;
using Bravonex;
using Bravonex.Helper;

/// <summary>
/// Second audio source for BravonexBGM. It plays alternating loop repeats so that one source can be
/// scheduled while the other is still sounding.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class BravonexBGMChild : BravonexBehaviour, Prefabable {

    /// <summary>
    /// The getter looks up the component on each access.
    /// </summary>
    public AudioSource Audio {
        get { return GetComponent<AudioSource>(); }
    }

    public float Volume {
        set {
            Audio.volume = value;
        }
    }

    public AudioClip Clip {
        set {
            Audio.clip = value;
        }
    }

    public void OnCreate() {
        Audio.playOnAwake = false;
    }
}
