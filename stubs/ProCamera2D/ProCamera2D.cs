// Stand-in for the Pro Camera 2D plug-in (Com.LuisPedroFonseca.ProCamera2D): data only; the game's Follow moves the camera.
using System.Collections.Generic;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public class ProCamera2D : MonoBehaviour
    {
        public List<CameraTarget> CameraTargets = new List<CameraTarget>();
    }

    public class CameraTarget
    {
        public Vector2 TargetOffset;
    }

    public class ProCamera2DNumericBoundaries : MonoBehaviour
    {
        public float LeftBoundary, RightBoundary;
    }
}
