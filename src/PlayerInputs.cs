/*
 * Turns touch gestures from zenbetorInput and held keys into BaseInputs calls for the player's
 * boxer. Taps throw jabs, swipes throw uppercuts or hooks, a double tap holds block until
 * released, and a downward swipe dodges for 0.25 s. Short ignore windows keep a gesture's closing
 * tap from adding a jab. Each frame, Update sends the joystick movement or zero and then polls the
 * keyboard, which sends again after it.
 */
using System.Collections;
using UnityEngine;

public class PlayerInputs : BaseInputs
{
    [SerializeField]
    private ZenbetorInput zenbetorInput;

    /// <summary>
    /// Counts the running ignore windows, above 0 briefly after swipes, double taps and dodges so
    /// the tap-off that ends the same gesture does not also throw a jab.
    /// </summary>
    private int ignoreTapInput;
    /// <summary>
    /// A tap or uppercut uses the side opposite this one, and hooks set it, so a left swipe's right
    /// hook makes the next tap a left jab.
    /// </summary>
    private ComboSystem.AttackSide lastSide = ComboSystem.AttackSide.Left;

    private void Awake()
    {

    }

    private void OnEnable()
    {
        zenbetorInput.OnTapOff += OnTapOff;
        zenbetorInput.OnDoubleTapOn += OnDoubleTapOn;
        zenbetorInput.OnDoubleTapOff += OnDoubleTapOff;
        zenbetorInput.OnSwipeUp += OnSwipeUp;
        zenbetorInput.OnSwipeDown += OnSwipeDown;
        zenbetorInput.OnSwipeLeft += OnSwipeLeft;
        zenbetorInput.OnSwipeRight += OnSwipeRight;
    }

    /// <summary>
    /// Removes the same seven handlers OnEnable added, so repeated enabling leaves each handler
    /// attached once.
    /// </summary>
    private void OnDisable()
    {
        zenbetorInput.OnTapOff -= OnTapOff;
        zenbetorInput.OnDoubleTapOn -= OnDoubleTapOn;
        zenbetorInput.OnDoubleTapOff -= OnDoubleTapOff;
        zenbetorInput.OnSwipeUp -= OnSwipeUp;
        zenbetorInput.OnSwipeDown -= OnSwipeDown;
        zenbetorInput.OnSwipeLeft -= OnSwipeLeft;
        zenbetorInput.OnSwipeRight -= OnSwipeRight;
        SendHorizontalMoveInput(0);
        SendVerticalMoveInput(0);
        // Switching the object off stops the ignore windows' coroutines, so none is left counted.
        ignoreTapInput = 0;
    }

    private void Update()
    {
        GetMovementInput();
        GetKeyBoardInput();
    }

    private void OnTapOff()
    {
        // With overlapping windows, a swipe at 0 s and a dodge at 0.05 s raise the count to 2. It
        // falls to 1 at 0.1 s and to 0 at 0.4 s, when taps jab again.
        if (ignoreTapInput > 0)
            return;

        if(lastSide == ComboSystem.AttackSide.Left)
        {
            SendAttackInput(ComboSystem.AttackSide.Right, ComboSystem.AttackType.Jab);
            lastSide = ComboSystem.AttackSide.Right;
        }
        else
        {
            SendAttackInput(ComboSystem.AttackSide.Left, ComboSystem.AttackType.Jab);
            lastSide = ComboSystem.AttackSide.Left;
        }

    }

    private void OnDoubleTapOff()
    {
        IgnoreTapInput(0.1f);

        SendBlockEndInput();
    }

    private void OnDoubleTapOn()
    {
        // The block stays on until OnDoubleTapOff sends its end.
        SendBlockStartInput();
    }

    private void OnSwipeUp()
    {
        IgnoreTapInput(0.1f);

        if (lastSide == ComboSystem.AttackSide.Left)
        {
            SendAttackInput(ComboSystem.AttackSide.Right, ComboSystem.AttackType.Uppercut);
            lastSide = ComboSystem.AttackSide.Right;
        }
        else
        {
            SendAttackInput(ComboSystem.AttackSide.Left, ComboSystem.AttackType.Uppercut);
            lastSide = ComboSystem.AttackSide.Left;
        }
    }

    private void OnSwipeDown()
    {
        StartCoroutine(StartDodging());
    }

    private void OnSwipeLeft()
    {
        IgnoreTapInput(0.1f);

        SendAttackInput(ComboSystem.AttackSide.Right, ComboSystem.AttackType.Hook);
        lastSide = ComboSystem.AttackSide.Right;
    }

    private void OnSwipeRight()
    {
        IgnoreTapInput(0.1f);

        SendAttackInput(ComboSystem.AttackSide.Left, ComboSystem.AttackType.Hook);
        lastSide = ComboSystem.AttackSide.Left;
    }

    private void IgnoreTapInput(float time)
    {
        StartCoroutine(StartIgnoringTapInput(time));
    }

    private IEnumerator StartDodging()
    {
        // The 0.35 s ignore window outlasts the 0.25 s dodge.
        IgnoreTapInput(0.35f);

        SendDodgeStartInput();

        yield return new WaitForSeconds(0.25f);

        SendDodgeEndInput();
    }

    private IEnumerator StartIgnoringTapInput(float time)
    {
        ignoreTapInput++;

        yield return new WaitForSeconds(time);

        ignoreTapInput--;
    }

    private void GetKeyBoardInput()
    {
        // Keys are polled with GetKey, so a held key sends its input every frame: attacks repeat
        // each frame and LeftShift starts a new dodge coroutine each frame.
        if (Input.GetKey(KeyCode.W))
        {
            SendVerticalMoveInput(1);
        }
        
        if (Input.GetKey(KeyCode.A))
        {
            SendHorizontalMoveInput(-1);
        }
        
        if (Input.GetKey(KeyCode.S))
        {
            SendVerticalMoveInput(-1);
        }
        
        if (Input.GetKey(KeyCode.D))
        {
            SendHorizontalMoveInput(1);
        }

        if (Input.GetKey(KeyCode.LeftShift))
        {
            StartCoroutine(StartDodging());
        }

        if (Input.GetKey(KeyCode.LeftControl))
        {
            SendAttackInput(ComboSystem.AttackSide.Left, ComboSystem.AttackType.Jab);
        }
        
        if(Input.GetKey(KeyCode.LeftAlt))
        {
            SendAttackInput(ComboSystem.AttackSide.Right, ComboSystem.AttackType.Jab);
        }
        
        if(Input.GetKey(KeyCode.UpArrow))
        {
            SendAttackInput(ComboSystem.AttackSide.Right, ComboSystem.AttackType.Uppercut);
        }
       
        if(Input.GetKey(KeyCode.LeftArrow))
        {
            SendAttackInput(ComboSystem.AttackSide.Left, ComboSystem.AttackType.Hook);
        }
        
        if(Input.GetKey(KeyCode.RightArrow))
        {
            SendAttackInput(ComboSystem.AttackSide.Right, ComboSystem.AttackType.Hook);
        }
    }

    private void GetMovementInput()
    {
        // With the joystick idle, zero movement is still sent each frame before the keyboard is
        // read.
        if(zenbetorInput.IsJoystickActive)
        {
            SendHorizontalMoveInput(zenbetorInput.JoystickValue.x);
            SendVerticalMoveInput(zenbetorInput.JoystickValue.y);
        }
        else
        {
            SendHorizontalMoveInput(0);
            SendVerticalMoveInput(0);
        }
    }
}
