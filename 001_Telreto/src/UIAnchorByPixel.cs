using UnityEngine;

/// <summary>
/// Attaching this script to an object will anchor it to a camera.
/// </summary>

[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Anchor")]
public class UIAnchorByPixel : MonoBehaviour
{
	/// <summary>
	/// Side picks which point of the reference rect the object is pinned to. Rect y grows upward,
	/// so the Top sides use yMax and the Bottom sides use yMin.
	/// </summary>
	public enum Side
	{
		BottomLeft,
		Left,
		TopLeft,
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		Center,
	}

	public UIAnchorByPixel.Side side = UIAnchorByPixel.Side.Center;			// Which part of the screen to be anchored to
	public bool halfPixelOffset = true;										// Whether to offset the pixels by half in order to make retina screens look better
	public Vector2 relativeOffset = Vector2.zero;							// Offset relative to the anchor side
	
	public Camera uiCamera;													// Least common ancestor camera
	public UIWidget widgetContainer;										// NGUI widget container
	public UIPanel panelContainer;											// NGUI panel container
	public float depthOffset;												// Depth offset into the scene used by the anchor
	
	private bool mIsWindows;
	private Animation mAnim;
	private UIRoot mRoot;

	/// <summary>
	/// Cache the animation component.
	/// </summary>

	void Awake () { mAnim = animation; }

	/// <summary>
	/// Find the camera responsible for drawing the objects in question.
	/// </summary>

	void Start ()
	{
		mRoot = NGUITools.FindInParents<UIRoot>(gameObject);
		mIsWindows = Application.platform == RuntimePlatform.WindowsEditor ||
		Application.platform == RuntimePlatform.WindowsPlayer ||
		Application.platform == RuntimePlatform.WindowsWebPlayer;

		if (uiCamera == null) uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		// Places the object as soon as the camera is resolved, rather than waiting for the first
		// LateUpdate.
		LateUpdate();
	}

	/// <summary>
	/// Update the anchor with positions.
	/// </summary>
	
	void LateUpdate ()
	{
		// While an Animation on this object is playing, it owns the position. Anchoring resumes on
		// the first frame after it stops.
		if (mAnim != null && mAnim.enabled && mAnim.isPlaying)
			return;

		// Get the position in screen coordinates
		Rect rect = new Rect();
		bool useCamera = false;
		bool isActive = false;
		
		// Panel-based anchoring -- highest priority
		if (panelContainer != null)
		{
			// An unclipped panel anchors to the whole screen, scaled into UIRoot units and centred
			// on the panel origin. Example: manualHeight 640 on a 1280x720 screen gives a factor
			// of 0.444, so x spans about -569..569 and y spans -320..320.
			if (panelContainer.clipping == UIDrawCall.Clipping.None)
			{
				float scaleByWidth = mRoot != null ? (float)mRoot.manualHeight / Screen.height * 0.5f : 0.5f;
				rect.xMin = -Screen.width * scaleByWidth;
				rect.yMin = -Screen.height * scaleByWidth;
				rect.xMax = -rect.xMin;
				rect.yMax = -rect.yMin;
			}
			else
			{
				// clipRange holds the centre in x, y and the size in z, w. This converts it to a
				// corner-based Rect.
				Vector4 cr = panelContainer.clipRange;
				rect.x = cr.x - cr.z * 0.5f;
				rect.y = cr.y - cr.w * 0.5f;
				rect.width = cr.z;
				rect.height = cr.w;
			}
		}
		// If this object has a widget container attached
		else if (widgetContainer != null)
		{			
			Transform t = widgetContainer.cachedTransform;
			Vector3 ls = t.localScale;
			Vector3 lp = t.localPosition;
			Vector3 relativeSize = widgetContainer.relativeSize;
			Vector3 pivotOffset = widgetContainer.pivotOffset;
			pivotOffset.y--;
			
			// pivotOffset is a fraction of the widget size. Scaled by size and localScale, it
			// moves localPosition to the rect's corner.
			pivotOffset.x *= widgetContainer.relativeSize.x * ls.x;
			pivotOffset.y *= widgetContainer.relativeSize.y * ls.y;

			// An inactive container collapses to a zero-size rect at its position.
			isActive = widgetContainer.gameObject.activeInHierarchy;

			if (isActive)
			{
				rect.x = lp.x + pivotOffset.x;
				rect.y = lp.y + pivotOffset.y;
				
				rect.width = relativeSize.x * ls.x;
				rect.height = relativeSize.y * ls.y;
			}
			else
			{
				rect.x = lp.x;
				rect.y = lp.y;
				rect.width = 0f;
				rect.height = 0f;
			}
		}
		else if (uiCamera != null)
		{
			useCamera = true;
			rect = uiCamera.pixelRect;
		}
		else return;
		
		// These are centre coordinates, not half sizes. The Center side uses them unchanged.
		float halfWidth = (rect.xMin + rect.xMax) * 0.5f;
		float halfHeight = (rect.yMin + rect.yMax) * 0.5f;
		Vector3 v = new Vector3(halfWidth, halfHeight, depthOffset);

		if (side != UIAnchorByPixel.Side.Center)
		{
			// Horizontal positioning
			if (side == UIAnchorByPixel.Side.Right || side == UIAnchorByPixel.Side.TopRight || side == UIAnchorByPixel.Side.BottomRight)
			{
				v.x = rect.xMax;
			}
			else if (side == UIAnchorByPixel.Side.Top || side == UIAnchorByPixel.Side.Center || side == UIAnchorByPixel.Side.Bottom)
			{
				v.x = halfWidth;
			}
			else v.x = rect.xMin;
			
			// Vertical positioning
			if (side == UIAnchorByPixel.Side.Top || side == UIAnchorByPixel.Side.TopRight || side == UIAnchorByPixel.Side.TopLeft)
			{
				v.y = rect.yMax;
			}
			else if (side == UIAnchorByPixel.Side.Left || side == UIAnchorByPixel.Side.Center || side == UIAnchorByPixel.Side.Right)
			{
				v.y = halfHeight;
			}
			else v.y = rect.yMin;
		}
		
		// Figure out the new position
		if (isActive || uiCamera != null || panelContainer != null)
		{
			v.x += relativeOffset.x;
			v.y += relativeOffset.y;
		}

		if (useCamera)
		{
			// Rounds to whole screen pixels for orthographic cameras. The half-pixel shift applies
			// only on the Windows platforms detected in Start.
			if (uiCamera.orthographic)
			{
				v.x = Mathf.RoundToInt(v.x);
				v.y = Mathf.RoundToInt(v.y);

				if (halfPixelOffset && mIsWindows)
				{
					v.x -= 0.5f;
					v.y += 0.5f;
				}
			}

			v = uiCamera.ScreenToWorldPoint(v);
			// Only x and y follow the anchor; the object keeps its own depth. The position is
			// assigned only when it differs.
			v.z = transform.position.z;
			if (transform.position != v) transform.position = v;
		}
		else
		{
			// Panel and widget rects are in the local units of the panel, or of the widget's
			// parent. They are rounded there, then converted to world space.
			v.x = Mathf.RoundToInt(v.x);
			v.y = Mathf.RoundToInt(v.y);
			
			// If this is a panel or a container
			if (panelContainer != null)
			{
				v = panelContainer.transform.TransformPoint(v);
			}
			else if (widgetContainer != null)
			{
				// If the widget container has a parent
				Transform parent = widgetContainer.transform.parent;
				if (parent != null) v = parent.TransformPoint(v);
			}
			
			// Keep the axis values unchanged, but set the position to the calculated one
			v.z = transform.position.z;
			if (transform.position != v) transform.position = v;
		}
	}
}
