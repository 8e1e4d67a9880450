namespace Extensions.System
{
    public static class IntExtensions
    {
        /// <summary>
        /// Both bounds inclusive: 12.ClampTo(0, 10) is 10.
        /// </summary>
        public static int ClampTo(this int value, int min, int max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static int ClampToPositive(this int value)
        {
            return value < 0 ? 0 : value;
        }

        public static float ToFloat(this int value)
        {
            return value;
        }

        /// <summary>
        /// Modulo that never goes negative: (-1).Mod(5) is 4, so stepping back from 0 wraps to the end.
        /// </summary>
        public static int Mod(this int value, int modulus)
        {
            int result = value % modulus;
            return result < 0 ? result + modulus : result;
        }

        /// <summary>
        /// Both bounds inclusive.
        /// </summary>
        public static bool InRange(this int value, int min, int max)
        {
            return value >= min && value <= max;
        }
    }
}
