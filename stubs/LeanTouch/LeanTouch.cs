// Stand-in for the Lean Touch plug-in (Lean.Touch): finger events that the host raises.
using System;
using UnityEngine;

namespace Lean.Touch
{
    public static class LeanTouch
    {
        public static Action<LeanFinger> OnFingerDown, OnFingerSet, OnFingerUp;
    }

    public class LeanFinger
    {
        public bool IsOverGui;
        public Vector2 ScreenPosition;
        public Vector3 GetWorldPosition(float distance, Camera camera) => camera.ScreenToWorldPoint(new Vector3(ScreenPosition.x, ScreenPosition.y, distance));
    }
}
