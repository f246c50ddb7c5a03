/*
 * Keeps a HUD element positioned over a target object that is drawn by another camera. Each
 * LateUpdate, the target's world position goes to screen space through the camera that culls the
 * target's layer. It then comes back to world space through the camera that culls this object's
 * own layer. Both cameras are found by scanning Camera.allCameras and are cached after the first
 * match.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class HUD : MonoBehaviour
	{
		[SerializeField] protected GameObject targetObject;
		/// <summary>
		/// Cached camera for targetObject's layer. It is reset only by a rescan when a new target
		/// is assigned.
		/// </summary>
		private Camera _targetObjectCamera;
		private Camera _renderCamera;

		public GameObject TargetObject
		{
			set
			{
				// Assigning the same target again skips the camera rescan.
				if (targetObject != value) {
					targetObject = value;
					FindTargetObjectRenderCamera();
				}
			}

			get
			{
				return targetObject;
			}
		}

		protected Camera targetObjectCamera
		{
			get
			{
				if (targetObject == null) {
					Debug.LogWarning("Null refrenced target object");
					return null;
				} else if (_targetObjectCamera == null) {
					FindTargetObjectRenderCamera();
				}

				return _targetObjectCamera;
			}
		}

		protected Camera renderCamera
		{
			get {
				// If no camera matches, this stays null and the scan repeats on every access.
				if (_renderCamera == null) {
					// find camera which culled with specified layer as source object
					Camera[] cameras = Camera.allCameras;
					// The loop does not stop at a match, so the last matching camera in the list
					// is the one kept.
					foreach (Camera camera in cameras) {
						int layer = 1 << gameObject.layer;
						if ((camera.cullingMask & layer) != 0) {
							_renderCamera = camera;
						}
					}
				}
				return _renderCamera;
			}
		}

		/// <summary>
		/// Expects targetObject to be non-null, since its layer is read. The first camera whose
		/// culling mask includes that layer wins. If none matches, the previous cached camera is
		/// left as it was.
		/// </summary>
		void FindTargetObjectRenderCamera()
		{
			Camera[] cameras = Camera.allCameras;
			foreach (Camera camera in cameras) {
				int layer = 1 << targetObject.layer;
				if ((camera.cullingMask & layer) != 0) {
					_targetObjectCamera = camera;
					return;
				}
			}
			Debug.LogWarning("Can Not Found HUD target object render camera");
		}

		protected bool TryGetTargetObjectScreenPosition(out Vector3 outScreenPosition)
		{
			outScreenPosition = Vector3.zero;
			if (targetObject == null) {
				return false;
			}
			outScreenPosition = targetObjectCamera.WorldToScreenPoint(targetObject.transform.position);
			return true;
		}

		/// <summary>
		/// LateUpdate runs after all Update calls, so the target's movement for this frame is
		/// already applied.
		/// </summary>
		protected virtual void LateUpdate()
		{
			ApplyPosition();
		}

		protected virtual void ApplyPosition()
		{
			if (targetObject != null) {
				Vector3 targetObjectScreenPosition;
				if (TryGetTargetObjectScreenPosition(out targetObjectScreenPosition)) {
					// The z that WorldToScreenPoint returns is the target's distance from its own
					// camera. That distance is used here as the depth for the unprojection and
					// then replaced.
					Vector3 worldPosition = renderCamera.ScreenToWorldPoint(targetObjectScreenPosition);
					Transform trans = transform;
					// Keeping the HUD's own z preserves its depth and draw order under the render
					// camera.
					worldPosition.z = trans.position.z;
					trans.position = worldPosition;
				}
			}
		}
		
		/// <summary>
		/// Same mapping as ApplyPosition, but only x follows the target; y and z stay where they
		/// are.
		/// </summary>
		protected void ApplyPositionX ()
		{
			if (targetObject != null) {
				Vector3 targetObjectScreenPosition;
				if (TryGetTargetObjectScreenPosition(out targetObjectScreenPosition)) {
					Vector3 worldPosition = renderCamera.ScreenToWorldPoint(targetObjectScreenPosition);
					Transform trans = transform;
					worldPosition.y = trans.position.y;
					worldPosition.z = trans.position.z;
					trans.position = worldPosition;
				}
			}
		}

	}
}
