// Stand-in for Unity's object model: Object, GameObject, Component, MonoBehaviour, Transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string _name = string.Empty;
		internal bool destroyed;
		public virtual string name { get => _name; set => _name = value; }

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
		public override int GetHashCode() => base.GetHashCode();

		public static Object Instantiate(Object original)
		{
			// Only a GameObject is accepted here, so a Component argument throws
			// InvalidCastException. Unity's Instantiate clones any Object, and for a component it
			// copies the component together with its whole GameObject.
			var go = (GameObject)original;
			return GameObject.Clone(go, null, go.transform.localPosition, go.transform.localRotation);
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => GameObject.Clone((GameObject)original, null, position, rotation);

		public static void Destroy(Object obj, float t = 0) { if(!IsNull(obj)) Host.destroys.Add((obj, Time.time + t)); }
	}

	public sealed class GameObject : Object
	{
		internal static List<GameObject> all = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		internal bool active = true, asset;
		public string tag = "Untagged";
		public Transform transform { get; private set; }
		public GameObject gameObject => this;

		public GameObject(string name = "New Game Object", params Type[] types)
		{
			this.name = name;
			transform = Array.IndexOf(types, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
			transform.gameObject = this;
			components.Add(transform);
			all.Add(this);
			foreach(var t in types){
				if(t != typeof(RectTransform)) AddComponent(t);
			}
		}

		public bool activeSelf => active;
		public bool activeInHierarchy => active && !destroyed && (transform.parent == null ? !asset : transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if(active == value) return;
			active = value;
			// Only Awake is run on activation here. Unity also calls OnEnable when an object
			// becomes active and OnDisable when it is deactivated.
			if(value) Wake();
		}

		// Awake of every component not woken yet, where the object is now active in the hierarchy
		internal void Wake()
		{
			if(!activeInHierarchy) return;
			foreach(var c in components.ToArray()){
				if(c is MonoBehaviour m && !m.awoken){
					m.awoken = true;
					m.Call("Awake");
				}
			}
			foreach(var t in transform.children.ToArray()) t.gameObject.Wake();
		}

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			if(c is MonoBehaviour m){
				MonoBehaviour.all.Add(m);
				if(activeInHierarchy){ m.awoken = true; m.Call("Awake"); }
			}
			return c;
		}
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public T GetComponent<T>() where T : Component
		{
			foreach(var c in components){
				if(c is T t && !c.destroyed) return t;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			var list = new List<T>();
			Collect(this, list);
			return list.ToArray();
		}
		static void Collect<T>(GameObject go, List<T> list) where T : Component
		{
			if(!go.active) return;
			foreach(var c in go.components){
				if(c is T t) list.Add(t);
			}
			foreach(var t in go.transform.children) Collect(t.gameObject, list);
		}

		public static GameObject Find(string name) => all.Find(g => g.name == name && g.activeInHierarchy);
		/// <summary>
		/// A tag that is not defined gives null in this stub, whereas Unity throws a
		/// UnityException.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) => all.Find(g => g.tag == tag && g.activeInHierarchy);

		/// <summary>
		/// A method that no component has is skipped silently here. Under Unity's default
		/// SendMessageOptions.RequireReceiver, a missing receiver logs an error.
		/// </summary>
		public void SendMessage(string methodName, object value = null)
		{
			foreach(var c in components.ToArray()){
				if(c is MonoBehaviour m) m.Call(methodName, value);
			}
		}

		// Instantiate: the tree copied, each component field by field
		internal static GameObject Clone(GameObject src, Transform parent, Vector3 pos, Quaternion rot)
		{
			var go = CloneTree(src, parent);
			go.transform.localPosition = pos;
			go.transform.localRotation = rot;
			go.Wake();
			return go;
		}
		static GameObject CloneTree(GameObject src, Transform parent)
		{
			var go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
			go.active = src.active;
			go.tag = src.tag;
			src.transform.CopyTo(go.transform);
			if(parent != null) go.transform.SetParent(parent, false);
			foreach(var c in src.components){
				if(c == src.transform) continue;
				var cc = c.Copy();
				cc.gameObject = go;
				go.components.Add(cc);
				if(cc is MonoBehaviour m) MonoBehaviour.all.Add(m);
			}
			foreach(var t in src.transform.children) CloneTree(t.gameObject, go.transform);
			return go;
		}

		internal void DestroyTree()
		{
			destroyed = true;
			foreach(var c in components) c.destroyed = true;
			foreach(var t in transform.children) t.gameObject.DestroyTree();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
		/// <summary>
		/// This is a shallow MemberwiseClone, so reference fields still point at the source's
		/// objects. Unity's Instantiate copies serialized data and remaps references inside the
		/// cloned hierarchy to the clones.
		/// </summary>
		internal virtual Component Copy() => (Component)MemberwiseClone();
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal static List<MonoBehaviour> all = new List<MonoBehaviour>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal bool awoken, started;
		internal List<Coroutine> coroutines = new List<Coroutine>();
		Action update;

		internal override Component Copy()
		{
			var m = (MonoBehaviour)base.Copy();
			m.awoken = m.started = false;
			m.coroutines = new List<Coroutine>();
			m.update = null;
			return m;
		}

		static MethodInfo Find(Type type, string name, bool withValue)
		{
			if(methods.TryGetValue((type, name + withValue), out var mi)) return mi;
			for(var t = type; t != null && mi == null; t = t.BaseType){
				foreach(var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)){
					if(m.Name == name && m.GetParameters().Length == (withValue ? 1 : 0)){ mi = m; break; }
				}
			}
			return methods[(type, name + withValue)] = mi;
		}

		// calls the named method when the class has it, with the value when it takes one
		internal void Call(string name, object value = null)
		{
			var mi = value == null ? Find(GetType(), name, false) : null;
			if(mi != null){ mi.Invoke(this, null); return; }
			mi = Find(GetType(), name, true);
			if(mi == null) return;
			var p = mi.GetParameters()[0].ParameterType;
			mi.Invoke(this, new[] { value == null || p.IsInstanceOfType(value) ? value : Convert.ChangeType(value, p) });
		}

		internal void DoUpdate()
		{
			if(update == null){
				var mi = Find(GetType(), "Update", false);
				update = mi == null ? () => { } : (Action)mi.CreateDelegate(typeof(Action), this);
			}
			update();
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var co = new Coroutine(routine);
			if(co.Step()) coroutines.Add(co);
			return co;
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class Coroutine : YieldInstruction
	{
		IEnumerator routine;
		float resume;
		internal Coroutine(IEnumerator routine) { this.routine = routine; }
		internal bool Due => Time.time >= resume - 1e-5f;
		// runs to the next yield; false when finished
		internal bool Step()
		{
			if(!routine.MoveNext()) return false;
			// Any yield other than WaitForSeconds waits one frame here, whether it is a nested
			// Coroutine or null. Unity waits for a yielded Coroutine to finish.
			resume = routine.Current is WaitForSeconds w ? Time.time + w.seconds : Time.time + Time.deltaTime;
			return true;
		}
	}

	public class Transform : Component
	{
		Vector3 lp, ls = Vector3.one;
		Quaternion lr = Quaternion.identity;
		Transform _parent;
		internal List<Transform> children = new List<Transform>();

		internal void CopyTo(Transform t) { t.lp = lp; t.lr = lr; t.ls = ls; }

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Quaternion localRotation { get => lr; set => lr = value; }
		public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Transform parent { get => _parent; set => SetParent(value, true); }

		public Vector3 position
		{
			get => _parent == null ? lp : _parent.position + _parent.rotation * Vector3.Scale(_parent.lossyScale, lp);
			set => lp = _parent == null ? value : Vector3.Scale(Inv(_parent.lossyScale), Quaternion.Inverse(_parent.rotation) * (value - _parent.position));
		}
		public Quaternion rotation
		{
			get => _parent == null ? lr : _parent.rotation * lr;
			set => lr = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => _parent == null ? ls : Vector3.Scale(_parent.lossyScale, ls);
		static Vector3 Inv(Vector3 s) => new Vector3(s.x == 0 ? 0 : 1 / s.x, s.y == 0 ? 0 : 1 / s.y, s.z == 0 ? 0 : 1 / s.z);

		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			Vector3 pos = position, scl = lossyScale;
			Quaternion rot = rotation;
			_parent?.children.Remove(this);
			_parent = p;
			p?.children.Add(this);
			if(worldPositionStays){
				position = pos;
				rotation = rot;
				ls = p == null ? scl : Vector3.Scale(scl, Inv(p.lossyScale));
			}
			if(p != null && !gameObject.destroyed) gameObject.Wake();
		}

		public Transform FindChild(string name) => children.Find(c => c.gameObject.name == name);
		public bool IsChildOf(Transform p) => this == p || (_parent != null && _parent.IsChildOf(p));
		public int childCount => children.Count;
		public Transform GetChild(int i) => children[i];

		public void SetSiblingIndex(int index)
		{
			// A root object is left where it is, whereas Unity reorders it among the scene's root
			// objects.
			if(_parent == null) return;
			var list = _parent.children;
			list.Remove(this);
			list.Insert(Math.Clamp(index, 0, list.Count), this);
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition, anchorMin, anchorMax, sizeDelta;
	}

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
}
