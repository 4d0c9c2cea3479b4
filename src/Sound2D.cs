/*
 * A scene component that owns the AudioSources for music and flat sound effects on its own
 * GameObject, and adds an AudioListener there in Awake. Its static play methods hand out
 * increasing integer ids mapped to AudioSources. Update drops the ids whose source has stopped,
 * and idle sources are reused from a pool. Mute flags are read from PlayerPrefs on first get and
 * written back on every set, and setting one mutes the live sources at once. Awake must run before
 * any play call, since sources are added to the instance's GameObject.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public sealed class Sound2D : MonoBehaviour
{
	void Awake()
	{
		// The last Awake to run wins; every play method adds sources to this instance's
		// GameObject.
		_instance = this;
		gameObject.AddComponent<AudioListener>();
	}

    static Sound2D _instance = null;

    /// <summary>
    /// Guards the one-time PlayerPrefs read; if a set happens first, the later first get reads back
    /// the value just stored.
    /// </summary>
    static bool sFirstReadSoundEffectMute = true;
    static bool sIsSoundEffectMute = false;

    static bool sFirstReadBackgroundMute = true;
    static bool sIsBackgroundMute = false;

    public static bool IsSoundEffectMute
    {
        get
        {
            if (sFirstReadSoundEffectMute)
            {
                sIsSoundEffectMute = PlayerPrefs.GetInt("IsSoundEffectMute",0 ) == 1;
                sFirstReadSoundEffectMute = false;
            }
            return sIsSoundEffectMute;
        }

        set
        {
            PlayerPrefs.SetInt("IsSoundEffectMute",  value ? 1 : 0 );
            sIsSoundEffectMute = value;
            // Mutes every pooled source, idle ones included; PlayEffect also sets mute again on
            // each play.
            foreach (var source in sAudioEffectSourceBuffer)
            {
                source.mute = value;
            }
        }
    }

    public static bool IsBackgroundMute
    {
        get
        {
            if (sFirstReadBackgroundMute)
            {
                sIsBackgroundMute = PlayerPrefs.GetInt("IsBackgroundMute", 0) == 1;
                sFirstReadBackgroundMute = false;
            }
            return sIsBackgroundMute;
        }
        set
        {
            PlayerPrefs.SetInt("IsBackgroundMute",  value ? 1 : 0 );
            sIsBackgroundMute = value;
            // The music source is created on the first PlayBackground, so it can still be null
            // here.
            if (sAudioBackgroundSource != null)
            {
                sAudioBackgroundSource.mute = value;
            }
			
        }
    }

    static AudioSource sAudioBackgroundSource = null;
    static string sLastClipResName = "";
    public static void PlayBackground(string clipResName, float volume, float fadeInDuration)
    {
        if (sAudioBackgroundSource == null)
        {
            sAudioBackgroundSource = _instance.gameObject.AddComponent<AudioSource>();
        }

        // Restarts only when nothing is playing or the clip changed; repeating the call with the
        // current playing clip keeps it going without a new fade.
        if (!sAudioBackgroundSource.isPlaying || sLastClipResName != clipResName)
        {
            sLastClipResName = clipResName;
            sAudioBackgroundSource.clip = Resources.Load<AudioClip>(sLastClipResName);
            sAudioBackgroundSource.loop = true;
            sAudioBackgroundSource.mute = IsBackgroundMute;
            // Volume starts at 0 and a DOTween fade raises it to the target over fadeInDuration;
            // DOKill first cancels a fade left from an earlier call.
            sAudioBackgroundSource.volume = 0.0f;
            sAudioBackgroundSource.DOKill();
            sAudioBackgroundSource.DOFade(volume, fadeInDuration);
            sAudioBackgroundSource.Play();
        }
    }

    public static void StopBackground()
    {
        if (sAudioBackgroundSource != null && sAudioBackgroundSource.isPlaying)
        {
            sAudioBackgroundSource.Stop();
            // Clearing the name makes the next PlayBackground reload and restart, even with the
            // same clip.
            sLastClipResName = "";

        }
    }
    
    /// <summary>
    /// Ids are gathered first and removed after the loop, because a Dictionary cannot be changed
    /// while it is being enumerated.
    /// </summary>
    List<int> mWaitRemoveList = new List<int>();
	void Update()
	{
		if (sAudioEffectSources.Count > 0)
		{
            
			foreach(KeyValuePair<int , AudioSource> kv in sAudioEffectSources)
			{
				if(!kv.Value.isPlaying)
				{
					// Removal only unmaps the id; the AudioSource stays in the pool for reuse.
					mWaitRemoveList.Add(kv.Key);
				}
			}

			for (int i = 0; i < mWaitRemoveList.Count;++i )
			{
				sAudioEffectSources.Remove(mWaitRemoveList[i]);				
			}

			mWaitRemoveList.Clear();
		}
	}

    /// <summary>
    /// Live effect ids to their sources; the buffer below holds every effect source created, and
    /// this class never shrinks it.
    /// </summary>
    static Dictionary<int, AudioSource> sAudioEffectSources = new Dictionary<int, AudioSource>();
    static List<AudioSource> sAudioEffectSourceBuffer = new List<AudioSource>();


    static int sAutomaticId = 0;


    public static int PlayEffect(string clipResName)
    {
        return PlayEffect(clipResName, false, 0, 1.0f);
    }

    public static int PlayEffect(string clipResName, float delay)
    {
        return PlayEffect(clipResName, false, delay, 1.0f);
    }

    public static int PlayEffect(string clipResName, bool isLoop, float delay, float volume)
    {
        // Pre-increment makes the first id 1.
        int id = ++sAutomaticId;

        AudioSource source = null;
        // A stopped source can still be mapped under an older id until the next Update, so for
        // that frame both ids refer to it.
        foreach (var candidate in sAudioEffectSourceBuffer)
        {
            if (!candidate.isPlaying)
            {
                source = candidate;
                break;
            }
        }

        if (source == null)
        {
            source = _instance.gameObject.AddComponent<AudioSource>();
            sAudioEffectSourceBuffer.Add(source);
        }

        sAudioEffectSources.Add(id, source);
        source.clip = Resources.Load<AudioClip>(clipResName);
        source.loop = isLoop;
        source.mute = IsSoundEffectMute;
        source.volume = volume;
        source.playOnAwake = false;

        // A delay of zero or less plays at once.
        if (delay > 0)
        {
            source.PlayDelayed(delay);
        }
        else
        {
            source.Play();
        }
        return id;
    }

    public static float GetEffectTime(int id)
    {
        AudioSource source = QueryEffect(id);
        if (source != null)
        {
            return source.time;
        }

        return 0;
    }

    public static bool IsEffectPlaying(int id)
    {
        AudioSource source = QueryEffect(id);
        if (source != null)
        {
            return source.isPlaying;
        }
        return false;
    }

    public static void StopEffect(int id)
    {
        if (sAudioEffectSources.ContainsKey(id))
        {
            // The stopped source goes back to being reusable by PlayEffect.
            sAudioEffectSources[id].Stop();
            sAudioEffectSources.Remove(id);
        }
    }

    public static void StopAllEffect()
    {
        foreach (var source in sAudioEffectSources)
        {
            source.Value.Stop();
        }
        sAudioEffectSources.Clear();
    }

    public static AudioSource QueryEffect(int id)
    {
        if (!sAudioEffectSources.ContainsKey(id))
        {
            return null;
        }
        return sAudioEffectSources[id];
    }
}
