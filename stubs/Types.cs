// Stand-in for the Unity engine, used to run the game outside Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine;

public struct Vector3 {
	public float x, y, z;
	public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
	public static Vector3 zero => default;
	public static Vector3 one => new(1, 1, 1);
	public static Vector3 up => new(0, 1);
	public static Vector3 left => new(-1, 0);
	public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
	public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
	public static Vector3 operator -(Vector3 a, Vector3 b) => a + -b;
	public static Vector3 operator -(Vector3 a) => a * -1;
	public static Vector3 operator *(Vector3 a, float f) => new(a.x * f, a.y * f, a.z * f);
	public static Vector3 operator *(float f, Vector3 a) => a * f;
	public static Vector3 operator /(Vector3 a, float f) => a * (1 / f);
	public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
	public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
	public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
	public static implicit operator Vector3(Vector2 v) => new(v.x, v.y);
	internal static Vector3 Mul(Vector3 a, Vector3 b) => new(a.x * b.x, a.y * b.y, a.z * b.z);
	internal static Vector3 Div(Vector3 a, Vector3 b) => new(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

	public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDelta) {
		var d = target - current;
		float m = d.magnitude;
		return m <= maxDelta || m == 0 ? target : current + d * (maxDelta / m);
	}

	public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);

	public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 velocity, float smoothTime) {
		float o = 2 / Math.Max(1e-4f, smoothTime), x = o * Time.deltaTime, e = 1 / (1 + x + .48f * x * x + .235f * x * x * x);
		var d = current - target;
		var k = (velocity + d * o) * Time.deltaTime;
		velocity = (velocity - k * o) * e;
		return target + (d + k) * e;
	}
}

public struct Vector2 {
	public float x, y;
	public Vector2(float x, float y) { this.x = x; this.y = y; }
	public static float Distance(Vector2 a, Vector2 b) => ((Vector3)a - b).magnitude;
	public static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDelta) => Vector3.MoveTowards(current, target, maxDelta);
	public static bool operator ==(Vector2 a, Vector2 b) => Distance(a, b) < 1e-5f;
	public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
}

public struct Quaternion {
	public float x, y, z, w;
	internal Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	public static Quaternion identity => new(0, 0, 0, 1);
	public static Quaternion Inverse(Quaternion q) => new(-q.x, -q.y, -q.z, q.w);
	public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);
	public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, new(1, 0)) * AngleAxis(z, new(0, 0, 1));

	public static Quaternion AngleAxis(float angle, Vector3 axis) {
		axis /= axis.magnitude;
		float h = angle * MathF.PI / 360, s = MathF.Sin(h);
		return new(axis.x * s, axis.y * s, axis.z * s, MathF.Cos(h));
	}

	public static Quaternion operator *(Quaternion a, Quaternion b) => new(
		a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
		a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
		a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
		a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

	public static Vector3 operator *(Quaternion q, Vector3 v) {
		var u = new Vector3(q.x, q.y, q.z);
		var t = Cross(u, v) * 2;
		return v + t * q.w + Cross(u, t);
	}

	static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
	static float Deg(float r) => (r * 180 / MathF.PI % 360 + 360) % 360;

	public Vector3 eulerAngles { get {
		float s = Math.Clamp(2 * (w * x - y * z), -1f, 1f);
		if (MathF.Abs(s) > .9999f) return new(Deg(MathF.Asin(s)), Deg(MathF.Atan2(2 * (w * y - x * z), 1 - 2 * (y * y + z * z))), 0);
		return new(Deg(MathF.Asin(s)), Deg(MathF.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y))), Deg(MathF.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z))));
	} }
}

public struct Color {
	public float r, g, b, a;
	public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	public static Color white => new(1, 1, 1, 1);
	public static Color red => new(1, 0, 0, 1);
}

public struct Rect {
	/// <summary>
	/// Ignores all four arguments and stores nothing, unlike Unity's Rect, which keeps them as its
	/// position and size.
	/// </summary>
	public Rect(float x, float y, float width, float height) { }
}

public static class Time {
	public static float time, deltaTime, timeScale = 1;
	public const float fixedDeltaTime = .02f;
}

/// <summary>
/// Always reports 1280 by 720, unlike Unity, which reports the actual screen or window size.
/// </summary>
public static class Screen {
	public const int width = 1280, height = 720;
}

public static class Debug {
	public static void Log(object message) => Console.WriteLine(message);
	public static void LogError(object message) => Console.Error.WriteLine(message);
}

public static class Random {
	static System.Random rng = new();
	public static float value => (float)rng.NextDouble();
	public static float Range(float min, float max) => min + value * (max - min);
	public static int Range(int min, int max) => min < max ? rng.Next(min, max) : min;
}

public static class Mathf {
	public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
	public static float MoveTowards(float current, float target, float maxDelta) => Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
	public static float Pow(float f, float p) => MathF.Pow(f, p);
	public static float Max(float a, float b) => Math.Max(a, b);
}

/// <summary>
/// Keeps values in memory and reads or writes them only as tab-separated lines of the file given at
/// host start, not in Unity's platform store. A line with no tab is dropped on load.
/// </summary>
public static class PlayerPrefs {
	static Dictionary<string, string> prefs = new();
	static string file;

	internal static void Load(string path) {
		file = path;
		prefs.Clear();
		if (File.Exists(path))
			foreach (var line in File.ReadAllLines(path))
				if (line.Split('\t', 2) is [var k, var v]) prefs[k] = v;
	}

	public static void Save() => File.WriteAllLines(file, prefs.Select(p => p.Key + "\t" + p.Value));
	public static bool HasKey(string key) => prefs.ContainsKey(key);
	public static string GetString(string key) => prefs.GetValueOrDefault(key, "");
	public static void SetString(string key, string value) => prefs[key] = value;
	public static int GetInt(string key) => int.TryParse(GetString(key), out var i) ? i : 0;
	public static void SetInt(string key, int value) => prefs[key] = value.ToString();
	public static void DeleteKey(string key) => prefs.Remove(key);
}

public static class Resources {
	public static Object[] LoadAll(string path, Type type) {
		var found = Host.assets.Where(a => a.path == path && type.IsInstanceOfType(a.asset)).Select(a => a.asset).ToArray();
		var result = Array.CreateInstance(type, found.Length);
		found.CopyTo(result, 0);
		return (Object[])result;
	}
}

public class WaitForSeconds {
	internal float seconds;
	public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public class AudioClip : Object { }
public class Sprite : Object { }
public class Texture2D : Object { }

public class Material : Object {
	internal Dictionary<string, Color> colors = new();
	public void SetColor(string name, Color color) => colors[name] = color;
}

public class AudioSource : Component {
	/// <summary>
	/// Plays nothing, unlike Unity's PlayOneShot.
	/// </summary>
	public void PlayOneShot(AudioClip clip, float volumeScale = 1) { }
}

public class Renderer : Component {
	public Material[] materials;
}

public class ParticleSystem : Component {
	public int maxParticles;
	float rate;
	public EmissionModule emission => new() { system = this };

	public struct EmissionModule {
		internal ParticleSystem system;
		public MinMaxCurve rate { get => new() { constantMax = system.rate }; set => system.rate = value.constantMax; }
	}

	public struct MinMaxCurve {
		public float constantMax;
	}
}
