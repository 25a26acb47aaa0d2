// Stand-in for the Unity engine: objects, game objects, components, transforms, messages and cloning.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	public class Object {
		static int _NextId;
		internal readonly int id = ++_NextId;
		internal bool isDestroyed;
		string _Name;

		public virtual string name { get { return _Name; } set { _Name = value; } }

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator ==(Object a, Object b) {
			bool aNull = a is null || a.isDestroyed, bNull = b is null || b.isDestroyed;
			if (aNull || bNull) { return aNull && bNull; }
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object other ? this == other : (o == null && isDestroyed); }
		public override int GetHashCode() { return id; }
		public override string ToString() { return name; }

		/// <summary>
		/// Only a GameObject can be cloned here, and any other Object throws InvalidCastException
		/// on the cast; Unity also instantiates components and assets.
		/// </summary>
		public static Object Instantiate(Object original) {
			return Cloner.Clone((GameObject)original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return Cloner.Clone((GameObject)original, position, rotation);
		}

		// The object goes at the end of the frame, its children with it.
		public static void Destroy(Object obj) { PlayerLoop.Destroy(obj); }
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		readonly Transform _Transform;

		public GameObject(string name) {
			this.name = name;
			_Transform = new Transform();
			_Transform.gameObject = this;
			components.Add(_Transform);
			PlayerLoop.objects.Add(this);
		}

		public Transform transform { get { return _Transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return !isDestroyed && active && (_Transform.parent == null || _Transform.parent.gameObject.activeInHierarchy); } }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			if (activeInHierarchy) { PlayerLoop.Awaken(c); }
			return c;
		}

		public T GetComponent<T>() where T : Component {
			foreach (Component c in components) {
				if (c is T t && !c.isDestroyed) { return t; }
			}
			return null;
		}

		// Depth first, this object first, active objects only.
		public T GetComponentInChildren<T>() where T : Component {
			if (!activeInHierarchy) { return null; }
			T own = GetComponent<T>();
			if (own != null) { return own; }
			foreach (Transform child in _Transform.children) {
				T found = child.gameObject.GetComponentInChildren<T>();
				if (found != null) { return found; }
			}
			return null;
		}

		public void SetActive(bool value) {
			if (value == active) { return; }
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy) { PlayerLoop.ActivationChanged(this, !was); }
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null); }

		public void SendMessage(string methodName, object value) {
			if (!activeInHierarchy) { return; }
			foreach (Component c in components.ToArray()) {
				if (c is MonoBehaviour b && !c.isDestroyed) { Messages.Send(b, methodName, value); }
			}
		}

		/// <summary>
		/// The whole name is compared, so a path such as "Parent/Child" finds nothing here, while
		/// Unity walks such a path through the hierarchy.
		/// </summary>
		public static GameObject Find(string name) {
			foreach (GameObject go in PlayerLoop.objects) {
				if (go.name == name && go.activeInHierarchy) { return go; }
			}
			return null;
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public AudioSource audio { get { return gameObject.audio; } }
		public Collider2D collider2D { get { return gameObject.collider2D; } }
		public Camera camera { get { return gameObject.camera; } }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
	}

	public class Behaviour : Component {
		bool _Enabled = true;

		public bool enabled {
			get { return _Enabled; }
			set {
				if (value == _Enabled) { return; }
				_Enabled = value;
				if (this is MonoBehaviour b && b.awakened && gameObject.activeInHierarchy) {
					Messages.Send(b, value ? "OnEnable" : "OnDisable", null);
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour {
		internal bool awakened;
		internal bool started;
	}

	public sealed class Transform : Component {
		internal Transform _Parent;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 _LocalPosition;
		Quaternion _LocalRotation = Quaternion.identity;
		Vector3 _LocalScale = Vector3.one;

		// Setting the parent keeps the world position and rotation.
		public Transform parent {
			get { return _Parent; }
			set {
				Vector3 pos = position;
				Quaternion rot = rotation;
				if (_Parent != null) { _Parent.children.Remove(this); }
				_Parent = value;
				if (value != null) { value.children.Add(this); }
				position = pos;
				rotation = rot;
			}
		}

		public Vector3 localPosition { get { return _LocalPosition; } set { _LocalPosition = value; } }
		public Quaternion localRotation { get { return _LocalRotation; } set { _LocalRotation = value; } }
		public Vector3 localScale { get { return _LocalScale; } set { _LocalScale = value; } }

		public Vector3 lossyScale { get { return _Parent == null ? _LocalScale : Vector3.Scale(_Parent.lossyScale, _LocalScale); } }

		public Vector3 position {
			get { return _Parent == null ? _LocalPosition : _Parent.TransformPoint(_LocalPosition); }
			set { _LocalPosition = _Parent == null ? value : _Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return _Parent == null ? _LocalRotation : _Parent.rotation * _LocalRotation; }
			set { _LocalRotation = _Parent == null ? value : Quaternion.Inverse(_Parent.rotation) * value; }
		}

		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 s = lossyScale;
			Vector3 local = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
		}

		public void Rotate(Vector3 eulerAngles) { _LocalRotation = _LocalRotation * Quaternion.Euler(eulerAngles); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
	}

	// Messages are found by name on the most derived type first, whatever their visibility.
	static class Messages {
		static readonly Dictionary<(Type, string, bool), MethodInfo> _Cache = new Dictionary<(Type, string, bool), MethodInfo>();

		public static MethodInfo Find(Type type, string name, bool withValue) {
			if (_Cache.TryGetValue((type, name, withValue), out MethodInfo found)) { return found; }
			MethodInfo fallback = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name != name || m.GetParameters().Length > 1) { continue; }
					if ((m.GetParameters().Length == 1) == withValue) { found = m; break; }
					fallback = fallback ?? m;
				}
			}
			found = found ?? fallback;
			_Cache[(type, name, withValue)] = found;
			return found;
		}

		// An exception in a message is logged and the frame goes on, as in Unity.
		public static void Send(MonoBehaviour target, string name, object value) {
			MethodInfo m = Find(target.GetType(), name, value != null);
			// A missing method is skipped silently in this stub; Unity's SendMessage by default
			// logs an error when no receiver is found.
			if (m == null) { return; }
			try {
				m.Invoke(target, m.GetParameters().Length == 0 ? null : new object[] { value });
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
			}
		}
	}

	// Instantiate: a whole hierarchy cloned, serialized values copied, inner references remapped.
	static class Cloner {
		public static GameObject Clone(GameObject original, Vector3? position, Quaternion? rotation) {
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CopyObjects(original, null, map);
			root.name = original.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map) {
				if (pair.Key is Component source && !(source is Transform)) { CopyFields(source, (Component)pair.Value, map); }
			}
			root.transform.position = position ?? original.transform.position;
			root.transform.rotation = rotation ?? original.transform.rotation;
			if (root.activeInHierarchy) { PlayerLoop.ActivationChanged(root, true); }
			return root;
		}

		static GameObject CopyObjects(GameObject source, Transform parent, Dictionary<Object, Object> map) {
			GameObject copy = new GameObject(source.name);
			copy.active = source.active;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			if (parent != null) {
				copy.transform._Parent = parent;
				parent.children.Add(copy.transform);
			}
			foreach (Component c in source.components) {
				if (c is Transform) { continue; }
				Component made = (Component)Activator.CreateInstance(c.GetType(), true);
				made.gameObject = copy;
				copy.components.Add(made);
				map[c] = made;
			}
			foreach (Transform child in source.transform.children) { CopyObjects(child.gameObject, copy.transform, map); }
			return copy;
		}

		static void CopyFields(object source, object target, Dictionary<Object, Object> map) {
			bool engine = source.GetType().Assembly == typeof(Object).Assembly;
			for (Type t = source.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!IsSerialized(f, engine)) { continue; }
					f.SetValue(target, CopyValue(f.GetValue(source), map));
				}
			}
		}

		static bool IsSerialized(FieldInfo f, bool engine) {
			if (f.IsNotSerialized || f.IsInitOnly || f.FieldType.IsPointer) { return false; }
			if (engine) { return f.DeclaringType != typeof(Component) && f.DeclaringType != typeof(MonoBehaviour); }
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		static object CopyValue(object value, Dictionary<Object, Object> map) {
			if (value == null) { return null; }
			if (value is Object o) { return map.TryGetValue(o, out Object mapped) ? mapped : o; }
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string) { return value; }
			if (value is Array array) {
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) { copy.SetValue(CopyValue(array.GetValue(i), map), i); }
				return copy;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false)) {
				object copy = t.IsValueType ? value : Activator.CreateInstance(t, true);
				CopyFields(value, copy, map);
				return copy;
			}
			// An object of a class without [Serializable] is shared by reference between original
			// and clone here; Unity does not serialize such a field, so its clone keeps its own
			// initial value.
			return value;
		}
	}
}
