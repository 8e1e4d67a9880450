/*
 * Return copies of a Color with a new alpha; Color is a struct, so the original keeps its alpha.
 */
namespace Extensions.UnityEngine
{
    using global::UnityEngine;

    public static class ColorExtensions
    {
        public static Color Opaque(this Color color)
        {
            return WithAlpha(color, 1f);
        }

        public static Color WithAlpha(this Color color, float alpha)
        {
            return new Color(color.r, color.g, color.b, alpha);
        }
    }
}
