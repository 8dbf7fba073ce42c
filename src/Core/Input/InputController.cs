using System;
using Core.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Core.Input
{
    /// <summary>
    /// A pointer press and release.
    /// </summary>
    public class PointerActionInfo
    {
        /// <summary>
        /// Screen position of the pointer at the release.
        /// </summary>
        public Vector3 currentPosition;

        /// <summary>
        /// Whether the press began over a UI element.
        /// </summary>
        public bool startedOverUI;
    }

    /// <summary>
    /// Reads the pointer each frame while enabled and raises tapped when a press is released soon and near where it began.
    /// </summary>
    public class InputController : Singleton<InputController>
    {
        /// <summary>
        /// Longest press, in unscaled seconds, that still counts as a tap.
        /// </summary>
        public float tapTime = 0.5f;

        /// <summary>
        /// Farthest the pointer may move, in pixels, between press and release of a tap.
        /// </summary>
        public float tapDrag = 20f;

        public event Action<PointerActionInfo> tapped;

        bool _pressed;
        float _pressTime;
        Vector3 _pressPosition;
        bool _pressOverUI;

        void Update()
        {
            Vector3 position = UnityEngine.Input.mousePosition;
            if (UnityEngine.Input.GetMouseButtonDown(0))
            {
                _pressed = true;
                _pressTime = Time.unscaledTime;
                _pressPosition = position;
                _pressOverUI = EventSystem.current.IsPointerOverGameObject();
            }
            if (_pressed && UnityEngine.Input.GetMouseButtonUp(0))
            {
                _pressed = false;
                if (Time.unscaledTime - _pressTime <= tapTime && Vector3.Distance(position, _pressPosition) <= tapDrag && tapped != null)
                {
                    tapped(new PointerActionInfo { currentPosition = position, startedOverUI = _pressOverUI });
                }
            }
        }
    }
}
