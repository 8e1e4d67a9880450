using System;
using UnityEngine;

///<summary>
///Sends signals when the stamina of a character changes (after attacks or through regeneration over time).
///</summary>
public class StaminaBehaviour : MonoBehaviour
{
    //============================================================================================================//

    public static event System.Action<float, Character> OnStaminaChange = (float a, Character b) => { };
    public static event System.Action<float, Character> OnStaminaRatioChange = (float a, Character b) => { };

    public event System.Action OnStaminaDepleted = () => { };

    //============================================================================================================//

    private float currentStamina = 0f;
    private float maximumStamina = 0f;
    private float regenerationPerSecond = 0f;

    //============================================================================================================//

    public float CurrentStamina
    {
        get
        {
            return currentStamina;
        }
        private set
        {
            float oldValue = currentStamina;
            // The value is clamped to 0..maximum, so MaximumStamina must be set first or any
            // stamina is clamped to 0.
            currentStamina = Mathf.Clamp(value, 0f, maximumStamina);

            // Change events fire only on an actual change.
            if (currentStamina != oldValue)
            {
                OnStaminaChange(currentStamina, GetComponent<Character>());
                // The ratio is 0 when the maximum is 0, which avoids dividing by zero.
                OnStaminaRatioChange(maximumStamina > 0f ? currentStamina / maximumStamina : 0f, GetComponent<Character>());
            }

            // Depletion fires on every set while stamina is at zero, including each regeneration
            // frame in Update.
            if (currentStamina <= float.Epsilon)
            {
                OnStaminaDepleted();
            }
        }
    }

    public float CurrentStaminaRatio
    {
        get
        {
            return maximumStamina > 0f ? currentStamina / maximumStamina : 0f;
        }
    }

    public float MaximumStamina
    {
        get
        {
            return maximumStamina;
        }
        set
        {
            maximumStamina = value > 0f ? value : 0f;
        }
    }

    public float RegenerationPerSecond
    {
        get
        {
            return regenerationPerSecond;
        }
        set
        {
            regenerationPerSecond = value;
        }
    }

    //============================================================================================================//

    private void Update()
    {
        // Regeneration runs every frame through the clamping setter.
        CurrentStamina += regenerationPerSecond * Time.deltaTime;
    }

    /// <summary>
    /// Adds stamina to the current amount.
    /// </summary>
    /// <param name="staminaAmount">The amount of stamina to add.</param>
    public void AddStamina(float staminaAmount)
    {
        // Negative amounts are ignored here, so this never lowers stamina.
        CurrentStamina += staminaAmount > 0f ? staminaAmount : 0f;
    }

    /// <summary>
    /// Sets new stamina amount of character, limited to the maximum stamina.
    /// </summary>
    /// <param name="staminaAmount">The new amount of stamina.</param>
    public void SetStamina(float staminaAmount)
    {
        CurrentStamina = staminaAmount;
    }

    /// <summary>
    /// Removes stamina from total amount of it.
    /// </summary>
    /// <param name="staminaAmount">The amount of stamina to remove.</param>
    public void SubtractStamina(float staminaAmount)
    {
        // Negative amounts are ignored here, so this never raises stamina.
        CurrentStamina -= staminaAmount > 0f ? staminaAmount : 0f;
    }
}
