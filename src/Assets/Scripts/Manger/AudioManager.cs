/*
 * Plays background music and sound effects through two AudioSources on child objects created in
 * Awake. Clips are loaded asynchronously from Resources under "Audio/" in coroutines. Music loops
 * and is restarted only when a different clip arrives. Effects share one source, so each new
 * effect replaces the previous one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class AudioManager : Singleton<AudioManager>
{

    AudioSource bgmSource = new AudioSource();
    AudioSource soundSource = new AudioSource();
    /// <summary>
    /// Holds whichever clip either coroutine loaded last.
    /// </summary>
    AudioClip audioClip;
    AudioClip bgmClip;


    void Awake()
    {
        Init();
    }
    void Start()
    {

    }
    void Update()
    {

    }
    void Init()
    {

        var bgm = new GameObject();
        // This replaces the field's initial value with a component on a child object; looping is
        // set once here.
        bgmSource = bgm.AddComponent<AudioSource>();
        bgmSource.loop = true;
        bgm.transform.SetParent(transform);
        bgm.name = "bgmSource";

        var soundEffect = new GameObject();
        soundSource = soundEffect.AddComponent<AudioSource>();
        soundEffect.transform.SetParent(transform);
        soundEffect.name = "soundSource";
    }

    public void ChangeBgm(string bgmname)
    {
        StartCoroutine(LoadingBGM(bgmname));
    }
    IEnumerator LoadingBGM(string name)
    {
        ResourceRequest r = Resources.LoadAsync("Audio/" + name, typeof(AudioClip));
        yield return r;
        if (r != null && r.isDone)
        {
            if (r.asset != null)
            {
                audioClip = r.asset as AudioClip;
                // Requesting the music that is already assigned does not restart it.
                if (audioClip != bgmSource.clip)
                {
                    bgmSource.clip = audioClip;
                    bgmSource.Play();
                }

            }
            else

            {
                // A missing clip is only logged, and the current music keeps playing.
                Debug.Log("noneBGM!!!" + name);
            }

        }

    }


    public void PlaySoundEffect(string bgmname)
    {
        StartCoroutine(LoadingSound(bgmname));
    }
    IEnumerator LoadingSound(string name)
    {
        ResourceRequest r = Resources.LoadAsync("Audio/" + name, typeof(AudioClip));
        yield return r;
        if (r != null && r.isDone)
        {
            if (r.asset != null)
            {
                audioClip = r.asset as AudioClip;
                // Replacing the clip and calling Play on the single source cuts off any effect
                // still playing.
                soundSource.clip = audioClip;
                soundSource.Play();
            }
            else

            {
                Debug.Log("noneBGM!!!" + name);
            }

        }

    }


}
