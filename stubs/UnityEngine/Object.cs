// Stand-in for the Unity engine (UnityEngine): the object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour). Plain: no editor, no serialization; Unity messages are found by name and sent by Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool mDestroyed;
        string mName = "";

        public string name
        {
            get => mName;
            set => mName = value;
        }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.mDestroyed;

        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) =>
            IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static Object Instantiate(Object original) => Instantiate(original, null);

        public static Object Instantiate(Object original, Transform parent)
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var go = original as GameObject ?? (original as Component)?.gameObject;
            // Only GameObjects and components get through here, and any other Object, such as a
            // ScriptableObject, throws in this stub, whereas Unity can instantiate any
            // UnityEngine.Object.
            if (go == null)
            {
                throw new ArgumentException("Only GameObjects and components can be instantiated here.");
            }
            var clone = go.Clone(parent);
            clone.name = go.name + "(Clone)";
            clone.ActivateTree();
            if (original is Component c)
            {
                return clone.GetComponent(c.GetType());
            }
            return clone;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            (T)Instantiate((Object)original, parent);

        public static void Destroy(Object obj) => Destroy(obj, 0);

        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj))
            {
                Engine.ScheduleDestroy(obj, t);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj))
            {
                Engine.DestroyNow(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.mKeepOnLoad = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type)
        {
            foreach (var go in Engine.AllGameObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    return go;
                }
                var c = go.GetComponent(type);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.AllGameObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.GetComponents<T>()).ToArray();
        }
    }

    static class RuntimeHelpers
    {
        public static int GetHashCode(object o) => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> mComponents = new List<Component>();
        internal bool mActiveSelf = true;
        internal bool mKeepOnLoad;
        internal string mScene;
        Transform mTransform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string name, bool rect)
        {
            this.name = name;
            mScene = Engine.ActiveSceneName;
            mTransform = rect ? new RectTransform() : new Transform();
            mTransform.Attach(this);
            mComponents.Add(mTransform);
            Engine.Register(this);
        }

        public Transform transform => mTransform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted and compared here; Unity rejects a tag that is not defined in its
        /// tag list, both when tag is set and in CompareTag.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => mActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (mDestroyed)
                {
                    return false;
                }
                for (var t = mTransform; t != null; t = t.parent)
                {
                    if (!t.gameObject.mActiveSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (mActiveSelf == value)
            {
                return;
            }
            var before = SubtreeBehaviours().Where(b => b.isActiveAndEnabled).ToList();
            mActiveSelf = value;
            if (value)
            {
                ActivateTree();
            }
            else
            {
                foreach (var b in before)
                {
                    Engine.StopCoroutines(b);
                    Engine.Send(b, "OnDisable");
                }
            }
        }

        // 激活后: 还没 Awake 的执行 Awake, 然后 OnEnable
        internal void ActivateTree()
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (var b in SubtreeBehaviours().ToList())
            {
                if (!b.gameObject.activeInHierarchy || b.mDestroyed)
                {
                    continue;
                }
                if (!b.mAwoken)
                {
                    b.mAwoken = true;
                    Engine.Send(b, "Awake");
                }
                if (b.enabled && !b.mDestroyed && b.gameObject.activeInHierarchy)
                {
                    Engine.Send(b, "OnEnable");
                }
            }
        }

        internal IEnumerable<Behaviour> SubtreeBehaviours()
        {
            foreach (var c in mComponents.ToList())
            {
                if (c is Behaviour b)
                {
                    yield return b;
                }
            }
            foreach (var child in mTransform.Children.ToList())
            {
                foreach (var b in child.gameObject.SubtreeBehaviours())
                {
                    yield return b;
                }
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (!(mTransform is RectTransform))
                {
                    SwapToRectTransform();
                }
                return mTransform;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var need in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (need == typeof(RectTransform) && !(mTransform is RectTransform))
                    {
                        SwapToRectTransform();
                    }
                    else if (need != null && !need.IsAbstract && GetComponent(need) == null)
                    {
                        AddComponent(need);
                    }
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            mComponents.Add(c);
            if (c is Behaviour b)
            {
                Engine.Register(b);
                if (activeInHierarchy)
                {
                    b.mAwoken = true;
                    Engine.Send(b, "Awake");
                    if (b.enabled && !b.mDestroyed && activeInHierarchy)
                    {
                        Engine.Send(b, "OnEnable");
                    }
                }
            }
            return c;
        }

        // UI 组件要求 RectTransform: 换掉原来的 Transform, 保留层级和位置
        void SwapToRectTransform()
        {
            var old = mTransform;
            var rect = new RectTransform();
            rect.Attach(this);
            old.CopyTo(rect);
            var p = old.parent;
            var index = old.GetSiblingIndex();
            foreach (var child in old.Children.ToArray())
            {
                child.SetParent(rect, false);
            }
            old.SetParent(null, false);
            if (p != null)
            {
                rect.SetParent(p, false);
                p.Children.Remove(rect);
                p.Children.Insert(index, rect);
            }
            mComponents[mComponents.IndexOf(old)] = rect;
            mTransform = rect;
            old.mDestroyed = true;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) =>
            mComponents.FirstOrDefault(c => !c.mDestroyed && type.IsInstanceOfType(c));

        public T[] GetComponents<T>() =>
            mComponents.Where(c => !c.mDestroyed && c is T).Cast<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            result.AddRange(go.GetComponents<T>());
            foreach (var child in go.mTransform.Children)
            {
                Collect(child.gameObject, includeInactive, result);
            }
        }

        public T GetComponentInParent<T>()
        {
            // This walk also checks inactive ancestors and inactive objects; Unity's
            // GetComponentInParent without includeInactive skips components on inactive
            // GameObjects.
            for (var t = mTransform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null);

        public void SendMessage(string methodName, object value)
        {
            foreach (var b in mComponents.OfType<MonoBehaviour>().ToList())
            {
                Engine.SendWithArg(b, methodName, value);
            }
        }

        public static GameObject Find(string name)
        {
            var root = name.StartsWith("/");
            var parts = name.TrimStart('/').Split('/');
            foreach (var go in Engine.AllGameObjects())
            {
                if (go.name != parts[0] || !go.activeInHierarchy || (root && go.transform.parent != null))
                {
                    continue;
                }
                var t = parts.Length == 1 ? go.transform : go.transform.Find(string.Join("/", parts.Skip(1)));
                if (t != null && t.gameObject.activeInHierarchy)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        /// <summary>
        /// A tag that is not defined just gives an empty array here, while Unity throws for it.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.AllGameObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();

        // 复制整棵树, 组件的字段值一并复制 (引用同树内对象的字段指向副本)
        internal GameObject Clone(Transform parent)
        {
            var map = new Dictionary<object, object>();
            var clone = CloneTree(map);
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component src && !(src is Transform))
                {
                    CopyFields(src, (Component)pair.Value, map);
                }
            }
            if (parent != null)
            {
                clone.transform.SetParent(parent, false);
            }
            return clone;
        }

        GameObject CloneTree(Dictionary<object, object> map)
        {
            var go = new GameObject(name, mTransform is RectTransform);
            go.mActiveSelf = false;
            go.tag = tag;
            map[this] = go;
            map[mTransform] = go.mTransform;
            mTransform.CopyTo(go.mTransform);
            foreach (var c in mComponents)
            {
                if (c is Transform || c.mDestroyed)
                {
                    continue;
                }
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(go);
                go.mComponents.Add(copy);
                if (copy is Behaviour b)
                {
                    Engine.Register(b);
                }
                map[c] = copy;
            }
            foreach (var child in mTransform.Children)
            {
                var childCopy = child.gameObject.CloneTree(map);
                childCopy.mTransform.SetParent(go.mTransform, false);
                childCopy.mActiveSelf = child.gameObject.mActiveSelf;
            }
            go.mActiveSelf = mActiveSelf;
            return go;
        }

        // 游戏脚本只复制 public 字段 (Unity 序列化的那些), 引擎组件复制全部数据;
        // 指向同一棵树内对象的引用改指副本, 数组和列表复制一份
        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            var own = src.GetType().Assembly != typeof(Component).Assembly;
            for (var t = src.GetType(); t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                              BindingFlags.DeclaredOnly))
                {
                    // For game scripts this copies every public field, even one marked
                    // NonSerialized, and never a private field, even one marked SerializeField,
                    // whereas a Unity clone follows its serialization rules for both cases.
                    if (!own || f.IsPublic)
                    {
                        f.SetValue(dst, CopyValue(f.GetValue(src), map));
                    }
                }
            }
            if (src is Behaviour b)
            {
                ((Behaviour)dst).mEnabled = b.mEnabled;
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null)
            {
                return null;
            }
            if (map.TryGetValue(v, out var mapped))
            {
                return mapped;
            }
            if (v is Array array)
            {
                var copy = (Array)array.Clone();
                for (var i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(CopyValue(copy.GetValue(i), map), i);
                }
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (var item in list)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            return v;
        }
    }

    public class Component : Object
    {
        GameObject mGameObject;

        internal virtual void Attach(GameObject go)
        {
            mGameObject = go;
        }

        public GameObject gameObject => mGameObject;
        public Transform transform => mGameObject?.transform;

        public new string name
        {
            get => mGameObject != null ? mGameObject.name : base.name;
            set
            {
                if (mGameObject != null)
                {
                    mGameObject.name = value;
                }
                else
                {
                    base.name = value;
                }
            }
        }

        public string tag
        {
            get => mGameObject.tag;
            set => mGameObject.tag = value;
        }

        public bool CompareTag(string t) => mGameObject.tag == t;
        public T GetComponent<T>() => mGameObject.GetComponent<T>();
        public Component GetComponent(Type type) => mGameObject.GetComponent(type);
        public T[] GetComponents<T>() => mGameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => mGameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => mGameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => mGameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => mGameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => mGameObject.GetComponentInParent<T>();
        public void SendMessage(string methodName) => mGameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => mGameObject.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        internal bool mAwoken;
        internal bool mStarted;
        internal bool mEnabled = true;

        public bool enabled
        {
            get => mEnabled;
            set
            {
                if (mEnabled == value)
                {
                    return;
                }
                mEnabled = value;
                if (gameObject != null && gameObject.activeInHierarchy && mAwoken)
                {
                    Engine.Send(this, value ? "OnEnable" : "OnDisable");
                }
            }
        }

        public bool isActiveAndEnabled => mEnabled && !mDestroyed && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);


        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1);

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.AddInvoke(this, methodName, time, repeatRate);

        public void CancelInvoke() => Engine.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }

        public RequireComponent(Type requiredComponent, Type requiredComponent2)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
        }

        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
            m_Type2 = requiredComponent3;
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        /// <summary>
        /// itemName is ignored here; in Unity it names the entry that is added to the component's
        /// context menu in the Inspector, which is an editor feature this stub lacks.
        /// </summary>
        public ContextMenu(string itemName)
        {
        }
    }

    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
