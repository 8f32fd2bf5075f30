/*
 * Draws a wire sphere of configurable colour and size at this object.
 */
using UnityEngine;

public class GizmoPoint : MonoBehaviour {
	public Color _color = Color.white;

	public float _size = 0.3f;

	public void OnDrawGizmos () {
		Gizmos.color = _color;
		Gizmos.DrawWireSphere(transform.position,_size);
	}
}
