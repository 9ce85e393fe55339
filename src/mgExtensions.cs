/*
 * Stateless static helpers, mostly extensions on Unity types: converting Vector3 to and from the
 * serializable Vec3 that replay State records, reading web request results, formatting numbers,
 * querying children and nearby objects, and drawing random values.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

// Extension and helper methods shared by the game's scripts.
public static class mgExtensions {
	/// <summary>
	/// Plain float fields so State can serialize; ToVec3 and ToVector3 copy field by field.
	/// </summary>
	[System.Serializable]
	public struct Vec3 {
		public float x, y, z;
		public Vector3 ToVector3() { return new Vector3(x, y, z); }
	}

	public static Vec3 ToVec3(Vector3 v) { return new Vec3 { x = v.x, y = v.y, z = v.z }; }

	public static string text(this UnityWebRequest www) { return www.downloadHandler.text; }
	public static string text(this WWW www) { return System.Text.Encoding.UTF8.GetString(www.bytes); }
	public static bool hasError(this UnityWebRequest www) { return www.error != null; }
	public static bool hasError(this WWW www) { return www.error != null; }
	public static bool isFinished(this WWW www) { return www.isDone; }

	/// <summary>
	/// "#,0" groups thousands with the current culture's separator, so 1234567 prints "1,234,567"
	/// under English cultures.
	/// </summary>
	public static string Commas(this int num) { return num.ToString("#,0"); }

	public static void DestroyChildren(this Transform tf) {
		// Object.Destroy acts after the current frame, so every child stays enumerable and still
		// counted until then.
		foreach (Transform child in tf) {
			Object.Destroy(child.gameObject);
		}
	}

	public static List<GameObject> GetAllChildren(this Transform tf) {
		List<GameObject> children = new List<GameObject>();
		foreach (Transform child in tf) {
			children.Add(child.gameObject);
		}
		return children;
	}
	public static List<GameObject> GetAllChildren(GameObject obj) { return obj.transform.GetAllChildren(); }

	public static GameObject getClosestGameObj(this Vector3 pos, List<GameObject> objs) {
		// Squared distances sort like distances; an empty list gives null and ties keep list
		// order.
		return objs.OrderBy(o => (o.transform.position - pos).sqrMagnitude).FirstOrDefault();
	}

	public static List<GameObject> getObjsWithinRadius(this Vector3 pos, List<GameObject> objs, float radius) {
		return objs.Where(o => Vector3.Distance(o.transform.position, pos) <= radius).ToList();
	}

	public static void match(this Transform tf, Transform other) {
		tf.position = other.position;
		tf.rotation = other.rotation;
	}

	// A new object standing where tf stands, kept when tf moves on.
	public static Transform Copy(this Transform tf) {
		Transform copy = new GameObject(tf.name + "_copy").transform;
		copy.match(tf);
		return copy;
	}

	public static T GetComponentInParents<T>(this Transform tf) where T : Component {
		return tf.GetComponentInParent<T>();
	}

	public static Vector3 newY(this Vector3 v, float y) { return new Vector3(v.x, y, v.z); }
	public static Vector3 ClampY0(this Vector3 v) { return new Vector3(v.x, 0, v.z); }

	// A random vector within sc of v on each axis.
	public static Vector3 rnd(Vector3 v, float sc) {
		// Each axis gets its own factor in [-sc, sc]: v (2, 0, 4), sc 0.5 gives x in [-1, 1], y 0,
		// z in [-2, 2].
		return new Vector3(v.x * Random.Range(-sc, sc), v.y * Random.Range(-sc, sc), v.z * Random.Range(-sc, sc));
	}

	// A random int in [min, max) other than exclude, when there is another.
	public static int rndExclude(int exclude, int min, int max) {
		if (exclude < min || exclude >= max) {
			return Random.Range(min, max);
		}
		if (max - min < 2) {
			return min;
		}
		// Draws one fewer value, shifting those at or above exclude: exclude 3 in [0, 5) gives 0,
		// 1, 2 or 4.
		int n = Random.Range(min, max - 1);
		return n >= exclude ? n + 1 : n;
	}
}
