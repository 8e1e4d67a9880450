using UnityEngine;

/// <summary>
/// The on-screen stick of the fight, shown and hidden with the joystick zone.
/// </summary>
public class JoystickController : MonoBehaviour
{
}
