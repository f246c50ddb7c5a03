using UnityEngine;

/// <summary>
/// Class that controls the billboard system.
/// Should be attached to a child object; the parent's collider is used
/// for placing the billboard.
/// </summary>
public class ObjectBillboard : MonoBehaviour
{
    /// <summary>
    /// When true, the facing is computed on the first LateUpdate only and then left as is, so later
    /// camera moves do not turn the billboard.
    /// </summary>
    [SerializeField]
    private bool onlyApplyOnce = true;
    public bool OnlyApplyOnce
    {
        get
        {
            return onlyApplyOnce;
        }
        set
        {
            onlyApplyOnce = value;
        }    
    }

    /// <summary>
    /// The collider to use for sizing and positioning
    /// </summary>
    [SerializeField]
    private BoxCollider2D collisionToConsider;

    /// <summary>
    /// The camera the billboard faces.
    /// </summary>
    [SerializeField]
    private Transform cameraToConsider;

    /// <summary>
    /// Checks if this component got initialized yet
    /// </summary>
    private bool isInited = false;

    /// <summary>
    /// Type of the orientation.
    /// </summary>
    [SerializeField]
    private BillboardOrientation orientation;

    /// <summary>
    /// Type of the billboard axis.
    /// 
    /// - AXIAL_ORIGINAL: rotate only around the object's own up axis
    /// - XYZ: rotate on all axes, using the camera's up direction
    /// - otherwise: rotate on all axes, using the world up direction
    /// </summary>
    [SerializeField]
    private BillboardAxis axisMode;

    /// <summary>
    /// Checks if this component applied orientations once, and
    /// can be ignored when optional
    /// </summary>
    private bool didAppliedBillboard = false;

    /// <summary>
    /// Type of the position to attach to parent.
    /// </summary>
    [SerializeField]
    private BillboardAttachPosition attachedPosition;

    /// <summary>
    /// The height of the parent's
    /// bounding box.
    /// </summary>
    private float height;	

    // Functions ---------------------------------------------------    

    /// <summary>
    /// Does only the validating jobs.
    /// </summary>
    private void Start()
    {
        // Init is also called from Rotate, so the attach position is applied once even if
        // LateUpdate runs before Start.
        Init();
    }

    /// <summary>
    /// Does only the rotating jobs.
    /// The rotation should come after anything that moves
    /// </summary>
    private void LateUpdate()
    {
         Rotate();
    }

    /// <summary>
    /// Rotation steps for this component.
    /// </summary>
    private void Rotate()
    {
        // The isInited flag makes this a no-op after the first call.
        Init();

        // If this billboard has already ran first time
        if (onlyApplyOnce && didAppliedBillboard)
        {
            return;
        }
        // Set before computing the direction, so with onlyApplyOnce the next frame returns early.
        didAppliedBillboard = true;

        Vector3 directionToLookAt;

        // We want to watch the billborad direction based on viewport position
        if (orientation == BillboardOrientation.VIEWPORT_ORIENTED)
        {
            // Viewport mode looks along the ray from the camera through this object, so objects
            // away from the screen center turn toward the camera position rather than all sharing
            // one direction.
            var viewportPoint = cameraToConsider.camera.WorldToViewportPoint(this.transform.position);
            var ray = cameraToConsider.camera.ViewportPointToRay(viewportPoint);
            directionToLookAt = ray.direction;
        }
        // We want to watch the billboard direction based on camera's direction
        else
        {
            // Camera-direction mode gives every billboard the same facing, the camera's forward
            // vector.
            directionToLookAt = cameraToConsider.transform.rotation * Vector3.forward;
        }

        if (axisMode == BillboardAxis.AXIAL_ORIGINAL)
        {
            // Removes the component of the direction along the object's own up axis, leaving only
            // a horizontal turn; a direction parallel to that up axis leaves a zero vector here.
            Vector3 comp = directionToLookAt - (Vector3.Dot(directionToLookAt, transform.up) * transform.up);
            transform.LookAt(transform.position + comp, transform.up);
        }
        else if (axisMode == BillboardAxis.SCREEN_ALIGHNED)
        {
            // Using the camera's up keeps the billboard's roll matched to the camera.
            transform.LookAt(transform.position + directionToLookAt, cameraToConsider.transform.rotation * Vector3.up);
        }
        else
        {
            transform.LookAt(transform.position + directionToLookAt);
        }        
    }

    /// <summary>
    /// Initializes this object.
    /// </summary>
    private void Init()
    {
        if (isInited) return;
        isInited = true;

        // Check if the collision exists
        if (collisionToConsider == null)
        {
            // Requires a parent; a parent collider that is not a BoxCollider2D leaves this null
            // and the attach helpers fall back to the current position.
            collisionToConsider = this.transform.parent.collider2D as BoxCollider2D;
        }

        // Sets the height value up
        if (collisionToConsider != null)
        {
            // Scaled by the parent's y scale because the collider size is in local units; for
            // example a scale of 2 and size.y of 1.5 give a height of 3.
            height = this.transform.parent.localScale.y * collisionToConsider.size.y;
        }

        // Initializes the camera, if component hadn't attached to camera in frist step
        if (cameraToConsider == null)
        {
            cameraToConsider = Camera.mainCamera.transform;
        }

        // Align with the hierarchy
        if (attachedPosition == BillboardAttachPosition.FOOT)
        {
            // Only y is changed; x and z keep the billboard's own placement.
            transform.position = new Vector3(transform.position.x, GetFootPositionOfParent().y, transform.position.z);
        }
        else if (attachedPosition == BillboardAttachPosition.CENTER)
        {
            transform.position = new Vector3(transform.position.x, GetCenterPositionOfParent().y, transform.position.z);
        }
        else
        {
            transform.position = new Vector3(transform.position.x, GetHeadPositionOfParent().y, transform.position.z);
        }
    }

    /// <summary>
    /// Gets the position of parent's foot
    /// </summary>
    /// <returns>
    /// The foot position.
    /// </returns>
    private Vector2 GetFootPositionOfParent()
    {
        if (collisionToConsider != null)
        {
            // The collider center is added without the parent's scale, while the half height does
            // include it.
            return new Vector2(this.transform.parent.position.x, this.transform.parent.position.y) +
                      collisionToConsider.center - (height * 0.5f * Vector2.up);
        }
        // With no collider the billboard stays where it is.
        return new Vector2(transform.position.x, transform.position.y);
    }

    /// <summary>
    /// Positions at the center of parent
    /// </summary>
    /// <returns>
    /// The center
    /// </returns>
    private Vector2 GetCenterPositionOfParent()
    {
        if (collisionToConsider != null)
        {
            return new Vector2(this.transform.parent.position.x, this.transform.parent.position.y) + collisionToConsider.center;
        }
        return new Vector2(transform.position.x, transform.position.y);
    }

    /// <summary>
    /// Gets the position of parent's head
    /// </summary>
    /// <returns>
    /// The head position.
    /// </returns>
    private Vector2 GetHeadPositionOfParent()
    {
        if (collisionToConsider != null)
        {
            return new Vector2(this.transform.parent.position.x, this.transform.parent.position.y) +
                  collisionToConsider.center + (height * 0.5f * Vector2.up);
        }
        return new Vector2(transform.position.x, transform.position.y);
    }

}
