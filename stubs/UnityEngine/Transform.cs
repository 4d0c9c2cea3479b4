// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform. Hierarchy with local position,
// rotation and scale; world position and rotation are worked out through the parents.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> Children = new List<Transform>();
        Transform mParent;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get => mParent;
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                var t = this;
                while (t.mParent != null)
                {
                    t = t.mParent;
                }
                return t;
            }
        }

        public int childCount => Children.Count;
        public Transform GetChild(int index) => Children[index];
        public IEnumerator GetEnumerator() => Children.ToArray().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            var pos = position;
            var rot = rotation;
            mParent?.Children.Remove(this);
            mParent = p;
            p?.Children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
        }

        public void SetAsFirstSibling()
        {
            if (mParent != null)
            {
                mParent.Children.Remove(this);
                mParent.Children.Insert(0, this);
            }
        }

        public int GetSiblingIndex() => mParent == null ? 0 : mParent.Children.IndexOf(this);

        // "a/b/c" 形式的路径查找, 包括未激活的子节点
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.Children.Find(c => c.gameObject.name == part);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        public Quaternion rotation
        {
            get => mParent == null ? localRotation : mParent.rotation * localRotation;
            set => localRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value;
        }

        public Vector3 position
        {
            get => mParent == null ? localPosition : mParent.TransformPoint(localPosition);
            set => localPosition = mParent == null ? value : mParent.InverseTransformPoint(value);
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        public Vector3 lossyScale => mParent == null ? localScale : Vector3.Scale(mParent.lossyScale, localScale);

        public Vector3 up
        {
            get => rotation * Vector3.up;
        }

        /// <summary>
        /// Scales by lossyScale axis by axis and then rotates, which can differ from Unity's full
        /// matrix when a parent is both rotated and scaled unevenly.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var local = Quaternion.Inverse(rotation) * (p - position);
            var s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
        }

        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);

        internal virtual void CopyTo(Transform other)
        {
            other.localPosition = localPosition;
            other.localRotation = localRotation;
            other.localScale = localScale;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

        // 锚点位置 (锚点在父节点中心时即本地位置)
        public Vector2 anchoredPosition
        {
            // Anchors and pivot are ignored, so this is always the local position, whereas in
            // Unity the value depends on them.
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector3 anchoredPosition3D
        {
            get => localPosition;
            set => localPosition = value;
        }

        internal override void CopyTo(Transform other)
        {
            base.CopyTo(other);
            if (other is RectTransform r)
            {
                r.sizeDelta = sizeDelta;
            }
        }
    }
}
