/*
 * Draws a 0.3-radius wire sphere here and a line to the parent in the editor.
 */
using UnityEngine;

public class GizmoParentToEmpty : MonoBehaviour {

	public Color _color;
	
	public void OnDrawGizmos () {
		Gizmos.color = _color;
		Gizmos.DrawWireSphere(transform.position,0.3f);
		Gizmos.DrawLine(transform.parent.position,transform.position);
	}
}
