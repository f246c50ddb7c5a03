// Stand-in for Unity's Transform: local position, rotation and scale under a parent, the world values
// worked out through the parents, the list of children, and Find by child path.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;

		Vector3 ownLocalPosition;
		Quaternion ownLocalRotation = Quaternion.identity;
		Vector3 ownLocalScale = Vector3.one;

		public Vector3 localPosition { get { return ownLocalPosition; } set { ownLocalPosition = value; } }

		public Quaternion localRotation { get { return ownLocalRotation; } set { ownLocalRotation = value; } }

		public Vector3 localScale { get { return ownLocalScale; } set { ownLocalScale = value; } }

		internal Transform() { }

		/// <summary>Setting the parent keeps the world position, rotation and (roughly) scale, as Unity does.</summary>
		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (ReferenceEquals(newParent, parentTransform)) return;
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			bool wasRunning = gameObject.IsRunning;
			if ((object)parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = newParent;
			if ((object)newParent != null)
			{
				newParent.children.Add(this);
				if (newParent.gameObject.isAsset && !gameObject.isAsset) PlayerLoop.MakeAsset(gameObject);
			}
			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
				Vector3 parentScale = (object)newParent == null ? Vector3.one : newParent.lossyScale;
				localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
			}
			PlayerLoop.ActiveStateChanged(gameObject, wasRunning);
		}

		/// <summary>For Instantiate: hangs a fresh copy under its parent, keeping the local values.</summary>
		internal void AttachCopy(Transform newParent)
		{
			parentTransform = newParent;
			if ((object)newParent != null) newParent.children.Add(this);
		}

		static float Divide(float value, float by) { return by == 0f ? value : value / by; }

		public Transform root
		{
			get
			{
				Transform current = this;
				while ((object)current.parentTransform != null) current = current.parentTransform;
				return current;
			}
		}

		public Vector3 position
		{
			get { return (object)parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = (object)parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = (object)parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			// Multiplies the scales component by component, so a rotated parent with uneven scale
			// gives other values than Unity, which derives lossyScale from the world matrix.
			get { return (object)parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
		}

		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 result = localPosition + localRotation * Vector3.Scale(localScale, point);
			return (object)parentTransform == null ? result : parentTransform.TransformPoint(result);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 local = (object)parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
			local = Quaternion.Inverse(localRotation) * (local - localPosition);
			return new Vector3(Divide(local.x, localScale.x), Divide(local.y, localScale.y), Divide(local.z, localScale.z));
		}

		public void Rotate(Vector3 eulerAngles) { localRotation = localRotation * Quaternion.Euler(eulerAngles); }

		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }

		public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }

		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 direction = worldPosition - position;
			if (direction.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(direction, worldUp);
		}

		public int childCount { get { return children.Count; } }

		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException; Unity throws its
		/// own UnityException.
		/// </summary>
		public Transform GetChild(int index) { return children[index]; }

		/// <summary>A child by name, or a descendant by path "a/b/c".</summary>
		public Transform Find(string name)
		{
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				Transform found = null;
				foreach (Transform child in current.children)
					if (child.name == part) { found = child; break; }
				if ((object)found == null) return null;
				current = found;
			}
			return current;
		}

		/// <summary>Enumerates a copy of the children list, so the loop may reparent or destroy them.</summary>
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}
}
