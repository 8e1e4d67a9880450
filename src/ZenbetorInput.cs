using System;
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

    private bool isJoystickActive;
    private Vector2 joystickValue;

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
}
