/*
 * Shows a loading screen while switching scenes. A lazily created Loading object, kept across
 * scene loads, maps the Scene enum to a scene name. A coroutine then overlays a white or black
 * loading canvas, waits half a second, loads the scene asynchronously, and activates it when
 * ready. The object destroys itself after each load, so the next Instance access builds a fresh
 * one.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.SceneManagement;

public class Loading : MonoBehaviour {
    public enum Scene {
        Home, ChooseLevel, Game, NewMap
    }

    private static Loading _instance;

    public static Loading Instance {
        get {
            // Unity's == null also holds after the object has been destroyed, so a new instance is
            // created after each load.
            if (_instance == null) {
                GameObject go = new GameObject();
                _instance = go.AddComponent<Loading>();
                go.name = "(singleton)Loading";
                DontDestroyOnLoad(go);
            }
            return _instance;
        }
    }

    private Transform loadingLayer;

    public void LoadScene(Scene scene, int type = 1) {//type:1白色loading,2黑色loading

        ReleaseUnuseResource();
        if (scene == Scene.ChooseLevel) {
            StartCoroutine(LoadSceneCoroutine("LevelChoose", type));
        } else if (scene == Scene.Game) {
            StartCoroutine(LoadSceneCoroutine("Main", type));
        } else if (scene == Scene.Home) {
            StartCoroutine(LoadSceneCoroutine("Home", type));
        } else if (scene == Scene.NewMap) {
            StartCoroutine(LoadSceneCoroutine("newmap", type));
        }
    }

    public void LoadSceneNoEffeect(Scene scene) {
        ReleaseUnuseResource();
        if (scene == Scene.ChooseLevel) {
            SceneManager.LoadScene("LevelChoose");
        } else if (scene == Scene.Game) {
            SceneManager.LoadScene("Main");
        } else if (scene == Scene.Home) {
            SceneManager.LoadScene("Home");
        } else if (scene == Scene.NewMap) {
            SceneManager.LoadScene("newmap");
        }
        // The load happens synchronously, then the object is destroyed at once, just as it is
        // after the animated path.
        Destroy(gameObject);
    }

    //协程
    IEnumerator LoadSceneCoroutine(string scenename, int type) {
        if (type == 1) {
            // The canvas is created as a child of this object, so it is destroyed along with it.
            loadingLayer = Instantiate(Resources.Load<GameObject>("Perfabs/LoadingCanvasWhite"), transform).transform.Find("LoadingScreen");
        } else {
            loadingLayer = Instantiate(Resources.Load<GameObject>("Perfabs/LoadingCanvas"), transform).transform.Find("LoadingScreen");
        }
        SampleSound2D.StopAllEffect();
        // Only the black screen, type 2, plays the "loading" sound.
        if (type == 2) {
            SampleSound2D.PlayEffect("loading");
        }
        yield return new WaitForSeconds(0.5f);

        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(scenename);
        // While activation is held back, Unity's progress stops at 0.9. The check below treats
        // that point as "ready", starts the out animation, and then allows activation.
        asyncLoad.allowSceneActivation = false;
        while (!asyncLoad.isDone) {
            Debug.Log("Loading progress: " + (asyncLoad.progress * 100) + "%");
            if (asyncLoad.progress >= 0.9f) {
                Debug.Log("loading完成！");
                loadingLayer.GetComponent<Animator>().Play("LoadingScreen@Out");
                asyncLoad.allowSceneActivation = true;
                // The object waits half a second after allowing activation before destroying
                // itself, which gives the out animation time to play.
                yield return new WaitForSeconds(0.5f);
                Destroy(gameObject);
            }
            yield return null;
        }
    }

    public void ReleaseUnuseResource() {
        CandyUtils.s_lastCSTexture = null;
    }
}
