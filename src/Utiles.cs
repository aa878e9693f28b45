using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Small helpers shared by the game's scripts.
/// </summary>
public static class Utiles {

	/// <summary>
	/// The number that ends the active scene's name: "Level3" gives 3, "Final14" gives 14, and a
	/// name without one, such as "MainMenu", gives 0.
	/// </summary>
	public static int GetLevelNum() {
		string sceneName = SceneManager.GetActiveScene().name;
		if (sceneName == null) {
			return 0;
		}
		int start = sceneName.Length;
		while (start > 0 && char.IsDigit(sceneName[start - 1])) {
			start--;
		}
		if (start == sceneName.Length) {
			return 0;
		}
		return int.Parse(sceneName.Substring(start));
	}

	/// <summary>
	/// Euler angles from 0..360 to -180..180, so 350 reads as -10.
	/// </summary>
	public static Vector3 Angle180(Vector3 angles) {
		angles.x = Angle180(angles.x);
		angles.y = Angle180(angles.y);
		angles.z = Angle180(angles.z);
		return angles;
	}

	static float Angle180(float angle) {
		angle %= 360f;
		if (angle > 180f) {
			angle -= 360f;
		} else if (angle < -180f) {
			angle += 360f;
		}
		return angle;
	}

	/// <summary>
	/// Per frame: ChangeMultipleMaterialAndAlpha holds this logic.
	/// </summary>
	public static Color MoveColorTowards(Color from, Color to, float time) {
		return ChangeMultipleMaterialAndAlpha.MoveColorTowards(from, to, time);
	}

	/// <summary>
	/// The same step over delta seconds instead of one frame, for callers that step less often
	/// than every frame: each channel moves delta/time.
	/// </summary>
	public static Color MoveColorTowards(Color from, Color to, float time, float delta) {
		Color c = from;
		float ct = delta / time;
		c.r = Mathf.MoveTowards(from.r, to.r, ct);
		c.g = Mathf.MoveTowards(from.g, to.g, ct);
		c.b = Mathf.MoveTowards(from.b, to.b, ct);
		c.a = Mathf.MoveTowards(from.a, to.a, ct);
		return c;
	}

	/// <summary>
	/// Where segment a1-a2 crosses segment b1-b2; float.MinValue in x (and y) when they do not
	/// cross, parallel ones included.
	/// </summary>
	public static Vector2 IntersectLine2(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2) {
		Vector2 a = a2 - a1;
		Vector2 b = b2 - b1;
		float d = a.x * b.y - a.y * b.x;
		if (d == 0) {
			return new Vector2(float.MinValue, float.MinValue);
		}
		Vector2 c = b1 - a1;
		// Fractions along each segment; both must lie in 0..1 for the segments to meet.
		float t = (c.x * b.y - c.y * b.x) / d;
		float u = (c.x * a.y - c.y * a.x) / d;
		if (t < 0 || t > 1 || u < 0 || u > 1) {
			return new Vector2(float.MinValue, float.MinValue);
		}
		return a1 + a * t;
	}

	public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta) {
		return Vector3.MoveTowards(current, target, maxDistanceDelta);
	}

	/// <summary>
	/// The transform named name in root's hierarchy, root included, searched depth first; null if
	/// there is none.
	/// </summary>
	public static Transform GetTransform(string name, Transform root) {
		if (root.name == name) {
			return root;
		}
		foreach (Transform child in root) {
			Transform found = GetTransform(name, child);
			if (found != null) {
				return found;
			}
		}
		return null;
	}

	/// <summary>
	/// Lets every ISoundModifier beside the source change it before it plays.
	/// </summary>
	public static void ApplySoundMods(AudioSource source) {
		ISoundModifier[] modifiers = source.GetComponents<ISoundModifier>();
		for (int i = 0; i < modifiers.Length; i++) {
			modifiers[i].ApplyModifications();
		}
	}

	/// <summary>
	/// The player's colliders are on layer 9.
	/// </summary>
	public static bool IsPlayer(Collider c) {
		return c.gameObject.layer == 9;
	}
}
