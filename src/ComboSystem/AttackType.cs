/*
 * Declares AttackType in ComboSystem: jab, hook and uppercut.
 */
namespace ComboSystem
{
    public enum AttackType
    {
        Jab,
        Hook,
        Uppercut
    }
}
