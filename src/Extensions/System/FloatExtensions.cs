/*
 * Clamps and inclusive range checks for floats, used as extension methods.
 */
namespace Extensions.System
{
    public static class FloatExtensions
    {
        public static float ClampToPositive(this float value)
        {
            return value < 0f ? 0f : value;
        }

        public static float ClampToUnit(this float value)
        {
            // For example, 1.5 gives 1 and -0.2 gives 0; NaN fails both comparisons and comes back
            // unchanged.
            return value < 0f ? 0f : value > 1f ? 1f : value;
        }

        /// <summary>
        /// Both bounds inclusive.
        /// </summary>
        public static bool InRange(this float value, float min, float max)
        {
            return value >= min && value <= max;
        }
    }
}
