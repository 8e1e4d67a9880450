/*
 * Extension methods for Unity vectors: angle, per-component and length clamping, swizzles into 2D,
 * 2D rotation, and projection or rejection onto a base vector. Several build on each other:
 * RotateAround on Rotate, Perpendicular on Rotate90CCW, and each RejectTo on the matching
 * ProjectTo.
 */
namespace Extensions.UnityEngine {
  using System;

  using global::UnityEngine;

  public static class VectorExtensions {
    #region Math
    /// <summary>
    /// Returns the angle in radians from the positive x axis, in the range -π to π; y is passed
    /// first, as Mathf.Atan2 expects.
    /// </summary>
    public static float Atan2(this Vector2 vector2) {
      return Mathf.Atan2(vector2.y, vector2.x);
    }

    /// <summary>
    /// When min is not below max, the bounds are treated as swapped: with min 5 and max 1, x 0
    /// becomes 1 and x 7 becomes 5.
    /// </summary>
    public static Vector2 ClampComponents(this Vector2 vector2, float min, float max) {
      if (min < max)
        return new Vector2(
            vector2.x < min ? min : vector2.x > max ? max : vector2.x,
            vector2.y < min ? min : vector2.y > max ? max : vector2.y);
      return new Vector2(
          vector2.x < max ? max : vector2.x > min ? min : vector2.x,
          vector2.y < max ? max : vector2.y > min ? min : vector2.y);
    }

    public static Vector3 ClampComponents(this Vector3 vector3, float min, float max) {
      if (min < max)
        return new Vector3(
            vector3.x < min ? min : vector3.x > max ? max : vector3.x,
            vector3.y < min ? min : vector3.y > max ? max : vector3.y,
            vector3.z < min ? min : vector3.z > max ? max : vector3.z);
      return new Vector3(
          vector3.x < max ? max : vector3.x > min ? min : vector3.x,
          vector3.y < max ? max : vector3.y > min ? min : vector3.y,
          vector3.z < max ? max : vector3.z > min ? min : vector3.z);
    }

    public static Vector2 ClampMagnitude(this Vector2 vector2, float maxMagnitude) {
      return Vector2.ClampMagnitude(vector2, maxMagnitude);
    }

    public static Vector3 ClampMagnitude(this Vector3 vector3, float maxMagnitude) {
      return Vector3.ClampMagnitude(vector3, maxMagnitude);
    }

    public static Vector2 XY(this Vector3 vector3) {
      return new Vector2(vector3.x, vector3.y);
    }

    public static Vector2 XZ(this Vector3 vector3) {
      return new Vector2(vector3.x, vector3.z);
    }

    public static Vector2 YZ(this Vector3 vector3) {
      return new Vector2(vector3.y, vector3.z);
    }

    /// <summary>
    /// The angle is in degrees and a positive value turns counter-clockwise: (1,0) rotated by 90
    /// gives about (0,1).
    /// </summary>
    public static Vector2 Rotate(this Vector2 vector, float angle) {
      var rad = Mathf.Deg2Rad * angle;
      var angleCos = Mathf.Cos(rad);
      var angleSin = Mathf.Sin(rad);

      var rotatedX = (vector.x * angleCos) - (vector.y * angleSin);
      var rotatedY = (vector.x * angleSin) + (vector.y * angleCos);

      return new Vector2(rotatedX, rotatedY);
    }

    /// <summary>
    /// Shifts so the pivot sits at the origin, rotates, then shifts back.
    /// </summary>
    public static Vector2 RotateAround(this Vector2 vector, float angleInDeg, Vector2 axisPosition) {
      return Rotate(vector - axisPosition, angleInDeg) + axisPosition;
    }

    /// <summary>
    /// (1,0) becomes (0,-1), a quarter turn clockwise.
    /// </summary>
    public static Vector2 Rotate90CW(this Vector2 vector) {
      return new Vector2(vector.y, -vector.x);
    }

    public static Vector2 Rotate90CCW(this Vector2 vector) {
      return new Vector2(-vector.y, vector.x);
    }

    public static Vector2 Perpendicular(this Vector2 vector) {
      return Rotate90CCW(vector);
    }

    /// <summary>
    /// Normalizing the base means only its direction matters, not its length. A zero base gives a
    /// zero result, so RejectTo then returns the vector unchanged.
    /// </summary>
    public static Vector2 ProjectTo(this Vector2 vector, Vector2 baseVector) {
      var v = baseVector.normalized;
      var dot = Vector2.Dot(vector, v);
      return v * dot;
    }

    public static Vector3 ProjectTo(this Vector3 vector, Vector3 baseVector) {
      var v = baseVector.normalized;
      var dot = Vector3.Dot(vector, v);
      return v * dot;
    }

    public static Vector4 ProjectTo(this Vector4 vector, Vector4 baseVector) {
      var v = baseVector.normalized;
      var dot = Vector4.Dot(vector, v);
      return v * dot;
    }

    /// <summary>
    /// Leaves the part of the vector perpendicular to the base; projection plus rejection gives
    /// back the original vector.
    /// </summary>
    public static Vector2 RejectTo(this Vector2 vector, Vector2 baseVector) {
      return vector - ProjectTo(vector, baseVector);
    }

    public static Vector3 RejectTo(this Vector3 vector, Vector3 baseVector) {
      return vector - ProjectTo(vector, baseVector);
    }

    public static Vector4 RejectTo(this Vector4 vector, Vector4 baseVector) {
      return vector - ProjectTo(vector, baseVector);
    }
    #endregion
  }
}
