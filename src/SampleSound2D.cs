/*
 * Turns sound keys into clip resource names through delegates the host assigns, then plays them
 * through Sound2D for flat sound or Sound3D for positioned sound. Each play stores the returned id
 * under its key, so stop, query and time calls can be made with the key alone. A key holds only
 * its most recent id. The mute flags pass straight through to Sound2D.
 */
using UnityEngine;
using System.Collections.Generic;

//提供一种简便的2D声音播放方式
public class SampleSound2D
{	
    // 必须给它赋值
    public static EventKey2AudioInfo OnKey2Audio = null;  // keyName -> audio info
    /// <summary>
    /// Used only by the PlayEffect overload that takes loop, delay and volume from the caller.
    /// </summary>
    public static EventKey2AudioInfoNoParam OnKey2AudioNoParam = null;  // keyName -> audio info

	/// <summary>
	/// Key to the latest Sound3D id.
	/// </summary>
	static Dictionary<string , int> s3DSoundKeys = new Dictionary<string, int>();
	/// <summary>
	/// Key to the latest Sound2D id. A key stays at 0 when its play is skipped, and Sound2D ids
	/// start at 1, so 0 never matches a live effect.
	/// </summary>
	static Dictionary<string , int> sSoundKeys = new Dictionary<string, int>();

    public static bool IsSoundEffectMute
    {
        get
        {
            return Sound2D.IsSoundEffectMute;
        }
        set
        {
            Sound2D.IsSoundEffectMute = value;
        }
    }

    public static bool IsBackgroundMute
    {
        get
        {
            return Sound2D.IsBackgroundMute;
        }
        set
        {
            Sound2D.IsBackgroundMute = value;
        }
    }


    public static void PlayBackground(string key , float fadeInDuration)
	{
        if (OnKey2Audio != null)
        {
            string clipResName; float delay; bool isLoop; float volume;
            // Only the clip name and volume are forwarded; the loop and delay outputs are
            // discarded because Sound2D always loops music.
            OnKey2Audio(key, out clipResName, out isLoop, out delay, out volume);
            Sound2D.PlayBackground(clipResName, volume, fadeInDuration);
        }
        else
        {
            Debug.LogError("必须做一个Key转audio信息的代理！");
        }
	}

	public static void StopBackground()
	{
		Sound2D.StopBackground();
	}

    public static void Play3DEffect(GameObject obj, string key)
    {
        // The key is registered before the template check, so a missing template still leaves an
        // entry.
        if (!s3DSoundKeys.ContainsKey(key))
        {
            s3DSoundKeys.Add(key, 0);
        }
        var tmp = SoundTemplate.Tem(key);
        // A null template result stops playback before the delegate runs.
        if (tmp == null)
        {
            Debug.LogError("确实音效配置表！"+key);
            return;
        }

        if (OnKey2Audio != null)
        {
            string clipResName; float delay; bool isLoop; float volume;
            OnKey2Audio(key, out clipResName, out isLoop, out delay, out volume);

            s3DSoundKeys[key] = Sound3D.PlayEffect(obj ,clipResName, isLoop, delay, volume);
            Debug.Log("PlayEffect:" + key );
        }
        else
        {
            Debug.LogError("必须做一个Key转audio信息的代理！");
        }
    }

    public static void PlayEffect(string key)
    {
        if (!sSoundKeys.ContainsKey(key))
        {
            sSoundKeys.Add(key, 0);
        }
        var tmp = SoundTemplate.Tem(key);

        if (tmp == null)
        {
            Debug.LogWarning("确认音效配置表！key不存在" + key);

            return;
        }

        if (OnKey2Audio != null)
        {
            string clipResName; float delay; bool isLoop; float volume;
            OnKey2Audio(key, out clipResName, out isLoop, out delay, out volume);

            // Overwriting the id means an earlier play of the same key can no longer be reached by
            // key.
            sSoundKeys[key] = Sound2D.PlayEffect(clipResName, isLoop, delay, volume);
            Debug.Log("PlayEffect:" + key );
        }
        else
        {
            Debug.LogError("必须做一个Key转audio信息的代理！");
        }
    }

    public static void PlayEffect(string key , bool isLoop , float delay , float volume  )
    {
        if (!sSoundKeys.ContainsKey(key))
        {
            sSoundKeys.Add(key, 0);
        }

        // Uses the name-only delegate and skips the template check that the other PlayEffect
        // makes.
        if (OnKey2AudioNoParam != null)
        {
            string clipResName ;
            OnKey2AudioNoParam(key, out clipResName);

            sSoundKeys[key] = Sound2D.PlayEffect(clipResName, isLoop, delay, volume);
        }
        else
        {
            Debug.LogError("必须做一个Key转audio信息的代理！");
        }
    }


    public static void StopEffect(string key)
    {
        if (sSoundKeys.ContainsKey(key))
        {
            // Stops only the latest id stored for the key, then forgets the key.
            Sound2D.StopEffect(sSoundKeys[key]);
            sSoundKeys.Remove(key);
        }
    }

    public static void StopAllEffect()
    {
        Sound2D.StopAllEffect();
        // Clearing the key map makes later queries return their defaults: false, 0 or null.
        sSoundKeys.Clear();
    }

    public static bool IsEffectPlaying(string key)
    {
        if (!sSoundKeys.ContainsKey(key))
        {
            return false;
        }
        // Gives false once Sound2D has dropped the id, which its Update does for finished effects.
        return Sound2D.IsEffectPlaying(sSoundKeys[key]);
    }

    public static float GetEffectTime(string key)
    {
        if (!sSoundKeys.ContainsKey(key))
        {
            return 0;
        }
        return Sound2D.GetEffectTime(sSoundKeys[key]);
    }

    public static AudioSource QueryEffect(string key)
    {
        if (!sSoundKeys.ContainsKey(key))
        {
            return null;
        }
        return Sound2D.QueryEffect(sSoundKeys[key]);
    }

    public delegate void EventKey2AudioInfo(string key , out string clipResName , out bool isLoop , out float delay , out float volume );

    public delegate void EventKey2AudioInfoNoParam(string key , out string clipResName  );
}
