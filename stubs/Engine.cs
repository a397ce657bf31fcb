// Stand-in for the Unity engine, used to run the game outside Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine;

public class Object {
	internal bool destroyed, dying;
	public virtual string name { get; set; }
	public static implicit operator bool(Object o) => o is not null && !o.destroyed;
	public static void Destroy(Object o) { if (o) { o.dying = true; Host.doomed.Add(o); } }
	public static void DontDestroyOnLoad(Object o) { if (o is Component c) o = c.gameObject; if (o is GameObject g) g.keep = true; }
	public static T Instantiate<T>(T original) where T : Object => Copy(original, null, null);
	public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Copy(original, position, rotation);

	static T Copy<T>(T original, Vector3? position, Quaternion? rotation) where T : Object {
		var map = new Dictionary<object, object>();
		var g = Clone(original as GameObject ?? (original as Component).gameObject, map);
		foreach (var c in map.Values.OfType<Component>())
			for (var t = c.GetType(); t != null; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (f.FieldType == typeof(UnityEvent)) f.SetValue(c, new UnityEvent());
					else if (f.GetValue(c) is Object v && map.TryGetValue(v, out var copy)) f.SetValue(c, copy);
		g.transform.par = null;
		g.transform.localPosition = position ?? g.transform.localPosition;
		g.transform.lr = rotation ?? g.transform.lr;
		g.name += "(Clone)";
		Host.roots.Add(g);
		Host.Wake(g);
		return (T)map[original];
	}

	static GameObject Clone(GameObject source, Dictionary<object, object> map) {
		// Copies every field shallowly, so the copy shares arrays, lists and other references with
		// the original, except Object fields that point inside the copied tree. It also keeps
		// private field values. Unity copies only serialized fields and gives arrays and lists
		// their own copies.
		var g = (GameObject)source.MemberwiseClone();
		map[source] = g;
		g.keep = g.asset = false;
		g.comps = new();
		foreach (var c in source.comps) {
			var k = (Component)c.MemberwiseClone();
			map[c] = k;
			k.gameObject = g;
			g.comps.Add(k);
			if (k is MonoBehaviour m) m.awoken = m.started = false;
		}
		g.transform = (Transform)map[source.transform];
		g.transform.kids = source.transform.kids.Select(t => Clone(t.gameObject, map).transform).ToList();
		return g;
	}
}

public class GameObject : Object {
	internal List<Component> comps = new();
	internal bool act = true, keep, asset;
	public string tag = "Untagged";
	public Transform transform;
	public GameObject gameObject => this;

	public GameObject(string name) {
		this.name = name;
		transform = (Transform)AddComponent(typeof(RectTransform));
		Host.roots.Add(this);
	}

	public bool activeSelf => act;
	public bool activeInHierarchy => act && (transform.par == null ? !asset : transform.par.gameObject.activeInHierarchy);

	public void SetActive(bool value) {
		bool was = activeInHierarchy;
		act = value;
		if (!was && activeInHierarchy) Host.Wake(this);
	}

	public Component GetComponent(Type type) => comps.FirstOrDefault(type.IsInstanceOfType);
	public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
	public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

	public Component AddComponent(Type type) {
		var c = (Component)Activator.CreateInstance(type);
		c.gameObject = this;
		comps.Add(c);
		if (c is MonoBehaviour m) Host.Wake(m);
		return c;
	}

	/// <summary>
	/// Calls the method on each MonoBehaviour that has one and does nothing when none does. Unity
	/// by default logs an error when no component receives the message.
	/// </summary>
	public void SendMessage(string method, object value = null) {
		foreach (var m in comps.OfType<MonoBehaviour>().ToList()) Host.Call(m, method, value == null ? [] : [value]);
	}

	public static GameObject Find(string name) {
		var path = name.Trim('/').Split('/');
		return Host.All(Host.roots).FirstOrDefault(g => {
			var t = g.transform;
			for (int i = path.Length; i-- > 0; t = t.par) if (t == null || t.name != path[i]) return false;
			return true;
		});
	}

	/// <summary>
	/// Any string is accepted as a tag here, whereas Unity throws for a tag that is not defined.
	/// </summary>
	public static GameObject[] FindGameObjectsWithTag(string tag) => Host.All(Host.roots).Where(g => g.tag == tag).ToArray();
}

public class Component : Object {
	public GameObject gameObject;
	public Transform transform => gameObject.transform;
	public override string name { get => gameObject.name; set => gameObject.name = value; }
	public string tag { get => gameObject.tag; set => gameObject.tag = value; }
	public Component GetComponent(Type type) => gameObject.GetComponent(type);
	public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Behaviour : Component {
	bool on = true;
	/// <summary>
	/// Turning a behaviour off calls no OnDisable. Nowhere in this stub do SetActive(false) or
	/// Destroy call OnDisable or OnDestroy, unlike Unity.
	/// </summary>
	public bool enabled { get => on; set {
		bool was = on;
		on = value;
		if (value && !was && this is MonoBehaviour m && m.awoken && Host.running && gameObject.activeInHierarchy) Host.Call(m, "OnEnable");
	} }
}

public class MonoBehaviour : Behaviour {
	internal bool awoken, started;
	public void Invoke(string method, float time) => InvokeRepeating(method, time, -1);
	public void InvokeRepeating(string method, float time, float repeatRate) => Host.tasks.Add(new() { owner = this, method = method, due = Time.time + time, rate = repeatRate });
	public bool IsInvoking(string method) => Host.tasks.Any(t => t.owner == this && t.method == method);
	public void CancelInvoke(string method) => Host.tasks.RemoveAll(t => t.owner == this && t.method == method);

	/// <summary>
	/// Returns no Coroutine, unlike Unity, and treats any yielded value other than WaitForSeconds
	/// as a wait of one frame.
	/// </summary>
	public void StartCoroutine(IEnumerator routine) {
		var t = new Host.Task { owner = this, routine = routine };
		Host.tasks.Add(t);
		Host.Resume(t);
	}
}

public class Transform : Component, IEnumerable {
	internal Transform par;
	internal List<Transform> kids = new();
	internal Quaternion lr = Quaternion.identity;
	public Vector3 localPosition, localScale = Vector3.one;
	internal Vector3 lossyScale => par == null ? localScale : Vector3.Mul(par.lossyScale, localScale);

	public Transform parent { get => par; set => SetParent(value); }
	public int childCount => kids.Count;
	public Transform GetChild(int index) => kids[index];
	public IEnumerator GetEnumerator() => kids.ToList().GetEnumerator();

	public Transform FindChild(string name) {
		var t = this;
		foreach (var part in name.Split('/')) t = t?.kids.FirstOrDefault(k => k.name == part);
		return t;
	}

	public Vector3 position {
		get => par == null ? localPosition : par.position + par.rotation * Vector3.Mul(par.lossyScale, localPosition);
		set => localPosition = par == null ? value : Vector3.Div(Quaternion.Inverse(par.rotation) * (value - par.position), par.lossyScale);
	}

	public Quaternion rotation {
		get => par == null ? lr : par.rotation * lr;
		set => lr = par == null ? value : Quaternion.Inverse(par.rotation) * value;
	}

	public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
	public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
	public void Rotate(Vector3 eulers) => lr *= Quaternion.Euler(eulers);
	public void Translate(Vector3 translation) => position += rotation * translation;

	public void RotateAround(Vector3 point, Vector3 axis, float angle) {
		var q = Quaternion.AngleAxis(angle, axis);
		position = point + q * (position - point);
		rotation = q * rotation;
	}

	public void SetParent(Transform parent, bool worldPositionStays = true) {
		Vector3 pos = position, scale = lossyScale;
		var rot = rotation;
		bool was = gameObject.activeInHierarchy;
		if (par == null) Host.roots.Remove(gameObject); else par.kids.Remove(this);
		par = parent;
		if (par == null) Host.roots.Add(gameObject); else par.kids.Add(this);
		if (worldPositionStays) {
			position = pos;
			rotation = rot;
			localScale = par == null ? scale : Vector3.Div(scale, par.lossyScale);
		}
		if (!was && gameObject.activeInHierarchy) Host.Wake(gameObject);
	}
}

public class RectTransform : Transform { }

public static class Host {
	internal class Task { public MonoBehaviour owner; public string method; public IEnumerator routine; public float due, rate; public int frame; }

	public static List<string> guiLabels = new();
	internal static List<GameObject> roots = new();
	internal static List<Object> doomed = new();
	internal static List<Task> tasks = new();
	internal static List<(string path, Object asset)> assets = new();
	static Dictionary<int, Action> scenes = new();
	static Dictionary<(Type, string, int), MethodInfo> methods = new();
	internal static bool running, inFrame;
	internal static int pending = -1;
	static int frame;

	public static void RegisterScene(int index, Action build) => scenes[index] = build;

	public static void RegisterAsset(string path, Object asset) {
		assets.Add((path, asset));
		if (asset is GameObject g) { g.asset = true; roots.Remove(g); }
	}

	public static void Start(string prefsFile) {
		running = false;
		roots.ToList().ForEach(Kill);
		tasks.Clear();
		doomed.Clear();
		guiLabels.Clear();
		pending = -1;
		Time.time = Time.deltaTime = 0;
		Time.timeScale = 1;
		PlayerPrefs.Load(prefsFile);
		Load(0);
	}

	public static void Step() {
		inFrame = true;
		frame++;
		// Every frame lasts exactly 0.02 seconds times timeScale, unlike Unity, whose deltaTime is
		// the measured frame time.
		Time.deltaTime = .02f * Time.timeScale;
		Time.time += Time.deltaTime;
		Each(null);
		Each("Update");
		foreach (var t in tasks.ToList())
			if (!t.owner) tasks.Remove(t);
			else if (!t.owner.dying && t.due <= Time.time + 1e-4f && t.frame < frame && tasks.Contains(t)) {
				t.frame = frame;
				if (t.routine != null) Resume(t);
				else {
					if (t.rate < 0) tasks.Remove(t); else t.due += t.rate;
					Call(t.owner, t.method);
				}
			}
		guiLabels.Clear();
		Each("OnGUI");
		var dead = doomed.ToList();
		doomed.Clear();
		dead.ForEach(Kill);
		if (pending >= 0) {
			int i = pending;
			pending = -1;
			Load(i);
		}
		inFrame = false;
	}

	public static void Wait(float seconds) {
		for (int n = (int)Math.Round(seconds / .02f); n-- > 0;) Step();
	}

	public static void Quit() => PlayerPrefs.Save();

	public static IEnumerable<T> Active<T>() where T : Component =>
		All(roots).SelectMany(g => g.comps.OfType<T>()).Where(c => c is not Behaviour b || b.enabled).ToList();

	internal static void Load(int index) {
		roots.Where(g => !g.keep).ToList().ForEach(Kill);
		running = false;
		scenes[index]();
		running = true;
		roots.ToList().ForEach(g => Wake(g, true));
	}

	internal static IEnumerable<GameObject> All(List<GameObject> list) {
		foreach (var g in list.ToList())
			if (g && !g.dying && g.activeInHierarchy) {
				yield return g;
				foreach (var k in All(g.transform.kids.Select(t => t.gameObject).ToList())) yield return k;
			}
	}

	static void Each(string method) {
		foreach (var g in All(roots))
			foreach (var m in g.comps.OfType<MonoBehaviour>().ToList()) {
				if (!Live(m)) continue;
				if (!m.started) { m.started = true; Call(m, "Start"); }
				if (method != null && Live(m)) Call(m, method);
			}
	}

	static bool Live(MonoBehaviour m) => m && !m.dying && m.enabled && m.gameObject.activeInHierarchy;

	internal static void Wake(GameObject g, bool fresh = false) {
		foreach (var m in g.comps.OfType<MonoBehaviour>().ToList()) if (!(fresh && m.awoken)) Wake(m);
		foreach (var k in g.transform.kids.ToList()) Wake(k.gameObject, fresh);
	}

	internal static void Wake(MonoBehaviour m) {
		if (!running || !m || m.dying || !m.gameObject.activeInHierarchy) return;
		if (!m.awoken) { m.awoken = true; Call(m, "Awake"); }
		if (Live(m)) Call(m, "OnEnable");
	}

	internal static void Resume(Task t) {
		t.frame = frame;
		if (t.routine.MoveNext()) t.due = Time.time + (t.routine.Current is WaitForSeconds w ? w.seconds : 0);
		else tasks.Remove(t);
	}

	internal static void Call(object target, string name, params object[] args) {
		var key = (target.GetType(), name, args.Length);
		if (!methods.TryGetValue(key, out var m))
			methods[key] = m = key.Item1.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy)
				.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
		m?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
	}

	static void Kill(Object o) {
		o.destroyed = true;
		if (o is Component c) c.gameObject.comps.Remove(c);
		if (o is GameObject g) {
			if (g.transform.par == null) roots.Remove(g); else g.transform.par.kids.Remove(g.transform);
			Mark(g);
		}
	}

	static void Mark(GameObject g) {
		g.destroyed = true;
		g.comps.ForEach(c => c.destroyed = true);
		g.transform.kids.ForEach(t => Mark(t.gameObject));
	}
}
