/*
 * Runs a per-frame 2D body for objects on scrolling tiles. Each Update first rebuilds the ray
 * origins from the box collider and sets the ray reach from the current speed. It then raycasts
 * against the "Tile" layer to decide ground or wall contact, applies gravity, moves by velocity,
 * and finally drifts the object left with the tile scroll while it is grounded, on a wall or
 * buoyant. Contact feeds back into speed: a landing either snaps the object onto the surface or
 * bounces it, and a wall catch blocks further XSpeed writes. Init runs lazily from Start, from the
 * speed setters and from BottomCenter, and Reset restores a still, airborne state when the object
 * is spawned or despawned. Trigger callbacks filter other objects by layer and state, then forward
 * enter, stay and exit to the ObjectActorInteractive on the same object.
 */
using UnityEngine;

public class ObjectPhysics : MonoBehaviour
{
	/////////////////////////////////

	[SerializeField]
	private bool isDebug;

	/// <summary>
	/// Set before Init's call to Reset, so Reset's own call back into Init returns at once instead
	/// of recursing.
	/// </summary>
	private bool isInited;

	[SerializeField]
	private bool isApplyingGravity = true;
	[SerializeField]
	private bool isBuoyant;

	[SerializeField]
	private bool shouldWalkAgainstTile;
	[SerializeField]
	private bool shouldNotCaughtByWall;

	[SerializeField]
	private int knockBackWeight = 0;

	[SerializeField]
	private float ySpeed = 0f;
	[SerializeField]
	private float xSpeed = 0f;

	[SerializeField]
	private bool isFollowing = false;
	[SerializeField]
	private bool isInteractingWithOthers = false;

	[SerializeField]
	private bool isOnGround = false;
	private bool isCollidedGroundPreviously = false;
	[SerializeField]
	private bool isOnWall = false;
	/// <summary>
	/// Latches true on the first wall catch and is cleared only by Reset. ProcessTileMovement uses
	/// it to start drifting walking objects once they have hit a wall.
	/// </summary>
	private bool isOnWallEver = false;

	/// <summary>
	/// Landing rebound factor. With 0.5, a fall at ySpeed -20 gives 10, which is above 5 and
	/// becomes the new upward speed. A fall at -8 gives 4, so the object is snapped onto the ground
	/// instead.
	/// </summary>
	[SerializeField]
	/// <summary>
	/// Member value between 0 ~ 1
	/// </summary>
	private float bounceCoefficient = 0f;

	private float height;
	private float width;
	private Vector2 bottomCenter;
	
	private Vector2 leftGroundRayOrigin;
	private Vector2 rightGroundRayOrigin;
	
	private Vector2 leftWallRayOrigin;
	private Vector2 rightWallRayOrigin;

	private bool isLeftOnGround = false;
	private bool isRightOnGround = false;

	/// <summary>
	/// Extra ray reach past the collider edges, recomputed every frame by SetEpsillon from speed
	/// and size.
	/// </summary>
	private float xEpsilon = 1f;
	private float yEpsilon = 1f;

	private float minYEpsilon = 1f;
	private float maxXEpsilion = 1f;
	
	private int layerMask;

	/// <summary>
	/// While grounded, the raycasts are skipped as the counter climbs to 1, 2 and 3, then run again
	/// on the fourth frame, which resets the counter to 0. Frames where the object is not grounded
	/// raycast every time.
	/// </summary>
	private int raycastIntervalForUpdate = 3;
	private int updateSinceLastRaycast = 0;
	[SerializeField]
	private Transform visualization;

	private ObjectActorInteractive actor;
	private BoxCollider2D collider2D;

	/////////////////////////////////

	public bool ShouldApplyGravity 
	{
		get { return isApplyingGravity; }
		set { isApplyingGravity = value; }
	}

	public bool IsBuoyant 
	{
		get { return isBuoyant; }
		set { isBuoyant = value; }
	}

	public bool ShouldWalkAgainstTile
	{
		get { return shouldWalkAgainstTile; }
		set { shouldWalkAgainstTile = value; }
	}

	public int KnockBackWeight
	{
		get { return knockBackWeight; }
		set { knockBackWeight = value; }
	}

	/// <summary>
	/// While grounded, only positive values are stored, so downward or zero writes are dropped but
	/// an upward launch still takes effect.
	/// </summary>
	public float YSpeed
	{
		get { return ySpeed; }
		set 
		{
			Init();

			if (isOnGround == true)
			{
				if (value > 0)
				{
					ySpeed = value;
				}
			}
			else
			{
				ySpeed = value;
			}
		}
	}

	/// <summary>
	/// Writes are dropped while the object is caught on a wall, so it keeps whatever horizontal
	/// speed it had.
	/// </summary>
	public float XSpeed
	{
		get { return xSpeed; }
		set 
		{
			Init();

			if (isOnWall == true)
			{
				return;
			}

			xSpeed = value;
		}
	}

	public bool IsFollowing
	{
		get { return isFollowing; }
		set { isFollowing = value; }
	}

	public bool IsInteractingWithOthers
	{
		get { return isInteractingWithOthers; }
		set { isInteractingWithOthers = value; }
	}
	
	public bool IsOnGround
	{
		get { return isOnGround; }
	}

	public bool IsOnWall
	{
		get { return isOnWall; }
	}

	/// <summary>
	/// True when only the right ground ray hit, meaning the left bottom corner hangs over empty
	/// space; the next property is the mirror case.
	/// </summary>
	public bool IsLeftNotOnGroundRightOnGround
	{
		get { return isLeftOnGround == false && isRightOnGround == true; }
	}
	
	public bool IsRightNotOnGroundLeftOnGround
	{
		get { return isLeftOnGround == true && isRightOnGround == false; }
	}

	public Vector2 BottomCenter
	{
		get 
		{	
			Init();
			return bottomCenter; 
		}
	}

	public Transform InterpolatedVisualization
	{
		get { return visualization; }
	}

	/////////////////////////////////

	void Start()
	{
		Init();
	}

	/// <summary>
	/// The order matters. Origins must match this frame's position before the raycasts. Contact is
	/// decided before gravity, so a grounded object is not accelerated. Movement is applied before
	/// the tile drift.
	/// </summary>
	void Update()
	{
		SetOrigins();
		SetEpsillon();
		CheckOnGroundOnWall();
		ProcessGravity();
		ProcessMovement();
		ProcessTileMovement();
	}

	void OnSpawned()
	{
		Reset();
	}
	
	void OnDespawned()
	{
		Reset();
	}

	/// <summary>
	/// Clears the contact flags and both speeds, then refits the bounds and ray origins to the
	/// current collider and position. A reused object therefore starts still and not grounded.
	/// </summary>
	private void Reset()
	{
		Init();

		isCollidedGroundPreviously = false;
		isOnWallEver = false;
		isOnGround = false;
		isOnWall = false;
		isLeftOnGround = false;
		isRightOnGround = false;
		xSpeed = 0;
		ySpeed = 0;
		RecalcBounds();
		SetOrigins();
	}
	
	public void Init()
	{
		if (isInited == true)
		{
			return;
		}

		isInited = true;

		// NameToLayer gives a layer index; shifting 1 by it makes the single-bit mask the raycasts
		// filter on.
		layerMask = LayerMask.NameToLayer("Tile");
		layerMask = 1 << layerMask;

		actor = gameObject.GetComponent<ObjectActorInteractive>();
		collider2D = gameObject.GetComponent<BoxCollider2D>();

		Reset();
	}

	/// <summary>
	/// A walker that is alive and has never been caught by a wall keeps its own x motion and skips
	/// the drift. Objects with shouldNotCaughtByWall never drift here. Everything else drifts with
	/// the tiles only while grounded, on a wall or buoyant, so objects in the air keep their world
	/// x.
	/// </summary>
	private void ProcessTileMovement()
	{
		if (shouldWalkAgainstTile == true && isOnWallEver == false && actor != null && actor.IsDying == false)
		{
			return;
		}

		if (shouldNotCaughtByWall == true)
		{
			return;
		}

		if (isOnGround == true || isOnWall == true || isBuoyant == true)
		{		
			transform.position -= new Vector3(TileController.Instance.TileResultSpeed * Time.deltaTime, 0, 0);
		}
	}

	/// <summary>
	/// Moves by velocity times frame time, then clamps the object at the abyss height. Following
	/// objects are lifted to y 100 instead of resting there.
	/// </summary>
	private void ProcessMovement()
	{
		transform.position += new Vector3(xSpeed, ySpeed, 0) * Time.deltaTime;

		if (transform.position.y <= PhysicsController.Instance.AbyssHeight)
		{
			transform.position = new Vector3(transform.position.x, PhysicsController.Instance.AbyssHeight, transform.position.z);

			if (isFollowing == true)
			{
				transform.position = new Vector3(transform.position.x, 100f, transform.position.z);
			}
		}

	}
		
	/// <summary>
	/// Accelerates by the shared gravity constant only while not grounded. Once grounded, a
	/// downward speed is zeroed. Buoyant or gravity-free objects return before any change; for all
	/// others, speed is cleared at or below the abyss height.
	/// </summary>
	protected virtual void ProcessGravity()
	{
		if (isBuoyant == true)
		{
			return;
		}

		if (isApplyingGravity == false)
		{
			return;
		}

		if (isOnGround == false)
		{
			ySpeed += PhysicsController.Instance.GravityContant * Time.deltaTime;
		}
		else
		{
			if (ySpeed < 0)
			{
				ySpeed = 0;
			}
		}
		
		if (transform.position.y <= PhysicsController.Instance.AbyssHeight)
		{
			ySpeed = 0;
		}
	}

	/// <summary>
	/// Skipped for buoyant or gravity-free objects. A wall catch is sticky: once isOnWall is set
	/// this method returns early, so only Reset clears it. A rising object is marked as not
	/// grounded without any raycast.
	/// </summary>
	private void CheckOnGroundOnWall()
	{
		if (isApplyingGravity == false || isBuoyant == true)
		{
			return;
		}

		if (isOnWall == true)
		{
			return;
		}

		if (ySpeed > 0)
		{   
			isOnGround = false;

			if (actor != null)
			{
				actor.OnFloating();
			}

			return;
		}

		if (isOnGround == true && updateSinceLastRaycast < raycastIntervalForUpdate)
		{
			updateSinceLastRaycast++;
			return;
		}
		
		updateSinceLastRaycast = 0;
	
		bool checkingValueWall = false;
		bool checkingValueGround = false;
		RaycastHit2D hitInfo;

		bool originalOnGround = isOnGround;
		Vector2 speedModifyWall = Vector2.zero;
		Vector2 speedModifyGround = Vector2.zero;

		isLeftOnGround = false;
		isRightOnGround = false;

		// Casts down from the top-right corner through the body, reaching yEpsilon below the
		// bottom. Height minus hit distance is the vertical correction: with height 2, a hit at
		// 1.8 gives +0.2 (lift out of the ground), and a hit at 2.3 gives -0.3 (drop onto the
		// ground).
		hitInfo = Physics2D.Raycast(rightGroundRayOrigin, Vector2.up * -1f, height + yEpsilon, layerMask);	
		if (hitInfo.transform != null)
		{
			speedModifyGround = Vector2.up * (height - Vector2.Distance(rightGroundRayOrigin, hitInfo.point));
			isRightOnGround = true;
		}

		// A right hit keeps the right correction; the left ray then only sets the left flag.
		if (isRightOnGround == false)		
		{
			hitInfo = Physics2D.Raycast(leftGroundRayOrigin, Vector2.up * -1f, height + yEpsilon, layerMask);
			if (hitInfo.transform != null)
			{
				speedModifyGround = Vector2.up * (height - Vector2.Distance(leftGroundRayOrigin, hitInfo.point));
				isLeftOnGround = true;
			}
		}
		else
		{
			isLeftOnGround = Physics2D.Raycast(leftGroundRayOrigin, Vector2.up * -1f, height + yEpsilon, layerMask).transform != null;
		}


		if (isLeftOnGround == true || isRightOnGround == true)
		{			
			checkingValueGround = true;
		}
		else
		{
			checkingValueGround = false;
		}

		// Casts right from the bottom-left corner across the whole width plus xEpsilon. The hit
		// turns into a leftward push: with width 1, a hit at 0.8 shifts the object by -0.2.
		if (checkingValueGround == false && isFollowing == false)
		{
			// if no sprites on the ground, check right walkable wall first to 
			hitInfo = Physics2D.Raycast(rightWallRayOrigin, Vector2.right, Mathf.Abs(width + xEpsilon), layerMask);
			if (hitInfo.transform != null)
			{
				speedModifyWall -= Vector2.right * (width - Vector2.Distance(rightWallRayOrigin, hitInfo.point));
				checkingValueWall = true;
			}
			else
			{
				checkingValueWall = false;
			}
		}

		if (checkingValueGround == true && checkingValueWall == true)
		{
			if (Mathf.Abs(speedModifyGround.y) < yEpsilon)
			{
				if (isDebug == true)
				{
					Debug.Log("a");
				}
				isOnWall = false;

				if (shouldNotCaughtByWall == false)
				{
					isOnGround = true;
					
					if (ySpeed < 0)
					{
						float checkingSpeed = bounceCoefficient * ySpeed * -1f;
						if (checkingSpeed <= 5f)
						{
							transform.position += new Vector3(speedModifyGround.x, speedModifyGround.y, 0);
						}
						else
						{
							ySpeed = checkingSpeed;
						}
					}
			
					if (ySpeed < 0)
					{
						ySpeed = 0;
					}
				
				}
			}
			else
			{
				if (isDebug == true)
				{
					Debug.Log("b" + Mathf.Abs(speedModifyGround.y) + "," + yEpsilon);
				}
				isOnGround = false;

				if (shouldNotCaughtByWall == false)
				{
					isOnWall = true;
					isOnWallEver = true;

					transform.position += new Vector3(speedModifyWall.x, speedModifyWall.y, 0);
				}
			}


		}
		else if (checkingValueGround == true && checkingValueWall == false)
		{
			if (isDebug == true)
			{
				Debug.Log("c");
			}
			isOnWall = false;

			if (shouldNotCaughtByWall == false)
			{
				isOnGround = true;
				
				if (ySpeed < 0)
				{
					float checkingSpeed = bounceCoefficient * ySpeed * -1f;
					if (checkingSpeed <= 5f)
					{
						transform.position += new Vector3(speedModifyGround.x, speedModifyGround.y, 0);
					}
					else
					{
						ySpeed = checkingSpeed;
					}
				}
		
				if (ySpeed < 0)
				{
					ySpeed = 0;
				}
		
			}
		}
		else if (checkingValueGround == false && checkingValueWall == true)
		{
			if (isDebug == true)
			{
				Debug.Log("d");
			}
			isOnGround = false;
			if (shouldNotCaughtByWall == false)
			{
				isOnWall = true;
				isOnWallEver = true;
				transform.position += new Vector3(speedModifyWall.x, speedModifyWall.y, 0);
			}
		}
		else if (checkingValueGround == false && checkingValueWall == false)
		{
			if (isDebug == true)
			{
				Debug.Log("e");
			}
			isOnGround = false;
			isOnWall = false;
		}

		// Fires only on the change from not grounded to grounded.
		if (isOnWall == false && originalOnGround !=  isOnGround && isOnGround == true)
		{
			if (actor != null)
			{
				actor.OnLanding();
			}

			// ↑ 방향 중력이면, 강제 가속도를 생성하여 다시 올려보낸다.
			if (ySpeed > 0)	
			{
				isOnGround = false;
			}
			// ↓ 방향 중력은 X 가속도를 0
			else
			{
				xSpeed = 0;
			}
		}
		
		// Runs on every raycasting frame while the object touches neither ground nor wall, so
		// OnFloating repeats rather than firing once.
		if (isOnWall == false && isOnGround == false && actor != null)
		{
			actor.OnFloating();
		}
	}
	
	/// <summary>
	/// Forwards an entering object only when this actor is not dying, not following and
	/// interacting. The other object must be in the interactable layers, carry an ObjectActor that
	/// is not dying, and have an ObjectPhysics that is not following.
	/// </summary>
	private void OnTriggerEnter2D(Collider2D collider)
	{
		if (actor != null && actor.IsDying == true)
		{
			return;
		}

		if (isFollowing == true)
		{
			return;
		}

		if (isInteractingWithOthers == false)
		{
			return;
		}

		int layer = 1 << collider.gameObject.layer;	

		if ((layer & actor.LayerMaskInteractable.value) > 0)
		{
			ObjectActor otherActor = collider.gameObject.GetComponent<ObjectActor>();
	
			if (otherActor != null && actor != null)
			{
				if (otherActor.IsDying == true)
				{
					return;
				}

				ObjectPhysics otherObjectPhysics = otherActor.GetComponent<ObjectPhysics>();
				if (otherObjectPhysics == null || otherObjectPhysics.IsFollowing == true)
				{
					return;
				}

				actor.OnOtherEntering(otherActor);
			}
		}
	}

	/// <summary>
	/// Same filter as entering, forwarded on each frame of overlap.
	/// </summary>
	private void OnTriggerStay2D(Collider2D collider)
	{
		if (actor != null && actor.IsDying == true)
		{
			return;
		}

		if (isFollowing == true)
		{
			return;
		}

		if (isInteractingWithOthers == false)
		{
			return;
		}

		int layer = 1 << collider.gameObject.layer;	

		if ((layer & actor.LayerMaskInteractable.value) > 0)
		{
			ObjectActor otherActor = collider.gameObject.GetComponent<ObjectActor>();
			
			if (otherActor != null && actor != null)
			{
				if (otherActor.IsDying == true)
				{
					return;
				}
				
				ObjectPhysics otherObjectPhysics = otherActor.GetComponent<ObjectPhysics>();
				if (otherObjectPhysics == null || otherObjectPhysics.IsFollowing == true)
				{
					return;
				}

				actor.OnOtherStaying(otherActor);	
			}
		}
	}

	/// <summary>
	/// Same filter again, forwarded when the overlap ends.
	/// </summary>
	private void OnTriggerExit2D(Collider2D collider)
	{
		if (actor != null && actor.IsDying == true)
		{
			return;
		}

		if (isFollowing == true)
		{
			return;
		}

		if (isInteractingWithOthers == false)
		{
			return;
		}

		int layer = 1 << collider.gameObject.layer;	
		
		if ((layer & actor.LayerMaskInteractable.value) > 0)
		{
			ObjectActor otherActor = collider.gameObject.GetComponent<ObjectActor>();
			
			if (otherActor != null && actor != null)
			{
				if (otherActor.IsDying == true)
				{
					return;
				}

				ObjectPhysics otherObjectPhysics = otherActor.GetComponent<ObjectPhysics>();
				if (otherObjectPhysics == null || otherObjectPhysics.IsFollowing == true)
				{
					return;
				}

				actor.OnOtherExiting(otherActor);			
			}
		}
	}

	/// <summary>
	/// Right alignment centres the box at half its width, so it spans from the pivot to the right.
	/// Bounds and origins are then refreshed so the rays match the new box.
	/// </summary>
	public void SetCollisionBound(Vector2 valueToUse, bool isRightAlign)
	{
		BoxCollider2D checkingCollider = collider2D;
		checkingCollider.size = valueToUse;
		if (isRightAlign == true)
		{
			checkingCollider.center = new Vector2(valueToUse.x / 2f, 0);
		}
		else
		{
			checkingCollider.center = Vector2.zero;
		}

		RecalcBounds();
		SetOrigins();
	}

	/// <summary>
	/// Uses only this transform's local scale, so a parent's scale is not part of the width or
	/// height.
	/// </summary>
	private void RecalcBounds()
	{
		width = transform.localScale.x * collider2D.size.x;
		height = transform.localScale.y * collider2D.size.y;
	}

	/// <summary>
	/// Ground rays start at the top corners so they cast down through the whole body. The "right"
	/// wall ray starts at the bottom-left corner and casts right across the body.
	/// </summary>
	private void SetOrigins()
	{
		bottomCenter = new Vector2(transform.position.x, transform.position.y) + collider2D.center - height * .5f * (Vector2.up);

		rightGroundRayOrigin = bottomCenter + Vector2.right * (width * .5f) + Vector2.up * height;
		leftGroundRayOrigin = bottomCenter - Vector2.right * (width * .5f) + Vector2.up * height;
		
		rightWallRayOrigin = bottomCenter - Vector2.right * (width * .5f);
		leftWallRayOrigin = bottomCenter + Vector2.right * (width * .5f);
	}

	/// <summary>
	/// xEpsilon is the smaller of (tile speed plus xSpeed) times frame time and a quarter of the
	/// width. yEpsilon is the larger of the distance fallen this frame and a quarter of the height.
	/// With height 2, ySpeed -60 and a frame time of 0.016, the reach is max(0.96, 0.5) = 0.96, so
	/// a fast fall cannot pass through the ground.
	/// </summary>
	private void SetEpsillon()
	{
		maxXEpsilion = transform.localScale.x * collider2D.size.x / 4;
		minYEpsilon = transform.localScale.y * collider2D.size.y / 4;

		xEpsilon = Mathf.Min((TileController.Instance.TileResultSpeed + xSpeed) * Time.deltaTime, maxXEpsilion);
		yEpsilon = Mathf.Max(-1 * (ySpeed * Time.deltaTime), minYEpsilon);
	}
}
