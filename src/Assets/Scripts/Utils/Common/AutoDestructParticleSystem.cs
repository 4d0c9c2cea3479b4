/*
 * Spawns a particle prefab under an optional parent, adds this component to it and may start it.
 * After that, each Update destroys the object once its ParticleSystem reports that it is not
 * playing. An object without a ParticleSystem never passes this check, so it is never destroyed
 * here.
 */
using UnityEngine;

/// <summary>
/// 粒子播放结束后自动销毁
/// </summary>
public class AutoDestructParticleSystem : MonoBehaviour
{
    private ParticleSystem mParticleSystem;

    public static GameObject Generate(GameObject parent, string prefabPath, bool play)
    {
        GameObject go = CandyUtils.Instantiate(prefabPath, parent != null ? parent.transform : null);
        go.AddComponent<AutoDestructParticleSystem>();
        if (play)
        {
            go.GetComponent<ParticleSystem>().Play();
        }

        return go;
    }

    void Update()
    {
        if (mParticleSystem == null)
        {
            mParticleSystem = GetComponent<ParticleSystem>();
        }

        if (mParticleSystem != null && !mParticleSystem.isPlaying)
        {
            Destroy(gameObject);
        }
    }
}
