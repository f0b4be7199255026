// Engine stand-in: the scene, the component lifecycle, message delivery, coroutines, invokes, cloning,
// destruction and level loading, behaving as the Unity 3 engine does (see Player.cs for the frame loop).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal class PendingInvoke
	{
		public MonoBehaviour owner;
		public string method;
		public float due;
		public float repeat;
		public int frame;
	}

	internal static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
		internal static bool building;
		internal static bool exceptionPrinted;

		const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

		// The method of that name on the runtime type or its bases, most derived first; params = 0 or 1.
		internal static MethodInfo FindMethod(Type type, string name, int paramCount)
		{
			var key = (type, name, paramCount);
			if (methodCache.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(AnyInstance))
				{
					if (m.Name == name && m.GetParameters().Length == paramCount && !m.IsGenericMethodDefinition) { found = m; break; }
				}
				if (found != null) break;
			}
			methodCache[key] = found;
			return found;
		}

		internal static void LogException(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			exceptionPrinted = true;
			Console.WriteLine(e.GetType().FullName + ": " + e.Message);
			Console.WriteLine(e.StackTrace);
		}

		// Calls a message on one behaviour; true when a receiver was found.
		internal static bool Call(MonoBehaviour b, string name, object arg, bool hasArg)
		{
			MethodInfo m = null;
			if (hasArg)
			{
				m = FindMethod(b.GetType(), name, 1);
				if (m != null && arg != null && !m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)) m = null;
			}
			object[] args = null;
			if (m != null) args = new object[] { arg };
			else m = FindMethod(b.GetType(), name, 0);
			if (m == null) return false;
			try { m.Invoke(b, args); }
			catch (Exception e) { LogException(e); }
			return true;
		}

		internal static void Call(MonoBehaviour b, string name) { Call(b, name, null, false); }

		internal static void SendMessage(GameObject go, string name, object arg, SendMessageOptions options, bool hasArg)
		{
			if (!go.activeSelf || go.destroyed) return;
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour b && !b.destroyed && Call(b, name, arg, hasArg)) received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError(string.Format("SendMessage {0} has no receiver!", name));
		}

		internal static void Broadcast(GameObject go, string name, object arg, SendMessageOptions options, bool hasArg)
		{
			SendMessage(go, name, arg, SendMessageOptions.DontRequireReceiver, hasArg);
			foreach (Transform child in go.transform.children.ToArray()) Broadcast(child.gameObject, name, arg, SendMessageOptions.DontRequireReceiver, hasArg);
		}

		internal static bool InScene(GameObject go) { return !go.isAsset && !go.destroyed && !go.holdWake && !building; }

		internal static Component AddComponent(GameObject go, Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (go.GetComponent(req.m_Type0) == null) AddComponent(go, req.m_Type0);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = go;
			if (c is MonoBehaviour mb)
			{
				FillSerializedDefaults(mb);
				behaviours.Add(mb);
			}
			go.components.Add(c);
			if (go.activeSelf && InScene(go)) Wake(c);
			return c;
		}

		// As the serializer leaves them: public arrays, strings and serializable classes are never null.
		static void FillSerializedDefaults(object o)
		{
			foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (f.IsInitOnly || f.GetValue(o) != null) continue;
				Type t = f.FieldType;
				if (t == typeof(string)) f.SetValue(o, "");
				else if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
				else if (IsSerializableClass(t)) f.SetValue(o, Activator.CreateInstance(t, true));
			}
		}

		static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
				&& t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null;
		}

		// Awake, then OnEnable, for one component of an active object.
		internal static void Wake(Component c)
		{
			if (c.awoken || c.destroyed) return;
			c.awoken = true;
			if (c is MonoBehaviour b)
			{
				Call(b, "Awake");
				if (b.isEnabled && b.go.activeSelf && !b.destroyed) SendEnable(b);
			}
		}

		static void SendEnable(MonoBehaviour b)
		{
			if (b.onEnableSent) return;
			b.onEnableSent = true;
			if (!b.started && !pendingStart.Contains(b)) pendingStart.Add(b);
			Call(b, "OnEnable");
		}

		static void SendDisable(MonoBehaviour b)
		{
			if (!b.onEnableSent) return;
			b.onEnableSent = false;
			Call(b, "OnDisable");
		}

		internal static void WakeObject(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (!go.activeSelf || go.destroyed) return;
				if (!c.awoken) Wake(c);
				else if (c is MonoBehaviour b && b.isEnabled) SendEnable(b);
			}
		}

		internal static void SetActive(GameObject go, bool value)
		{
			if (go.activeSelf == value) return;
			go.activeSelf = value;
			if (!InScene(go)) return;
			if (value)
			{
				WakeObject(go);
				return;
			}
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour b && b.awoken)
				{
					SendDisable(b);
					StopCoroutines(b);
				}
			}
			Physics.Forget(go);
		}

		internal static void SetEnabled(Behaviour b, bool value)
		{
			if (b.isEnabled == value) return;
			b.isEnabled = value;
			if (b is MonoBehaviour mb && mb.awoken && mb.go.activeSelf && InScene(mb.go))
			{
				if (value) SendEnable(mb);
				else SendDisable(mb);
			}
		}

		internal static bool Runs(MonoBehaviour b)
		{
			return b.started && b.isEnabled && !b.destroyed && b.go.activeSelf && InScene(b.go);
		}

		internal static void RunStarts()
		{
			while (pendingStart.Count > 0)
			{
				List<MonoBehaviour> batch = new List<MonoBehaviour>(pendingStart);
				pendingStart.Clear();
				// Starts run in the order the behaviours were created; Unity promises no order
				// between scripts unless an execution order is set.
				batch.Sort((a, b) => behaviours.IndexOf(a).CompareTo(behaviours.IndexOf(b)));
				foreach (MonoBehaviour b in batch)
				{
					if (b.started || b.destroyed || !b.isEnabled || !b.go.activeSelf || !InScene(b.go)) continue;
					b.started = true;
					Call(b, "Start");
				}
			}
		}

		// Sends a per-frame message to every running behaviour, in creation order; one enabled during
		// the pass gets it from the next frame on, as in the engine.
		internal static void Each(string message)
		{
			foreach (MonoBehaviour b in behaviours.FindAll(Runs))
			{
				if (Runs(b) && FindMethod(b.GetType(), message, 0) != null) Call(b, message);
			}
		}

		// Coroutines ------------------------------------------------------------------------------------------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { LogException(e); more = false; }
			if (co.done) return;
			if (!more)
			{
				co.done = true;
				coroutines.Remove(co);
				return;
			}
			object y = co.routine.Current;
			co.frameYielded = Time.frameCount;
			co.waitFor = y as Coroutine;
			co.waitUntil = y is WaitForSeconds w ? Time.time + w.seconds : 0f;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.owner != owner) continue;
				co.done = true;
				coroutines.Remove(co);
			}
		}

		internal static void RunCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done || co.frameYielded >= Time.frameCount) continue;
				if (co.waitFor != null && !co.waitFor.done) continue;
				if (Time.time < co.waitUntil) continue;
				Step(co);
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
		{
			invokes.Add(new PendingInvoke { owner = owner, method = method, due = Time.time + delay, repeat = repeat, frame = Time.frameCount });
		}

		internal static void RunInvokes()
		{
			foreach (PendingInvoke inv in invokes.ToArray())
			{
				if (!invokes.Contains(inv) || Time.time < inv.due || inv.frame >= Time.frameCount) continue;
				if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
				if (inv.repeat >= 0) inv.due += Math.Max(inv.repeat, 0.0001f);
				else invokes.Remove(inv);
				Call(inv.owner, inv.method);
			}
		}

		// Destruction and levels ------------------------------------------------------------------------------

		internal static void DestroyPending()
		{
			while (pendingDestroy.Count > 0)
			{
				Object[] batch = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in batch) DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object o)
		{
			if (o is null || o.destroyed) return;
			if (o is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray()) DestroyComponent(c);
				go.transform.parent = null;
				go.destroyed = true;
				objects.Remove(go);
				Physics.Forget(go);
			}
			else if (o is Component c)
			{
				DestroyComponent(c);
				c.go.components.Remove(c);
			}
			else o.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour b)
			{
				if (b.awoken && b.go.activeSelf && InScene(b.go)) SendDisable(b);
				if (b.awoken) Call(b, "OnDestroy");
				StopCoroutines(b);
				invokes.RemoveAll(i => i.owner == b);
				behaviours.Remove(b);
			}
			if (c is Collider col) Physics.Forget(col);
			c.destroyed = true;
		}

		// Builds a level: nothing created while it is built wakes until the whole level is there.
		internal static void BuildLevel(Action builder, int level)
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (!go.destroyed && !go.isAsset && go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
			}
			int first = objects.Count;
			building = true;
			try { builder(); }
			finally { building = false; }
			List<GameObject> created = objects.GetRange(first, objects.Count - first);
			foreach (GameObject go in created) if (go.activeSelf && InScene(go)) WakeObject(go);
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (b.awoken && b.go.activeSelf && InScene(b.go)) Call(b, "OnLevelWasLoaded", level, true);
			}
		}

		// Cloning ---------------------------------------------------------------------------------------------

		internal static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) return CloneAsset(original);
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<GameObject> made = new List<GameObject>();
			GameObject copy = CloneTree(src, null, map, made);
			copy.name = src.name + "(Clone)";
			if (place)
			{
				copy.transform.localPos = position;
				copy.transform.localRot = rotation;
			}
			foreach (var pair in map)
			{
				if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)pair.Value, map);
			}
			foreach (GameObject go in made) go.holdWake = false;
			foreach (GameObject go in made) if (go.activeSelf && InScene(go)) WakeObject(go);
			return original is GameObject ? copy : map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<GameObject> made)
		{
			GameObject go = new GameObject(src.name, true);
			made.Add(go);
			go.layer = src.layer;
			go.tag = src.tag;
			go.activeSelf = src.activeSelf;
			map[src] = go;
			map[src.transform] = go.transform;
			Transform t = go.transform;
			if (parent != null)
			{
				t.parentTr = parent;
				parent.children.Add(t);
			}
			t.localPos = parent == null ? src.transform.position : src.transform.localPos;
			t.localRot = parent == null ? src.transform.rotation : src.transform.localRot;
			t.localScl = src.transform.localScl;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.go = go;
				go.components.Add(nc);
				if (nc is MonoBehaviour mb) behaviours.Add(mb);
				map[c] = nc;
			}
			foreach (Transform child in src.transform.children) CloneTree(child.gameObject, t, map, made);
			return go;
		}

		static Object CloneAsset(Object original)
		{
			Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
			CopyAllFields(original, copy, original.GetType(), new Dictionary<Object, Object>());
			copy.name = original.name + "(Clone)";
			return copy;
		}

		// Scripts copy their serialized fields; engine components copy all their state.
		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			if (src is Behaviour sb) ((Behaviour)dst).isEnabled = sb.isEnabled;
			if (src is MonoBehaviour)
			{
				for (Type t = src.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(AnyInstance))
					{
						if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
						if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
						if (!IsSerializable(f.FieldType)) continue;
						f.SetValue(dst, Remap(f.GetValue(src), map));
					}
				}
			}
			else CopyAllFields(src, dst, src.GetType(), map);
		}

		static void CopyAllFields(object src, object dst, Type type, Dictionary<Object, Object> map)
		{
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(AnyInstance))
				{
					if (f.IsInitOnly || f.IsLiteral) continue;
					object v = f.GetValue(src);
					if (v is Material m) v = new Material(m);
					f.SetValue(dst, Remap(v, map));
				}
			}
		}

		static bool IsSerializable(Type t)
		{
			if (t.IsArray) return IsSerializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			return (t.IsValueType && t.Namespace == "UnityEngine") || t.IsDefined(typeof(SerializableAttribute), false);
		}

		static object Remap(object v, Dictionary<Object, Object> map)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			if (v is Array arr)
			{
				Array copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) copy.SetValue(Remap(arr.GetValue(i), map), i);
				return copy;
			}
			if (v is IList list && v.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in list) copy.Add(Remap(e, map));
				return copy;
			}
			Type t = v.GetType();
			if (t.IsClass && t != typeof(string) && t.IsDefined(typeof(SerializableAttribute), false))
			{
				object copy = Activator.CreateInstance(t, true);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.IsInitOnly) f.SetValue(copy, Remap(f.GetValue(v), map));
				return copy;
			}
			return v;
		}
	}
}
