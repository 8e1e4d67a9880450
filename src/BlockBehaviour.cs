/*
 * Scales incoming damage down by a serialized absorb percentage between 0 and 100.
 */
using UnityEngine;

public class BlockBehaviour : MonoBehaviour
{
    [SerializeField]
    [Range(0f, 100f)]
    private float absorbDamagePercentage = 0f;

    //============================================================================================================//

    public float Block(float damage)
    {
        // For example, 40 damage with 25% absorbed returns 40 × 0.75 = 30, and 100% absorbed
        // returns 0.
        return damage * ((100f - absorbDamagePercentage) * 0.01f);
    }
}
