/*
 * Turns raw touches into fight gestures. Update follows each finger by its fingerId in touchInfos.
 * Begin decides at touch-down whether the finger takes the joystick or starts a double tap. End
 * decides at release whether it frees the stick, ends the double tap, counts as a tap or is a
 * swipe in one of four directions. Only one touch at a time, the first inside the lower left zone,
 * drives the stick, and lastTapTime links a tap's release to the next touch-down.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Touch gestures of the fight: joystick zone, taps, double taps and swipes.
/// </summary>
public class ZenbetorInput : MonoBehaviour
{
    /// <summary>
    /// While false, touches in the joystick zone are not taken as joystick input.
    /// </summary>
    public static bool IsJoystickZoneEnabled = true;

    /// <summary>
    /// Fires on release of a short touch that was neither the stick nor a double tap, and opens the
    /// double-tap window.
    /// </summary>
    public event Action OnTapOff = () => { };
    /// <summary>
    /// Fires when a finger lands within doubleTapTime of the last tap's release; OnDoubleTapOff
    /// fires when that finger lifts.
    /// </summary>
    public event Action OnDoubleTapOn = () => { };
    public event Action OnDoubleTapOff = () => { };
    public event Action OnSwipeUp = () => { };
    public event Action OnSwipeDown = () => { };
    public event Action OnSwipeLeft = () => { };
    public event Action OnSwipeRight = () => { };

    /// <summary>
    /// Zone and distances are fractions of the screen: the zone is the lower left corner, the stick
    /// radius and the shortest swipe are measured in screen heights.
    /// </summary>
    [SerializeField]
    private Vector2 joystickZone = new Vector2(0.3f, 0.5f);
    [SerializeField]
    private float joystickRadius = 0.1f;
    [SerializeField]
    private float swipeDistance = 0.06f;
    [SerializeField]
    private float doubleTapTime = 0.3f;

    private bool isJoystickActive;
    private Vector2 joystickValue;
    private int joystickTouchId = -1;
    private int doubleTapTouchId = -1;
    /// <summary>
    /// MinValue keeps the first touch out of the double-tap window; after a double tap it is reset,
    /// so a third touch does not start another.
    /// </summary>
    private float lastTapTime = float.MinValue;
    private readonly Dictionary<int, TouchInfo> touchInfos = new Dictionary<int, TouchInfo>();

    public bool IsJoystickActive
    {
        get { return isJoystickActive; }
    }

    /// <summary>
    /// Joystick direction, magnitude at most 1.
    /// </summary>
    public Vector2 JoystickValue
    {
        get { return joystickValue; }
    }

    private void OnDisable()
    {
        touchInfos.Clear();
        joystickTouchId = doubleTapTouchId = -1;
        ReleaseJoystick();
    }

    private void Update()
    {
        // Turning the zone off mid-drag zeroes the stick at once, but the finger still counts as
        // the stick touch until it lifts.
        if (isJoystickActive && !IsJoystickZoneEnabled)
        {
            ReleaseJoystick();
        }

        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);
            TouchInfo info;
            if (touch.phase == TouchPhase.Began)
            {
                info = touchInfos[touch.fingerId] = new TouchInfo { touchId = touch.fingerId, startPixelPosition = touch.position };
                Begin(info);
            }
            else if (!touchInfos.TryGetValue(touch.fingerId, out info))
            {
                // Fingers that were already down when tracking began have no entry and are
                // skipped.
                continue;
            }

            info.endPixelPosition = touch.position;
            if (info.touchId == joystickTouchId && isJoystickActive)
            {
                // Example: on a screen 1080 pixels high with radius 0.1, a 54-pixel drag to the
                // right gives (0.5, 0), and a 216-pixel drag is clamped to length 1.
                var stick = (info.endPixelPosition - info.startPixelPosition) / (joystickRadius * Screen.height);
                joystickValue = stick.magnitude > 1f ? stick.normalized : stick;
            }

            if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
            {
                touchInfos.Remove(touch.fingerId);
                End(info);
            }
        }
    }

    private void Begin(TouchInfo info)
    {
        Vector2 position = info.startPixelPosition;
        if (IsJoystickZoneEnabled && !isJoystickActive && position.x < joystickZone.x * Screen.width && position.y < joystickZone.y * Screen.height)
        {
            joystickTouchId = info.touchId;
            isJoystickActive = true;
        }
        else if (Time.time - lastTapTime <= doubleTapTime)
        {
            // The second touch of a double tap blocks for as long as it is held.
            doubleTapTouchId = info.touchId;
            lastTapTime = float.MinValue;
            OnDoubleTapOn();
        }
    }

    private void End(TouchInfo info)
    {
        if (info.touchId == joystickTouchId)
        {
            joystickTouchId = -1;
            ReleaseJoystick();
            return;
        }

        if (info.touchId == doubleTapTouchId)
        {
            doubleTapTouchId = -1;
            OnDoubleTapOff();
            return;
        }

        if (info.TouchPixelDistance < swipeDistance * Screen.height)
        {
            lastTapTime = Time.time;
            OnTapOff();
            return;
        }

        float angle = info.TouchAngleDegrees;
        // An angle of exactly 45 degrees counts as right, and exactly 135 as left.
        if (angle > 45f && angle < 135f)
            OnSwipeUp();
        else if (angle < -45f && angle > -135f)
            OnSwipeDown();
        else if (Mathf.Abs(angle) <= 45f)
            OnSwipeRight();
        else
            OnSwipeLeft();
    }

    private void ReleaseJoystick()
    {
        isJoystickActive = false;
        joystickValue = Vector2.zero;
    }
}
