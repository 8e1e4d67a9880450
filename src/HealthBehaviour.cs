/*
 * Tracks a character's health, kept between zero and a maximum, and adds regeneration on every
 * physics step. Each change made through CurrentHealth raises static change and ratio events
 * shared by all instances. The instance death event fires only on the set that takes health from
 * above epsilon to epsilon or below. Outside tutorial fights, each step copies the health into the
 * current round's player or enemy slot, chosen by whether the character is playable.
 */
using System;

using UnityEngine;

public class HealthBehaviour : MonoBehaviour
{
    private float currentHealth;
    private float maximumHealth;
    private float regenerationPerSecond;

    private Character character;

    public event Action OnDie = () => { };

    public static event Action<float, Character> OnHealthChange = (a, b) => { };
    public static event Action<float, Character> OnHealthRatioChange = (a, b) => { };

    public float CurrentHealth
    {
        get
        {
            return currentHealth;
        }
        internal set
        {
            var before = currentHealth;

            // The clamp uses the current maximum, so with a maximum of 100 a value of 120 is
            // stored as 100. Lowering MaximumHealth later does not re-clamp health until the next
            // set.
            currentHealth = Mathf.Clamp(value, 0f, maximumHealth);

            if (currentHealth != before)
            {
                OnHealthChange(currentHealth, GetComponent<Character>());
                OnHealthRatioChange(maximumHealth > 0 ? currentHealth / maximumHealth : 0, GetComponent<Character>());
            }

            // Raised once, on the set that brings health down to epsilon or below.
            if (currentHealth <= float.Epsilon && before > float.Epsilon)
            {
                OnDie();
            }
        }
    }

    public float CurrentHealthRatio
    {
        get
        {
            return maximumHealth > 0 ? currentHealth / maximumHealth : 0;
        }
    }

    public float MaximumHealth
    {
        get
        {
            return maximumHealth;
        }
        set
        {
            // A zero or negative maximum is stored as 0, which clamps all later health to 0 and
            // makes the ratio 0.
            maximumHealth = value > 0f ? value : 0f;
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

    private void Awake()
    {
        character = GetComponent<Character>();
    }

    private void FixedUpdate()
    {
        // A negative rate drains health. A rate of 2 with a 0.02 s step adds 0.04.
        CurrentHealth += regenerationPerSecond * Time.fixedDeltaTime;

        if(FightManager.fightType != FightType.Tutorial)
        {
            if(character.IsPlayable)
            {
                // The cast truncates, so 99.7 is recorded as 99.
                FightManager.currentRound.playerHealth = (int)CurrentHealth;
            }
            else
            {
                FightManager.currentRound.enemyHealth = (int)CurrentHealth;
            }
        }

    }

    public void AddHealth(float healthAmount)
    {
        // Negative amounts are treated as 0 here and in SubtractHealth, so neither can move health
        // the wrong way.
        CurrentHealth += healthAmount > 0 ? healthAmount : 0;
    }

    public void SetHealth(float healthAmount)
    {
        CurrentHealth = healthAmount;
    }

    public void SubtractHealth(float healthAmount)
    {
        CurrentHealth -= healthAmount > 0 ? healthAmount : 0;
    }

}
