/*
 * Stores a 2D vector as a radius and an azimuth in radians. It converts from Cartesian form using
 * the magnitude and Atan2, and back using cosine and sine. The implicit operators let a
 * PolarVector2 and a Unity Vector2 stand in for each other in either direction.
 */
using System.Linq;
using UnityEngine;

namespace Extensions.Geometry
{
	public struct PolarVector2
	{
		public float radius;
		public float azimuth; //angle in radians from the vector to the x axis

		public PolarVector2(float radius, float azimuth)
		{
			this.radius = radius;
			// Wraps any azimuth into [-π, π). For 3π/2: (5π/2 % 2π) = π/2, adding 2π then taking %
			// 2π keeps π/2, and subtracting π gives -π/2. The second modulo handles negative
			// inputs, since C# % keeps the sign of the dividend.
			this.azimuth = ((azimuth + Mathf.PI) % (2 * Mathf.PI) + 2 * Mathf.PI) % (2 * Mathf.PI) - Mathf.PI;
		}

		public static PolarVector2 CartesianToPolar(Vector2 vector)
		{
			return new PolarVector2(vector.magnitude, Mathf.Atan2(vector.y, vector.x));
		}

		public static Vector2 PolarToCartesian(PolarVector2 vector)
		{
			return new Vector2(vector.radius * Mathf.Cos(vector.azimuth), vector.radius * Mathf.Sin(vector.azimuth));
		}

		public static implicit operator Vector2(PolarVector2 vector)
		{
			return PolarToCartesian(vector);
		}

		public static implicit operator PolarVector2(Vector2 vector)
		{
			return CartesianToPolar(vector);
		}

		public static readonly PolarVector2 Up = new PolarVector2(1, Mathf.PI / 2);
		public static readonly PolarVector2 Down = new PolarVector2(1, -Mathf.PI / 2);
		/// <summary>
		/// π wraps to -π in the constructor, which still points along negative x.
		/// </summary>
		public static readonly PolarVector2 Left = new PolarVector2(1, Mathf.PI);
		public static readonly PolarVector2 Right = new PolarVector2(1, 0);
		public static readonly PolarVector2 Zero = new PolarVector2(0, 0);
	}
}
