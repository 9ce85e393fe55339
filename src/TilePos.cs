using UnityEngine;
using System;

/// <summary>
/// Position of an object on a 2d gridpoint.  The x and z coords are at the corners of the grid, not the center.
/// It is up to you to position the TileChunk correctly
/// </summary>
[Serializable]
public class TilePos {
	public int x;
	public int z;
	public TilePos() {}
	public TilePos(int _x,int _z) {
		x = _x;
		z = _z;
	}

	public TilePos(Vector3 pos) {
		// Mathf.RoundToInt rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
		x = Mathf.RoundToInt(pos.x);
		z = Mathf.RoundToInt(pos.z);
	}

	/// <summary>
	/// Every getter returns a new instance, so mutating the result affects no other caller.
	/// </summary>
	public static TilePos zero {
		get { return new TilePos(0,0);}
	}
	public static TilePos one {
		get { return new TilePos(1,1); }
	}

	public static TilePos CubeLeft {
		get { return new TilePos(-1,0); }
	}

	public static TilePos CubeForward {
		get { return new TilePos(0,0); }
	}
	public static TilePos CubeRight {
		get { return new TilePos(1,0); }
	}
	public static TilePos CubeBack {
		get { return new TilePos(2,0); }
	}
	public static TilePos CubeUp {
		get { return new TilePos(0,1); }
	}
	public static TilePos CubeDown {
		get { return new TilePos(0,-1); }
	}

	public override bool Equals(object obj) {
		if (obj == null) {
			return false;
		}

		TilePos o = obj as TilePos;
		if (o == null) {
			return false;
		}

		// Both sides are compared as Vector2 built from the integer fields.
		return (o.v() == v());
	}

	public bool Equals(TilePos otherTilePos) {
		return this == otherTilePos;
	}

	public static bool operator ==(TilePos a, TilePos b) {
		// If both are null, or both are same instance, return true.
		if (System.Object.ReferenceEquals(a, b)) {
			return true;
		}

		// If one is null, but not both, return false.
		if (((object)a == null) || ((object)b == null)) {
			return false;
		}

		return (a.v() == b.v());
	}

	public static bool operator !=(TilePos a, TilePos b) {
		return !(a == b);
	}

	public override string ToString ()
	{
		return v().ToString();
	}

	// overide object.GetHashCode
	public override int GetHashCode() {
		// Equal positions hash alike. (1,2) and (2,1) both hash to 3, as do all mirrored pairs.
		return x ^ z;
	}

	public Vector2 v() {
		return new Vector2(x,z);
	}

	/// <summary>
	/// x and z are public and mutable, so copy before changing a shared position.
	/// </summary>
	public TilePos clone() {
		return new TilePos(x,z);
	}
}
