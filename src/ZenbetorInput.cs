using System;
using System.Collections.Generic;
using Extensions.Geometry;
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

    public event Action OnTapOff = () => { };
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
    private float lastTapTime = float.MinValue;
    private readonly Dictionary<int, TouchInfo> touchInfos = new Dictionary<int, TouchInfo>();

    private class TouchInfo
    {
        public Vector2 startPosition;
        public Vector2 position;
        public bool isJoystick;
        public bool isDoubleTap;

        public PolarVector2 Movement
        {
            get { return PolarVector2.CartesianToPolar(position - startPosition); }
        }
    }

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
        ReleaseJoystick();
    }

    private void Update()
    {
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
                info = touchInfos[touch.fingerId] = Begin(touch.position);
            }
            else if (!touchInfos.TryGetValue(touch.fingerId, out info))
            {
                continue;
            }

            info.position = touch.position;
            if (info.isJoystick && isJoystickActive)
            {
                var stick = (info.position - info.startPosition) / (joystickRadius * Screen.height);
                joystickValue = stick.magnitude > 1f ? stick.normalized : stick;
            }

            if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
            {
                touchInfos.Remove(touch.fingerId);
                End(info);
            }
        }
    }

    private TouchInfo Begin(Vector2 position)
    {
        var info = new TouchInfo { startPosition = position, position = position };
        if (IsJoystickZoneEnabled && !isJoystickActive && position.x < joystickZone.x * Screen.width && position.y < joystickZone.y * Screen.height)
        {
            info.isJoystick = isJoystickActive = true;
        }
        else if (Time.time - lastTapTime <= doubleTapTime)
        {
            // The second touch of a double tap blocks for as long as it is held.
            info.isDoubleTap = true;
            lastTapTime = float.MinValue;
            OnDoubleTapOn();
        }
        return info;
    }

    private void End(TouchInfo info)
    {
        if (info.isJoystick)
        {
            ReleaseJoystick();
            return;
        }

        if (info.isDoubleTap)
        {
            OnDoubleTapOff();
            return;
        }

        var movement = info.Movement;
        if (movement.radius < swipeDistance * Screen.height)
        {
            lastTapTime = Time.time;
            OnTapOff();
            return;
        }

        float angle = movement.azimuth * Mathf.Rad2Deg;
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
