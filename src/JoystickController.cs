using UnityEngine;

/// <summary>
/// The on-screen stick of the fight: its handle shows the joystick value.
/// </summary>
public class JoystickController : MonoBehaviour
{
    [SerializeField]
    private ZenbetorInput zenbetorInput;
    [SerializeField]
    private RectTransform handle;
    [SerializeField]
    private float handleRange = 50f;

    private void Update()
    {
        if (zenbetorInput != null && handle != null)
        {
            handle.anchoredPosition = zenbetorInput.IsJoystickActive ? zenbetorInput.JoystickValue * handleRange : Vector2.zero;
        }
    }
}
