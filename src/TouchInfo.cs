using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TouchInfo
{
	public int touchId; // touch identifier
	public Vector2 startPixelPosition; // screen position when the touch began
	public Vector2 endPixelPosition; // current screen position

	public float TouchAngle { get { return Mathf.Atan2 (endPixelPosition.y - startPixelPosition.y, endPixelPosition.x - startPixelPosition.x); } }

	/// <summary>
	/// From -180 to 180 degrees: start (0,0) to end (10,10) is 45° over about
	/// 14.14 pixels.
	/// </summary>
	public float TouchAngleDegrees { get { return Mathf.Rad2Deg * Mathf.Atan2 (endPixelPosition.y - startPixelPosition.y, endPixelPosition.x - startPixelPosition.x); } }

	public float TouchPixelDistance { get { return Vector2.Distance (startPixelPosition, endPixelPosition); } }
}
