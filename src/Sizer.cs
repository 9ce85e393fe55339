/*
 * Pairs an id with a size so that sorting orders entries by size.
 */
using System;

public class Sizer : IComparable<Sizer> {
	public int id;
	public float size;

	public Sizer(int id, float size) {
		this.id = id;
		this.size = size;
	}

	public int CompareTo(Sizer other)
	{
		// Sizes are scaled by 1000 and the difference is truncated to int. For example, 1.5
		// against 1.2 gives 300, and sizes less than 0.001 apart compare equal.
		return (int)((size*1000) - (other.size*1000));
	}
}
