// Stand-in for the Unity engine's Transform and RectTransform (not the real engine): the object tree
// and positions. World position = parent's position + local position scaled by the parent's scale;
// rotation does not move children.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 _euler;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 localEulerAngles
        {
            get => new Vector3(Deg(_euler.x), Deg(_euler.y), Deg(_euler.z));
            set => _euler = value;
        }

        public Vector3 eulerAngles
        {
            // World angles add the parents' angles axis by axis, which matches Unity only for
            // turns about a single axis; Unity composes the rotations.
            get => _parent is null ? localEulerAngles : localEulerAngles + _parent.eulerAngles;
            set => localEulerAngles = _parent is null ? value : value - _parent.eulerAngles;
        }

        public Vector3 position
        {
            get => _parent is null ? localPosition : _parent.position + Mul(_parent.lossyScale, localPosition);
            set => localPosition = _parent is null ? value : Div(value - _parent.position, _parent.lossyScale);
        }

        public Vector3 lossyScale => _parent is null ? localScale : Mul(_parent.lossyScale, localScale);

        public Transform parent
        {
            get => _parent;
            set => SetParent(value);
        }

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            if (ReferenceEquals(parent, _parent))
                return;
            Vector3 pos = position, scale = lossyScale, euler = eulerAngles;
            bool wasActive = gameObject.activeInHierarchy;
            _parent?.children.Remove(this);
            _parent = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                localScale = _parent is null ? scale : Div(scale, _parent.lossyScale);
                eulerAngles = euler;
            }
            if (!wasActive && gameObject.activeInHierarchy)
                FrameDriver.Activate(gameObject);
            else if (wasActive && !gameObject.activeInHierarchy)
                FrameDriver.Deactivate(gameObject);
        }

        public int childCount => children.Count;
        public bool IsChildOf(Transform parent) => this == parent || (_parent != null && _parent.IsChildOf(parent));
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// A root object gives index 0, and SetAsLastSibling leaves it where it is; Unity orders
        /// root objects within their scene.
        /// </summary>
        public int GetSiblingIndex() => _parent is null ? 0 : _parent.children.IndexOf(this);

        public void SetAsLastSibling()
        {
            if (_parent is null)
                return;
            _parent.children.Remove(this);
            _parent.children.Add(this);
        }

        // Finds a descendant by path of child names, "a/b/c"; inactive children too.
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
                t = t?.children.Find(c => c.name == part);
            return t;
        }

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        static float Deg(float a) => (a % 360 + 360) % 360;
    }

    public sealed class RectTransform : Transform
    {
        // The local x, y.
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector2 sizeDelta { get; set; }
    }
}
