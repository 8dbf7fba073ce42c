// Stand-in for the Unity engine: Transform and RectTransform (hierarchy and parent TRS composition).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World }

    public class Transform : Component
    {
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        /// <summary>
        /// Read-only here; Unity's parent can also be set directly.
        /// </summary>
        public Transform parent { get => _parent; }

        public Vector3 position
        {
            get => _parent is null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent is null ? value : _parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => _parent is null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        public Vector3 lossyScale => _parent is null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
        public Vector3 forward { get => rotation * Vector3.forward; }

        public Vector3 TransformPoint(Vector3 p)
        {
            var q = localPosition + localRotation * Vector3.Scale(localScale, p);
            return _parent is null ? q : _parent.TransformPoint(q);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var q = Quaternion.Inverse(localRotation) * ((_parent is null ? p : _parent.InverseTransformPoint(p)) - localPosition);
            return new Vector3(q.x / localScale.x, q.y / localScale.y, q.z / localScale.z);
        }
        public void Translate(Vector3 translation, Space relativeTo) => position += translation;

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool was = go.activeInHierarchy;
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = p is null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
            if (was != go.activeInHierarchy) Engine.Refresh(go);
        }
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.children.Find(c => c.name == part && !c.destroyed);
                if (t is null) return null;
            }
            return t;
        }
        public void SetSiblingIndex(int index)
        {
            // A root transform is left where it is in this stub, while Unity reorders it among the
            // scene's root objects.
            if (_parent is null) return;
            _parent.children.Remove(this);
            _parent.children.Insert(Mathf.Clamp(index, 0, _parent.children.Count), this);
        }
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta = new Vector2(100, 100);
    }
}
