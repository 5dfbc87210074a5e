// Stand-in for Unity's serialization: Instantiate copies saved field values; built objects hold what the code asks of them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const int MaxDepth = 3;

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			// Any asset other than a GameObject or Component comes back as itself. A Texture2D
			// comes back as a new blank one that keeps only its name. Unity's Instantiate returns
			// a full copy of the asset.
			if (src == null) return original is Texture2D t ? new Texture2D { name = t.name } : original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			bool scene = Engine.building != Engine.Mode.Asset;
			GameObject root = CloneTree(src, null, map, scene);
			root.name = src.name + "(Clone)";
			root.transform.localPosition = position ?? src.transform.position;
			root.transform.localRotation = rotation ?? src.transform.rotation;
			foreach (KeyValuePair<Object, Object> p in map)
				if (p.Key is Component c && !(c is Transform)) CopyFields(c, p.Value, map);
			if (scene && Engine.building == Engine.Mode.None) Engine.AwakeObject(root);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, GameObject parent, Dictionary<Object, Object> map, bool scene)
		{
			GameObject go = new GameObject(src.name, scene);
			go.built = src.built;
			go.depth = src.depth;
			go.activeSelf = src.activeSelf;
			go.layer = src.layer;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			if (parent != null) go.transform.SetParentQuiet(parent.transform);
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = go;
				go.components.Add(n);
				map[c] = n;
			}
			foreach (Transform t in src.transform.children.ToArray())
				if (!t.destroyed) CloneTree(t.gameObject, go, map, scene);
			return go;
		}

		static IEnumerable<FieldInfo> SavedFields(Type type, Type stop)
		{
			for (Type t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Saved(f.FieldType))
						yield return f;
		}

		static bool Saved(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Saved(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Saved(t.GetGenericArguments()[0]);
			return !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false);
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
		{
			foreach (FieldInfo f in SavedFields(src.GetType(), typeof(Component)))
				f.SetValue(dst, Copy(f.GetValue(src), map, depth));
		}

		static object Copy(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			Type t = v.GetType();
			if (t.IsValueType || v is string) return v;
			if (v is Array a)
			{
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map, depth), i);
				return n;
			}
			if (v is IList list)
			{
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object e in list) n.Add(Copy(e, map, depth));
				return n;
			}
			if (depth > 7) return null;
			object c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(v, c, map, depth + 1);
			return c;
		}

		/// <summary>A child made for a built object; it is built too, one level deeper.</summary>
		internal static GameObject MakeChild(GameObject parent, string name)
		{
			GameObject go = new GameObject(name, parent.inScene);
			go.built = true;
			go.depth = parent.depth + 1;
			go.layer = parent.layer;
			go.transform.SetParentQuiet(parent.transform);
			return go;
		}

		internal static void FillTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) Fill(go, c);
			foreach (Transform t in go.transform.children.ToArray()) FillTree(t.gameObject);
		}

		/// <summary>Every empty saved field of a built object's component gets what it names: a child
		/// object (with that component) or a blank asset.</summary>
		internal static void Fill(GameObject go, Component c)
		{
			// Unity leaves an unassigned reference field null. Here, the empty reference fields of
			// built objects fewer than MaxDepth levels deep get made-up children or blank assets.
			if (!go.built || go.depth >= MaxDepth || c is Transform) return;
			foreach (FieldInfo f in SavedFields(c.GetType(), typeof(MonoBehaviour)))
			{
				Type t = f.FieldType;
				if (!typeof(Object).IsAssignableFrom(t) || (Object)f.GetValue(c) != null) continue;
				if (t == typeof(GameObject)) f.SetValue(c, MakeChild(go, f.Name));
				else if (typeof(Texture).IsAssignableFrom(t)) f.SetValue(c, new Texture2D { name = f.Name });
				else if (t == typeof(AudioClip)) f.SetValue(c, new AudioClip { name = f.Name });
				else if (typeof(Component).IsAssignableFrom(t))
				{
					Type make = t == typeof(Collider) ? typeof(BoxCollider) : t;
					if (make.IsAbstract) continue;
					GameObject child = MakeChild(go, f.Name);
					Component made = make == typeof(Transform) ? child.transform : child.AddQuiet(make);
					f.SetValue(c, made);
					Fill(child, made);
				}
			}
		}
	}
}
