// Stand-in for UnityEngine's Mathf: float math helpers, with a gradient (Perlin) noise in [0, 1].
using System;

namespace UnityEngine {
	public static class Mathf {
		public const float PI = (float)Math.PI;
		public const float Infinity = float.PositiveInfinity;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public static readonly float Epsilon = float.Epsilon;

		public static float Sin(float f) => (float)Math.Sin(f);
		public static float Cos(float f) => (float)Math.Cos(f);
		public static float Acos(float f) => (float)Math.Acos(f);
		public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
		public static float Sqrt(float f) => (float)Math.Sqrt(f);
		public static float Pow(float f, float p) => (float)Math.Pow(f, p);
		public static float Abs(float f) => Math.Abs(f);
		public static int Abs(int i) => Math.Abs(i);
		public static float Min(float a, float b) => a < b ? a : b;
		public static int Min(int a, int b) => a < b ? a : b;
		public static float Max(float a, float b) => a > b ? a : b;
		public static int Max(int a, int b) => a > b ? a : b;
		public static float Floor(float f) => (float)Math.Floor(f);
		public static float Round(float f) => (float)Math.Round(f);
		public static int FloorToInt(float f) => (int)Math.Floor(f);
		public static int CeilToInt(float f) => (int)Math.Ceiling(f);
		// Halves go to the even number, as in Unity.
		public static int RoundToInt(float f) => (int)Math.Round(f);
		// Unity's Sign gives 1 for 0.
		public static float Sign(float f) => f >= 0 ? 1 : -1;
		public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
		public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
		public static float Clamp01(float v) => v < 0 ? 0 : v > 1 ? 1 : v;
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
		public static float MoveTowards(float current, float target, float maxDelta) =>
			Math.Abs(target - current) <= maxDelta ? target : current + Sign(target - current) * maxDelta;
		public static float Repeat(float t, float length) => Clamp(t - Floor(t / length) * length, 0, length);

		// Gradient noise on a fixed shuffled lattice; 0.5 at lattice points.
		static readonly int[] perm = MakePerm();
		static int[] MakePerm() {
			var rnd = new System.Random(1234);
			int[] p = new int[512];
			for (int i = 0; i < 256; i++) p[i] = i;
			for (int i = 255; i > 0; i--) { int j = rnd.Next(i + 1); (p[i], p[j]) = (p[j], p[i]); }
			for (int i = 0; i < 256; i++) p[256 + i] = p[i];
			return p;
		}
		static double Grad(int h, double x, double y) {
			switch (h & 7) {
				case 0: return x + y; case 1: return x - y; case 2: return -x + y; case 3: return -x - y;
				case 4: return x; case 5: return -x; case 6: return y; default: return -y;
			}
		}
		static double Fade(double t) => t * t * t * (t * (t * 6 - 15) + 10);
		/// <summary>
		/// The values come from this stub's own seeded lattice, so they differ from Unity's at the
		/// same point. They are also clamped to [0, 1], which Unity's noise can slightly leave.
		/// </summary>
		public static float PerlinNoise(float x, float y) {
			double fx = Math.Floor(x), fy = Math.Floor(y);
			int xi = (int)((long)fx & 255), yi = (int)((long)fy & 255);
			double dx = x - fx, dy = y - fy, u = Fade(dx), v = Fade(dy);
			int a = perm[xi] + yi, b = perm[xi + 1] + yi;
			double n0 = Grad(perm[a], dx, dy) + u * (Grad(perm[b], dx - 1, dy) - Grad(perm[a], dx, dy));
			double n1 = Grad(perm[a + 1], dx, dy - 1) + u * (Grad(perm[b + 1], dx - 1, dy - 1) - Grad(perm[a + 1], dx, dy - 1));
			double n = n0 + v * (n1 - n0);
			return Clamp01((float)(0.5 + n * 0.5));
		}
	}
}
