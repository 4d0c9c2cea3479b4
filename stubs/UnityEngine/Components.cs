// Stand-in for the Unity engine (UnityEngine): built-in components as plain data. No physics simulation,
// no animation playback, no rendering and no audio device; values set are kept and read back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // ---- 2D 物理: 只有数据 ----
    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float gravityScale { get; set; } = 1;
        public float mass { get; set; } = 1;
        public bool simulated { get; set; } = true;
        public Vector2 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        // 没有物理步进: 直接移到目标位置
        public void MovePosition(Vector2 p) => transform.position = new Vector3(p.x, p.y, transform.position.z);
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
    }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody { get; set; }
    }

    public class AnchoredJoint2D : Joint2D
    {
        public Vector2 anchor { get; set; }
        public Vector2 connectedAnchor { get; set; }
        public bool autoConfigureConnectedAnchor { get; set; } = true;
    }

    public class TargetJoint2D : Joint2D
    {
        public Vector2 anchor { get; set; }
        public Vector2 target { get; set; }
        public Vector2 reactionForce => Vector2.zero;
    }

    public class SpringJoint2D : AnchoredJoint2D
    {
        public float distance { get; set; } = 1;
        public bool autoConfigureDistance { get; set; } = true;
    }

    public class DistanceJoint2D : AnchoredJoint2D
    {
        public float distance { get; set; } = 1;
        public bool autoConfigureDistance { get; set; } = true;
        public bool maxDistanceOnly { get; set; }
    }

    public struct JointAngleLimits2D
    {
        public float min { get; set; }
        public float max { get; set; }
    }

    public class HingeJoint2D : AnchoredJoint2D
    {
        public JointAngleLimits2D limits { get; set; }
    }

    public class SurfaceEffector2D : Behaviour
    {
        public float speed { get; set; }
    }

    public struct ContactPoint2D
    {
        public Collider2D collider { get; set; }
        public float normalImpulse { get; set; }
        public float tangentImpulse { get; set; }
    }

    public class Collision2D
    {
        public GameObject gameObject { get; set; }
        public Transform transform => gameObject?.transform;
        public ContactPoint2D[] contacts { get; set; } = new ContactPoint2D[0];

        public int GetContacts(ContactPoint2D[] points)
        {
            var n = Math.Min(points.Length, contacts.Length);
            Array.Copy(contacts, points, n);
            return n;
        }
    }

    public struct LayerMask
    {
        /// <summary>
        /// Always 0 in this stub, whereas Unity returns the bits of the named layers ORed together.
        /// </summary>
        public static int GetMask(params string[] layerNames) => 0;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public Transform transform => collider?.transform;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        // 没有物理模拟: 什么也打不到
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) =>
            new RaycastHit2D();
    }

    // ---- 动画: 记录状态, 不播放, 不触发动画事件 ----
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> mBools = new Dictionary<string, bool>();
        public string CurrentState { get; private set; }
        public float speed { get; set; } = 1;

        public void Play(string stateName) => CurrentState = stateName;
        public void Play(string stateName, int layer) => CurrentState = stateName;
        public void Play(string stateName, int layer, float normalizedTime) => CurrentState = stateName;
        public void SetBool(string name, bool value) => mBools[name] = value;
        public bool GetBool(string name) => mBools.TryGetValue(name, out var v) && v;
    }

    // ---- 渲染: 只有数据 ----
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; } = new Material();
        /// <summary>
        /// Here sharedMaterial and material are the same object. In Unity, reading material gives
        /// the renderer its own copy, so changing it leaves the shared material untouched.
        /// </summary>
        public Material sharedMaterial
        {
            get => material;
            set => material = value;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class LineRenderer : Renderer
    {
        readonly List<Vector3> mPositions = new List<Vector3>();

        public int positionCount
        {
            get => mPositions.Count;
            set
            {
                while (mPositions.Count < value)
                {
                    mPositions.Add(Vector3.zero);
                }
                if (mPositions.Count > value)
                {
                    mPositions.RemoveRange(value, mPositions.Count - value);
                }
            }
        }

        public void SetPosition(int index, Vector3 position) => mPositions[index] = position;
    }

    public class MeshRenderer : Renderer
    {
        public bool receiveShadows { get; set; } = true;
    }

    public class MaterialPropertyBlock
    {
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class ParticleSystem : Component
    {
        bool mPlaying;
        /// <summary>
        /// Stays true from Play until Stop in this stub. Unity also reports false once a
        /// non-looping system has finished. As a result, an object started through
        /// AutoDestructParticleSystem.Generate is only destroyed here after Stop.
        /// </summary>
        public bool isPlaying => mPlaying;
        public void Play() => mPlaying = true;
        public void Stop() => mPlaying = false;
    }

    public enum TextureFormat
    {
        RGB24,
        RGBA32,
        ARGB32
    }

    // 空白纹理: 像素全为默认颜色
    public class Texture2D : Texture
    {
        Color[] mPixels;
        public TextureFormat format { get; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            mPixels = new Color[Math.Max(0, width * height)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                mPixels[y * width + x] = color;
            }
        }

        public Color GetPixel(int x, int y) =>
            mPixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];

        /// <summary>
        /// Takes the single pixel at (u × width, v × height), clamped to the edges, whereas Unity
        /// filters between neighbouring pixels.
        /// </summary>
        public Color GetPixelBilinear(float u, float v) => GetPixel((int)(u * width), (int)(v * height));

        // 读取当前渲染目标: 渲染器是空的, 读到的是空白
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }

        public void Apply(bool updateMipmaps)
        {
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) =>
            new RenderTexture(width, height, depthBuffer);

        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }

    // 正交相机: 屏幕点与世界点的换算 (以相机位置为中心, 高度为 2 * orthographicSize)
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (var go in Engine.AllGameObjects())
                {
                    if (go.activeInHierarchy && go.tag == "MainCamera" && go.GetComponent<Camera>() is Camera c &&
                        c.enabled)
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public float orthographicSize { get; set; } = 5;
        public RenderTexture targetTexture { get; set; }

        public void Render()
        {
        }

        float UnitsPerPixel => 2 * orthographicSize / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel,
                c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f,
                (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 p) =>
            ScreenToWorldPoint(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z));
    }

    // ---- 声音: 没有声卡; isPlaying 从 Play 到 Stop, 或非循环片段播完为止 ----
    public enum AudioRolloffMode
    {
        Logarithmic,
        Linear,
        Custom
    }

    public class AudioListener : Behaviour
    {
    }

    public class AudioSource : Behaviour
    {
        float mStartTime = -1;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float volume { get; set; } = 1;
        /// <summary>
        /// This class never reads playOnAwake. Unity starts the clip on awake when it is true and a
        /// clip is set.
        /// </summary>
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public float minDistance { get; set; } = 1;

        public bool isPlaying
        {
            get
            {
                if (mStartTime < 0 || clip == null)
                {
                    return false;
                }
                return loop || Time.time - mStartTime <= clip.length;
            }
        }

        /// <summary>
        /// Keeps counting past clip.length, even for a looping clip. Unity's time is the playback
        /// position inside the clip and wraps back to 0 on each loop.
        /// </summary>
        public float time => mStartTime < 0 ? 0 : Math.Max(0, Time.time - mStartTime);

        public void Play() => mStartTime = Time.time;
        public void PlayDelayed(float delay) => mStartTime = Time.time + delay;
        public void Stop() => mStartTime = -1;
    }
}
