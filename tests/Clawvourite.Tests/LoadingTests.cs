/*
 * Loads each scene through Loading without an effect and checks the active scene, the release of
 * the stored texture and the removal of the loading object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LoadingTests
{
    [Fact]
    public void LoadSceneNoEffectActivatesSceneAndRemovesLoadingObject()
    {
        TestGame.Reset();
        var scenes = new[]
        {
            (Loading.Scene.Home, "Home"),
            (Loading.Scene.ChooseLevel, "LevelChoose"),
            (Loading.Scene.Game, "Main"),
        };
        foreach (var (scene, name) in scenes)
        {
            // A fresh texture is set on each pass, so the null check below shows that this load
            // cleared it.
            CandyUtils.s_lastCSTexture = new Texture2D(8, 8);
            var loading = Loading.Instance;
            loading.LoadSceneNoEffeect(scene);
            Assert.Equal(name, SceneManager.GetActiveScene().name);
            Assert.Null(CandyUtils.s_lastCSTexture);

            TestGame.Frames(1);
            // Unity's == reports the destroyed component as null after one frame.
            Assert.True(loading == null);
            Assert.Null(GameObject.Find("(singleton)Loading"));
        }
    }
}
