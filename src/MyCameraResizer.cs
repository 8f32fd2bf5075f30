/*
 * Adapts the scene once at start to the screen aspect against a reference ratio: the first
 * ProCamera2D target offset is always scaled, and when the resulting factor exceeds 1 the
 * boundaries, camera sizes and listed elements are scaled too.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MyCameraResizer : MonoBehaviour {


    [SerializeField] Vector2 Ratio;

    [SerializeField] List<Camera> cam;
    [SerializeField] List<RectTransform> inGameRectTransformElement;
    [SerializeField] List<Transform> inGameTransformElement;

    [SerializeField] float Coefficient = 1f;

	private void Start()
	{
        var ratio = Ratio.x / Ratio.y;
        var currentR = (float)Screen.width / Screen.height;
        // A 16:9 reference on a 4:3 screen gives 1.778 / 1.333 = 1.333 with Coefficient 1, so
        // orthographic sizes grow by a third.
        var ratioClamp = ratio / currentR;

        ratioClamp *= Coefficient;

        var proCamera = this.gameObject.GetComponent<ProCamera2D>();
        proCamera.CameraTargets[0].TargetOffset = proCamera.CameraTargets[0].TargetOffset * ratioClamp ;

        if (ratioClamp > 1)
        {
            var numericBoundaries = this.gameObject.GetComponent<ProCamera2DNumericBoundaries>();
            numericBoundaries.LeftBoundary /= ratioClamp;
            numericBoundaries.RightBoundary /= ratioClamp;

            cam.ForEach(c => c.orthographicSize *= ratioClamp);
            inGameRectTransformElement.ForEach(rt => rt.sizeDelta *= ratioClamp);
            inGameTransformElement.ForEach(t => t.localScale *= ratioClamp);
        }
    }
}
