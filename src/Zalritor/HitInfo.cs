/*
 * Holds a hit's relative position and velocity, both set by the constructor.
 */
using UnityEngine;

namespace Zalritor
{
    public class HitInfo
    {
		public Vector3 relativePos;
		public Vector3 velocity;

		public HitInfo(Vector3 relativePos, Vector3 velocity)
		{
			this.relativePos = relativePos;
			this.velocity = velocity;
		}
	}
}
