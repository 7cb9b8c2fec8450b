/*
 * Draws scene gizmos, in edit mode too, from settings on the nearest JalroZa at or above this
 * object. Awake caches that component, and each OnDrawGizmos pass reads its distances to draw four
 * coloured frustum slices (threshold, pop, focus, depth) and a white box sized by camera
 * separation. It then draws edge lines from the origin through the focus plane to the depth plane.
 * Corner arrays are rebuilt on every pass and stored back on JalroZa. The pass needs at least four
 * child cameras on it.
 */
using UnityEngine;

namespace RenreLor
{
	[ExecuteInEditMode]
	public class RenreLorVisualAids : MonoBehaviour
	{
		private JalroZa m3d;

		private Vector3 _centerPosition;

		private void Awake()
		{
			_centerPosition.Set(0, 0, 0);
			// The lookup also checks this object itself, and the result is cached for every later
			// draw.
			m3d = GetComponentInParent<JalroZa>();
		}

		private void OnDrawGizmos() {
			if (m3d.showVisualAids)
			{
				// Drawing in this transform's space lets the origin serve as the centre;
				// localScale, not world scale, is applied.
				Gizmos.matrix = Matrix4x4.TRS(
					gameObject.transform.position,
					gameObject.transform.rotation,
					gameObject.transform.localScale
					);

				Gizmos.color = Color.red;
				// Each slice has its far plane at the setting and its near plane one thickness
				// closer, e.g. threshold 10 and thickness 0.1 give 9.9 to 10.
				Gizmos.DrawFrustum(
					_centerPosition, 
					m3d.childCameras[0].fieldOfView,
					m3d.gizmoThreshold, 
					m3d.gizmoThreshold - m3d.gizmoThickness,
					m3d.gizmoAspect
					);

				Gizmos.color = Color.yellow;
				Gizmos.DrawFrustum(
					_centerPosition,
					m3d.childCameras[0].fieldOfView,
					m3d.gizmoPop, 
					m3d.gizmoPop - m3d.gizmoThickness,
					m3d.gizmoAspect
					);

				Gizmos.color = Color.blue;
				Gizmos.DrawFrustum(
					_centerPosition,
					m3d.childCameras[0].fieldOfView, 
					m3d.gizmoFocus, 
					m3d.gizmoFocus - m3d.gizmoThickness,
					m3d.gizmoAspect
					);

				Gizmos.color = Color.magenta;
				Gizmos.DrawFrustum(
					_centerPosition,
					m3d.childCameras[0].fieldOfView, 
					m3d.gizmoDepth, 
					m3d.gizmoDepth - m3d.gizmoThickness,
					m3d.gizmoAspect
					);

				Gizmos.color = Color.white;
				// The 7:2:4 box scales with separation times scaling factor, e.g. 0.065 and 1 give
				// 0.455 by 0.13 by 0.26.
				Gizmos.DrawCube(
					_centerPosition,
					new Vector3(
						m3d.cameraSeparation * m3d.scalingFactor * 7, 
						m3d.cameraSeparation * m3d.scalingFactor * 2, 
						m3d.cameraSeparation * m3d.scalingFactor * 4)
				);

				m3d.depthCorners = new Vector3[4];
				m3d.focusCorners = new Vector3[4];

				// Corners come from the fourth child camera at the given distance, in its local
				// space, and are drawn under this object's matrix.
				m3d.childCameras[3].CalculateFrustumCorners(new Rect(0, 0, 1, 1), 
					m3d.gizmoFocus, 
					Camera.MonoOrStereoscopicEye.Mono, 
					m3d.focusCorners);

				m3d.childCameras[3].CalculateFrustumCorners(new Rect(0, 0, 1, 1), 
					m3d.gizmoDepth, 
					Camera.MonoOrStereoscopicEye.Mono, 
					m3d.depthCorners);

				for (int i = 0; i < 4; i++)
				{
					Gizmos.color = m3d.focusLine;
					Gizmos.DrawLine(_centerPosition, m3d.focusCorners[i]);
					Gizmos.color = m3d.depthLine;
					Gizmos.DrawLine(m3d.focusCorners[i], m3d.depthCorners[i]);
				}
			}
		}
	}
}
