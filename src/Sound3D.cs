/*
 * Plays positioned sounds. Each call creates a new GameObject with its own AudioSource at the
 * target's position, and that object is destroyed when the sound ends or is stopped. Ids come from
 * a counter separate from Sound2D's, so the same number can name different sounds in the two
 * players. Mute comes from Sound2D's sound-effect flag at play time. SetAudioListener replaces the
 * listener on the object named "__mtapplication__" with one on the given object.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public sealed class Sound3D : MonoBehaviour
{
	
	static AudioListener _listener = null;
	public static void SetAudioListener(GameObject obj )
	{ 
		var audiolistenr =  GameObject.Find( "__mtapplication__").GetComponent<AudioListener>();
		if(audiolistenr)
			GameObject.Destroy(audiolistenr);
		
		// The listener from an earlier SetAudioListener call is destroyed before a new one is
		// added.
		if(_listener)
			GameObject.Destroy(_listener);

		_listener = obj.AddComponent<AudioListener>();
	} 

	static Sound3D _instance = null;

	void Awake()
	{
		_instance = this;
	}

	List<int> mWaitRemoveList = new List<int>();
	void Update()
	{
		if (sAudioEffectSources.Count > 0)
		{

			foreach(KeyValuePair<int , AudioSource> kv in sAudioEffectSources)
			{
				// A source that has been destroyed tests false; it is removed without another
				// Destroy call.
				if(!kv.Value)
				{
					mWaitRemoveList.Add(kv.Key);
				}
				else if(!kv.Value.isPlaying)
				{
					mWaitRemoveList.Add(kv.Key);
				}
			}

			for (int i = 0; i < mWaitRemoveList.Count;++i )
			{
				if (sAudioEffectSources[mWaitRemoveList[i]])
					GameObject.Destroy( sAudioEffectSources[mWaitRemoveList[i]].gameObject );
				sAudioEffectSources.Remove(mWaitRemoveList[i]);				
			}

			mWaitRemoveList.Clear();
		}
	}
    
    static Dictionary<int, AudioSource> sAudioEffectSources = new Dictionary<int, AudioSource>();


    static int sAutomaticId = 0;
     

    public static int PlayEffect(GameObject playobj ,string clipResName)
    {
        return PlayEffect( playobj , clipResName, false, 0, 1.0f);
    }

    public static int PlayEffect(GameObject playobj ,string clipResName, float delay)
    {
        return PlayEffect( playobj ,clipResName, false, delay, 1.0f);
    }

    public static int PlayEffect(GameObject playobj ,string clipResName, bool isLoop, float delay, float volume)
    {
        int id = ++sAutomaticId;
        AudioSource source = null;
 
        var obj = new GameObject();
        // Position is copied once, so the sound does not follow playobj afterward.
        obj.transform.position = playobj.transform.position;
        source = obj.AddComponent<AudioSource>();
        sAudioEffectSources.Add(id, source);
        source.clip = Resources.Load<AudioClip>(clipResName);
        source.loop = isLoop;
        source.mute = Sound2D.IsSoundEffectMute;
        source.volume = volume;
        // A spatialBlend of 1 makes the source fully 3D, and logarithmic rolloff with minDistance
        // 5 keeps full volume within 5 units.
        source.spatialBlend = 1.0f;
        source.rolloffMode = AudioRolloffMode.Logarithmic;
        source.minDistance = 5f;
        source.playOnAwake = true;

        if(delay > 0)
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
            sAudioEffectSources[id].Stop();
            // Destroys the whole carrier object, not only the source.
            GameObject.Destroy(sAudioEffectSources[id].gameObject);
            sAudioEffectSources.Remove(id);
        }
    }

    public static void StopAllEffect()
    {
        foreach (var source in sAudioEffectSources)
        {
            source.Value.Stop();
            GameObject.Destroy(source.Value.gameObject);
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
