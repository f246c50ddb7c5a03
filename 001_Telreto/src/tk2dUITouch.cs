/*
 * A value type holding one touch's phase, finger id, position, movement and time, built either
 * from a Unity Touch or from explicit values.
 */
using UnityEngine;

public struct tk2dUITouch
{
    /// <summary>
    /// The finger id reserved for a mouse pointer touch.
    /// </summary>
    public const int MOUSE_POINTER_FINGER_ID = 9999;

	/// <summary>
	/// Calling this() assigns the auto-property backing fields first, which the struct constructor
	/// needs before any property setter can run.
	/// </summary>
	public tk2dUITouch(TouchPhase _phase, int _fingerId, Vector2 _position, Vector2 _deltaPosition, float _deltaTime) : this() {
		this.phase = _phase;
		this.fingerId = _fingerId;
		this.position = _position;
		this.deltaPosition = _deltaPosition;
		this.deltaTime = _deltaTime;
	}
	
	public tk2dUITouch(Touch touch) : this() {
		this.phase = touch.phase;
		this.fingerId = touch.fingerId;
		this.position = touch.position;
		this.deltaPosition = touch.deltaPosition;
		this.deltaTime = touch.deltaTime;		
	}
	
	/// <summary>
	/// Private setters keep each value fixed after construction.
	/// </summary>
	public TouchPhase phase { get; private set; }
	public int fingerId { get; private set; }
	public Vector2 position { get; private set; }
	public Vector2 deltaPosition { get; private set; }
	public float deltaTime { get; private set; }

	/// <summary>
	/// Joins the fields with commas, for example "Began,3,(10.0, 20.0),(0.0, 0.0),0.016".
	/// </summary>
	public override string ToString ()
	{
		return this.phase.ToString() + "," + this.fingerId + "," + this.position + "," + this.deltaPosition + "," + this.deltaTime;
	}	
}
