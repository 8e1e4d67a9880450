/*
 * Declares AttackSide in ComboSystem, naming the two sides: left and right.
 */
namespace ComboSystem
{
    public enum AttackSide
    {
        Left,
        Right
    }
}
