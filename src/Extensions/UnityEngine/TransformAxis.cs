/*
 * Picks one transform axis; TranslateByAxis maps X, Y and Z to right, up and forward.
 */
namespace Extensions.UnityEngine
{
    public enum TransformAxis
    {
        X,
        Y,
        Z
    }
}
