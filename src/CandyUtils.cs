/*
 * Static helpers for a Unity game. They load prefabs from Resources and parent them, fill
 * localized labels, and throttle repeated clicks. They also search child hierarchies by name,
 * convert vector arrays, render a camera into textures, read text from StreamingAssets, report
 * safe-area margins as fractions of the screen, and expose music, sound and vibration switches.
 * InstantiatePrefab loads the prefab, parents it, then fills its labels. Snapshots render a camera
 * into a temporary RenderTexture and read its pixels back, and DoSnapshot keeps the result in a
 * shared static texture. The music and sound switches forward to SampleSound2D, which forwards to
 * Sound2D, while vibration is stored directly in PlayerPrefs.
 */
using System.IO;
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class CandyUtils 
{	
    // 最近一次截屏，分享时使用
    public static Texture2D s_lastCSTexture;
    // 最近一次拍照，成功界面显示
    public static Texture2D lastTakePhotoTexture;

    /// <summary>
    /// Maps a click key to the realtimeSinceStartup value of its last accepted click; no entry is
    /// removed here, so each distinct key stays for the app's lifetime.
    /// </summary>
    private static Dictionary<string, float> s_lastClickTimes = new Dictionary<string, float>();

    public static GameObject InstantiatePrefab(string path, GameObject parent = null)
    {
         // A null parent is passed through, so the object is created at scene root; labels are
         // filled after parenting so every nested Text is already in place.
         var obj = Instantiate(path, parent != null ? parent.transform : null);

         AutoSetLabel(obj);

         return obj;

    }

    /// <summary>
    /// 以@开头的Text按名字填入多语言文本
    /// </summary>
    public static void AutoSetLabel(GameObject go)
    {
         // GetComponentsInChildren without includeInactive skips Text on inactive objects, so
         // those keep their authored text; the Text object's own name, leading @ included, is the
         // lookup key.
         foreach (var t in go.GetComponentsInChildren<Text>())
         {
             if (t.name.StartsWith("@"))
             {
                 t.text = StringTemplate.Tem(t.name).text;
             }
         }
    }

    /// <summary>
    /// 同一个key在interval秒内只能点击一次（不受timeScale影响）
    /// </summary>
    public static bool CanClick(string key, float interval = 0.5f)
    {
        // realtimeSinceStartup keeps advancing when timeScale is 0, so throttling still works
        // while the game is paused.
        float now = Time.realtimeSinceStartup;
        float last;
        // A key's first click always passes. Example with interval 0.5: accepted at 10.0, a click
        // at 10.3 is rejected and does not update the stored time, so a click at 10.6 is accepted.
        if (s_lastClickTimes.TryGetValue(key, out last) && now - last < interval)
        {
            return false;
        }

        s_lastClickTimes[key] = now;
        return true;
    }

    /// <summary>
    /// 截屏到s_lastCSTexture
    /// </summary>
    public static void DoSnapshot()
    {
        // Renders Camera.main at full screen size through the camera overload of Snapshoot.
        s_lastCSTexture = Snapshoot(Camera.main, Screen.width, Screen.height);
    }

    public static GameObject Instantiate(string path)
    {
        var instance = UnityEngine.Object.Instantiate(Resources.Load(path)) ;
        // The as cast yields null when the asset at that path is not a GameObject.
        return instance as GameObject;
    }

    public static GameObject Instantiate(string path , Transform parent)
    {
        var instance = UnityEngine.Object.Instantiate(Resources.Load(path) , parent);
        return instance as GameObject;
    }

    public static GameObject Instantiate(string path , Transform parent, Vector3 localPos, Quaternion localRotation, Vector3 localScale)
    {

        // Instantiates at scene root and then reparents, so the prefab's own position, rotation
        // and scale are replaced by the given local values.
        var newobj = Instantiate(path);
        return AddChild(newobj , parent , localPos ,localRotation ,localScale);
    }

    public static GameObject AddChild(GameObject child, Transform parent, Vector3 localPos, Quaternion localRotation, Vector3 localScale)
    {
        Transform t = child.transform;
        // Setting Transform.parent keeps the world pose, so the three assignments below are what
        // place the child in the parent's local space.
        t.parent = parent;
        t.localPosition = localPos;
        t.localRotation = localRotation;
        t.localScale = localScale;
        return child;
    }

    public static GameObject AddChild(GameObject child, Transform parent)
    {
        // Default pose: parent origin, no rotation, unit scale.
        return AddChild(child, parent, Vector3.zero, Quaternion.identity, Vector3.one);
    }

    public static GameObject CreateGameObject(string name , Transform parent)
    {
    	var go = new GameObject(name);
    	return CandyUtils.AddChild(go , parent);
    }

    public static GameObject CreateGameObject(string name , Transform parent , Vector3 localPos ,Quaternion localRotation ,Vector3 localScale)
    {
    	var go = new GameObject(name);
    	return CandyUtils.AddChild(go , parent ,localPos ,localRotation ,localScale);
    }

    /// <summary>
    /// 深度遍历查找
    /// </summary>
    public static T FindComponent<T>(GameObject go , string name) where T : Component
    {	
    	// The search starts at go's children, so go itself is never matched by name; null comes
    	// back both when go is null and when nothing matches.
    	go = CandyUtils.FindGameObjectByNameInAllChildren(go , name);
    	if(go == null) return default(T);
    	return go.GetComponent<T>();
    }

    public static GameObject FindGameObject(string parent, string go)
    {
        // GameObject.Find returns only active objects; when it finds none, the extension overload
        // receives null and returns null.
        return FindGameObject(GameObject.Find(parent), go);
    }

    public static GameObject FindGameObject(this GameObject parentGo , string go)
    {
        // Unity's bool conversion also treats a destroyed object as false.
        if (parentGo)
        {
            return CandyUtils.FindGameObjectByNameInAllChildren(parentGo, go);
        }

        return null;
    }
 

    /// <summary>
    /// 广度遍历查找
    /// </summary>
    public static GameObject FindGameObjectByName(GameObject parent,string name)
    {
        if (parent == null) return null;
        // Only direct children are checked, and the first match in sibling order wins.
        foreach (Transform t in parent.transform)
        {
            if(t.gameObject.name == name)
            {
                return t.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// 广度遍历查找后的深度遍历查找
    /// </summary>
    public static GameObject FindGameObjectByNameInAllChildren(GameObject parent, string name)
    {
        if (parent == null) return null;
        // All direct children are checked before any descent. Recursion then goes child by child,
        // so with children A and B, a match three levels down under A is found before a match two
        // levels down under B.
        GameObject go = FindGameObjectByName(parent, name);
        if(go != null)
        {
            return go;
        }

        foreach (Transform t in parent.transform)
        {
            go = FindGameObjectByNameInAllChildren(t.gameObject, name);

            if (go != null)
            {
                return go;
            }
        }

        return null;
    }

    public static Vector2[] V3sToV2s(Vector3[] v3s)
    {
        Vector2[] v2s = new Vector2[v3s.Length];
        int len = v2s.Length;
        
        for (int i = 0; i < len; i++)
        {
            // The implicit Vector3-to-Vector2 conversion drops z; an empty input gives an empty
            // array.
            v2s[i] = v3s[i];
        }

        return v2s;
    }

    public static Vector3[] V2sToV3s(Vector2[] v2s)
    {
        Vector3[] v3s = new Vector3[v2s.Length];
        int len = v2s.Length;

        for (int i = 0; i < len; i++)
        {
            // The implicit Vector2-to-Vector3 conversion sets z to 0.
            v3s[i] = v2s[i];
        }

        return v3s;
    }

	public static Canvas RootCanvas
	{
		get
		{
            // Looks up an active object named "Canvas" on every access, with no caching.
            return GameObject.Find("Canvas").GetComponent<Canvas>();
		}
	}

    public static Texture2D Snapshoot(int w, int h , int targetW = 0 , int targetH =0 )
    {
        RectTransform ex_screenRect = GameObject.Find("Canvas").GetComponent<RectTransform>();

        // The render target takes the canvas size, and a w×h window centered in it is read.
        // Example: canvas 1080×1920 and w=h=1000 read from (40, 460); w/2 is integer division, so
        // w=999 uses 499.
        RenderTexture temp = RenderTexture.GetTemporary((int)ex_screenRect.sizeDelta.x, (int)ex_screenRect.sizeDelta.y, 24);
        RenderTexture before = null;

        Texture2D t = new Texture2D(w, h, TextureFormat.RGB24, false);
        before = Camera.main.targetTexture;
        Camera.main.targetTexture = temp;
        Camera.main.Render();

        // The camera's previous target is restored right after Render so its normal output is
        // unaffected; the rendered pixels remain in temp.
        Camera.main.targetTexture = before;
        before = RenderTexture.active;
        // ReadPixels reads from RenderTexture.active, so temp is made active, and the earlier
        // active target is restored after the read.
        RenderTexture.active = temp;

        t.ReadPixels(new Rect(ex_screenRect.sizeDelta.x / 2 - w/2 , ex_screenRect.sizeDelta.y/2 - h/2, w, h), 0, 0);


        // Scaling runs only when both targets are nonzero; the unscaled texture is destroyed once
        // its pixels have been sampled.
        if(targetW != 0  && targetH != 0 )
        {
            Texture2D unscaled = t;
            t = ScaleTexture(t , targetW , targetH);
            UnityEngine.Object.Destroy(unscaled);
        }

        t.Apply();
        RenderTexture.active = before;

        RenderTexture.ReleaseTemporary(temp);

        return t;
    }

    private static Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
    {
        Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, false);

        for (int i = 0; i < result.height; ++i)
        {
            for (int j = 0; j < result.width; ++j)
            {
                // Samples at normalized u=j/width and v=i/height; scaling a 200-wide source to 100
                // makes column 50 sample u=0.5, the source's middle.
                Color newColor = source.GetPixelBilinear((float)j / result.width, (float)i /
                    result.height);
                // SetPixel only changes the CPU copy; the caller's Apply uploads it.
                result.SetPixel(j, i, newColor);
            }
        }
        return result;
    }

    public static Texture2D Snapshoot(Camera camera, int w, int h)
    {
        // Unlike the canvas overload, this renders the given camera at exactly w×h and reads the
        // whole texture from its origin.
        RenderTexture temp = RenderTexture.GetTemporary(w , h, 24);
        RenderTexture before = null;
        Texture2D t = new Texture2D(w, h, TextureFormat.RGB24, false);
        before = camera.targetTexture;
        camera.targetTexture = temp;
        camera.Render();
        camera.targetTexture = before;

        before = RenderTexture.active;
        RenderTexture.active = temp;

        t.ReadPixels(new Rect(0 , 0 , w, h), 0, 0);
        t.Apply(false);
        RenderTexture.active = before;

        RenderTexture.ReleaseTemporary(temp);

        return t;
    }

    public static string ReadStreamingAssets(string path)
    {
        // Characters such as spaces are percent-encoded before the path is joined to the streaming
        // assets root, since WWW treats the result as a URL.
        path = Path.Combine(UnityEngine.Application.streamingAssetsPath, Uri.EscapeUriString(path));
        string s = null;

        using (WWW www = new WWW(path))
        {
            // Polls the request on the calling thread until it reports an error or completes; an
            // error leaves s null.
            while (true)
            {
                if (www.error != null)
                    break;

                if (www.isDone)
                {
                    s = www.text;
                    // An empty body also comes back as null, the same as an error.
                    if (s == "")
                        s = null;

                    break;
                }
            }
        }
        
        return s;
    }
        
    //返回左边界
    public static float safeAreaLeft
    {
        get
        {
            // Left margin as a fraction of screen width: safeArea.x 132 on a 2436-wide screen
            // gives about 0.054.
            return Screen.safeArea.x / Screen.width;
        }
    }

    //返回上边界
    public static float safeAreaTop
    {
        get
        {
            return Screen.safeArea.y / Screen.height;
        }
    }

    //返回右边界
    public static float safeAreaRight
    {
        get
        {
            // The margin is screen width minus the safe area's far edge, as a fraction: x 132,
            // width 2172, screen 2436 give 1 − 2304/2436 ≈ 0.054.
            return 1 - (Screen.safeArea.x + Screen.safeArea.width) / Screen.width;
        }
    }

    //返回下边界
    public static float safeAreaBottom
    {
        get
        {
            // Same pattern as the right margin on the vertical axis: y 0 and height 2338 on a
            // 2436-tall screen give about 0.04.
            return 1 - (Screen.safeArea.y + Screen.safeArea.height) / Screen.height;
        }
    }

    public static string GetLanguage()
    {
        var language = Application.systemLanguage.ToString().ToLower();
        // Every SystemLanguage name containing "chinese" becomes "chinese"; other values are just
        // the lowercased enum name, such as "english".
        language = language.Contains("chinese") ? "chinese" : language;
        return language;
    }


    public static bool IsOpenMusicEffect
    {
        get
        {
            // Inverts the background-music mute flag.
            return !SampleSound2D.IsBackgroundMute;
        }
        set
        {
            SampleSound2D.IsBackgroundMute = !value;
        }
    }

    public static bool IsOpenSoundEffect
    {
        get
        {
            // Inverts the sound-effect mute flag, which Sound2D stores in PlayerPrefs.
            return !SampleSound2D.IsSoundEffectMute;
        }
        set
        {
            SampleSound2D.IsSoundEffectMute = !value;
        }
    }

    public static bool IsOpenVibrateEffect
    {
        get
        {
            // Reads as off when the key was never written; the setter saves to disk immediately.
            return PlayerPrefs.GetInt("is_vibrate_on" , 0 ) == 1;
        }
        set
        {
            PlayerPrefs.SetInt("is_vibrate_on" , value == true ? 1 : 0 );
            PlayerPrefs.Save();
        }
    }

}
