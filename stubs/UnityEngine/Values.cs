// A plain stand-in for the Unity engine, so that the scripts in src/ run without it: the value types
// and the maths that src/ calls.
using System;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;

		public Vector2( float x, float y ) {
			this.x = x;
			this.y = y;
		}

		public static Vector2 up => new Vector2( 0, 1 );
		public static Vector2 operator -( Vector2 v ) => new Vector2( -v.x, -v.y );

		public static float Distance( Vector2 a, Vector2 b ) {
			return Vector3.Distance( a, b );
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3( float x, float y, float z ) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero => new Vector3();
		public static Vector3 operator +( Vector3 a, Vector3 b ) => new Vector3( a.x + b.x, a.y + b.y, a.z + b.z );
		public static Vector3 operator *( Vector3 v, float f ) => new Vector3( v.x * f, v.y * f, v.z * f );
		/// <summary>
		/// Compares exactly, unlike Unity, whose == counts vectors a tiny distance apart as equal.
		/// </summary>
		public static bool operator ==( Vector3 a, Vector3 b ) => a.x == b.x && a.y == b.y && a.z == b.z;
		public static bool operator !=( Vector3 a, Vector3 b ) => !( a == b );
		public static implicit operator Vector2( Vector3 v ) => new Vector2( v.x, v.y );
		public static implicit operator Vector3( Vector2 v ) => new Vector3( v.x, v.y, 0 );

		public override bool Equals( object o ) => o is Vector3 && this == (Vector3)o;
		public override int GetHashCode() => HashCode.Combine( x, y, z );

		public static float Distance( Vector3 a, Vector3 b ) {
			return (float)Math.Sqrt( ( a.x - b.x ) * ( a.x - b.x ) + ( a.y - b.y ) * ( a.y - b.y ) + ( a.z - b.z ) * ( a.z - b.z ) );
		}
	}

	public struct Quaternion {
		public Vector3 eulerAngles;

		/// <summary>
		/// Keeps the angles as given, unlike Unity, which stores a rotation and can read back
		/// other, equal angles.
		/// </summary>
		public static Quaternion Euler( Vector3 euler ) => new Quaternion { eulerAngles = euler };
	}

	public static class Mathf {
		public static float Abs( float f ) => Math.Abs( f );
	}

	public struct Rect {
		public float x, y, width, height;

		public Rect( float x, float y, float width, float height ) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public struct LayerMask {
		public int value;

		public static implicit operator int( LayerMask mask ) => mask.value;
		public static implicit operator LayerMask( int value ) => new LayerMask { value = value };
	}
}
