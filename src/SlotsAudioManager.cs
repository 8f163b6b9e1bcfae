/*
 * Plays game sounds through one shared manager that persists across scene loads. Instance finds an
 * existing manager or creates one, and Awake destroys duplicates. Plain clips share a single
 * one-shot source, while clips with an offset, a length limit or looping get a temporary source
 * that LoopEnd stops and destroys after the requested time. Nothing starts while the user's
 * MuteSound is set. GetSound looks a clip up in the latest slot loader bundle, then in the
 * machine's audio folder, then in the shared Audio folder.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SlotsAudioManager : MonoBehaviour {
    private static SlotsAudioManager instance;
    AudioSource oneShotSource;
    List<AudioSource> playingSources; 

    public static SlotsAudioManager Instance {
        get {
            if(instance == null) {
                // Lazily found in the scene, or created on a new object when none exists.
                instance = FindObjectOfType(typeof(SlotsAudioManager)) as SlotsAudioManager;
                if(instance == null) {
                    instance = new GameObject("SlotsAudioManager").AddComponent<SlotsAudioManager>();
                }
            }
            return instance;
        }
    }

    void Awake () {
        // The first manager to wake becomes the instance and survives scene loads; later ones are
        // destroyed before Setup runs.
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(gameObject);
        } else if(instance != this) {
            Destroy(gameObject);
            return;
        }

        Setup();
    }

    void Setup() {
        playingSources = new List<AudioSource>();
        if(oneShotSource == null) {
            oneShotSource = gameObject.GetComponent<AudioSource>();
        }

        if(oneShotSource == null) {
            oneShotSource = gameObject.AddComponent<AudioSource>();
            oneShotSource.playOnAwake = false;
        }

        oneShotSource.tag = "SoundSource";
    }

    public float Play(AudioClip clip, float vol = 1, float offset = 0, float length = -1) {
        if(clip == null) {
            Debug.Log("SOUND NOT FOUND");
            return 0f;
        }

        if(!UserManager.Instance.User.MuteSound) {
            // Only the default offset and length use the shared one-shot source, since PlayOneShot
            // takes no start time or end point.
            if(offset == 0 && length == -1) {
                oneShotSource.PlayOneShot(clip, vol);
                return clip.length;
            } else {
                AudioSource newSource = BuildNewAudioSource();
                playingSources.Add(newSource);
                newSource.clip = clip;
                newSource.volume = vol;
                newSource.time = offset;
                newSource.Play();
                // The default length of -1 plays to the clip's end.
                StartCoroutine(LoopEnd(newSource, length == -1 ? clip.length - offset : length, vol));
                // Returns the time left from the offset: a 4-second clip at offset 1 returns 3,
                // even when a shorter length cuts it off sooner.
                return clip.length - offset;
            }
        }
        return 0f;
    }

    /// <summary>
    /// Plays one sound of the set, picked at random, at the given volume and offset.
    /// </summary>
    public float PlayFromSet(List<string> soundNames, float vol = 1, float offset = 0) {
        // The integer Range excludes its upper bound, so any index from 0 to Count - 1 can be
        // picked; an empty list has no valid index.
        string sound = soundNames[UnityEngine.Random.Range(0, soundNames.Count)];
        return Instance.Play(Resources.Load("Audio/" + sound) as AudioClip, vol, offset);
    }

    /// <summary>
    /// Stops only the shared one-shot source; sources made for offset or looped playback keep going
    /// until LoopEnd kills them.
    /// </summary>
    public void Stop() {
        oneShotSource.Stop();
    }

    public AudioSource Loop(string sound, string machineName, float vol = 1, float startOffset = 0, float totalLength = 5, AudioClip endingClip = null) {
        return Loop(GetSound(sound, machineName), vol, startOffset, totalLength, endingClip);
    }

    /// <summary>
    /// Returns null when sound is muted. The looping source runs for totalLength seconds, 5 by
    /// default.
    /// </summary>
    public AudioSource Loop(AudioClip clip, float vol = 1, float startOffset = 0, float totalLength = 5, AudioClip endingClip = null) {
        if(!UserManager.Instance.User.MuteSound) {
            AudioSource source = BuildNewAudioSource();
            playingSources.Add(source);
            source.clip = clip;
            source.volume = vol;
            source.loop = true;
            source.time = startOffset;
            source.Play();
            StartCoroutine(LoopEnd(source, totalLength, vol, endingClip));
            return source;
        }

        return null;
    }
    
    /// <summary>
    /// Waits until half a second before the end, plays the ending clip if one is given, then after
    /// the last half second stops and destroys the source; with totalLength 5 the ending plays at
    /// 4.5 s and the source dies at 5 s.
    /// </summary>
    public IEnumerator LoopEnd(AudioSource src, float totalLength, float vol = 1, AudioClip endingClip = null) {
        if(!UserManager.Instance.User.MuteSound) {
            yield return new WaitForSeconds(totalLength - 0.5f);
            if(endingClip != null) {
                Play(endingClip, vol);
            }
            yield return new WaitForSeconds(0.5f);
            KillAudioSource(src);
        }
    }

    AudioSource BuildNewAudioSource() {
        // The source object is stopped and destroyed when its sound ends (KillAudioSource).
        return new GameObject("LoopingAudioSource").AddComponent<AudioSource>();
    }

    /// <summary>
    /// Tolerates a null or untracked source; the list entry is dropped before the object is
    /// destroyed.
    /// </summary>
    void KillAudioSource(AudioSource src) {
        if(src != null) {
            if(playingSources != null && playingSources.Contains(src)) {
                playingSources.Remove(src);
            }
            src.Stop();
            Destroy(src.gameObject);
        }
    }

    public float PlaySound(string sound, string machineName, float vol = 1, float startOffset = 0) {
        AudioClip clip = GetSound(sound, machineName);
        if(clip == null) {
            return 0;
        }
        return Instance.Play(clip, vol, startOffset);
    }

    public AudioClip GetSound(string sound, string machineName) {
        if(SlotLoader.LatestLoader != null && SlotLoader.LatestLoader.Bundle.Contains(sound)) {
            return SlotLoader.LatestLoader.Bundle.Load(sound) as AudioClip;
        }

        // The machine name is joined directly to "Audio/" with no separator between them.
        AudioClip ret = Resources.Load(machineName + "Audio/" + sound) as AudioClip;

        if(ret == null) {
            ret = Resources.Load("Audio/" + sound) as AudioClip;
        }

        if(ret == null) {
            return null;
        }

        return ret;
    }
}
