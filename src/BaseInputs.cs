/*
 * Base for input sources: it turns movement, attack, block and dodge requests into events.
 * Subclasses or other components call the Send methods, and Character subscribes to the events
 * through its Inputs setter. A fighter is then driven the same way whatever produces its input.
 */
using System;
using UnityEngine;

public abstract class BaseInputs : MonoBehaviour
{
    /// <summary>
    /// Each event starts with an empty handler, so the Send methods can raise it with no
    /// subscribers and without a null check.
    /// </summary>
    public event Action<float> OnHorizontalMoveInput = (a) => { };
    public event Action<float> OnVerticalMoveInput = (a) => { };
    public event Action OnBlockStartInput = () => { };
    public event Action OnBlockEndInput = () => { };
    public event Action<ComboSystem.AttackSide, ComboSystem.AttackType> OnAttackInput = (a, b) => { };
    public event Action OnDodgeStartInput = () => { };
    public event Action OnDodgeEndInput = () => { };

    public void SendHorizontalMoveInput(float value)
    {
        OnHorizontalMoveInput(value);
    }

    public void SendVerticalMoveInput(float value)
    {
        OnVerticalMoveInput(value);
    }

    /// <summary>
    /// Side and type are passed through unchanged; Character maps them to the left or right move
    /// and to its jab, hook or uppercut info.
    /// </summary>
    public void SendAttackInput(ComboSystem.AttackSide side, ComboSystem.AttackType type)
    {
        OnAttackInput(side, type);
    }

    public void SendBlockStartInput()
    {
        OnBlockStartInput();
    }
    public void SendBlockEndInput()
    {
        OnBlockEndInput();
    }

    public void SendDodgeStartInput()
    {
        OnDodgeStartInput();
    }

    public void SendDodgeEndInput()
    {
        OnDodgeEndInput();
    }
}
