// Stand-in for Unity's engine API (headless): what Object.Instantiate does. Copies a GameObject tree with
// its components; serialized fields (public or [SerializeField]) are copied, data deep, and references
// to objects inside the copied tree point to their copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Copies a GameObject tree in two passes: Shell builds the objects, transforms and blank
	/// components and records each original against its copy, then CopyFields fills each copied
	/// component's serialized fields through that map. Only after both passes does AwakeTree run on
	/// the copy. An Object that is neither a GameObject nor a Component only gets a shallow
	/// memberwise copy here, whereas Unity copies it through serialization.
	/// </summary>
	static class Cloner
	{
		internal static Object Clone(Object original)
		{
			GameObject g = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if ((object)g == null) return original.Copy();
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = Shell(g, null, map);
			copy.name = g.name + "(Clone)";
			copy.m_clone = true;
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
			Host.AwakeTree(copy);
			return (Object)map[original];
		}

		/// <summary>Makes the object tree with blank components, recording original → copy.</summary>
		static GameObject Shell(GameObject g, Transform parent, Dictionary<object, object> map)
		{
			GameObject c = new GameObject(g.name);
			c.placeholders = g.placeholders;
			c.m_blank = g.m_blank;
			c.m_active = g.m_active;
			RectTransform from = g.m_transform, to = c.m_transform;
			to.m_strict = from.m_strict;
			to.m_localPosition = from.m_localPosition;
			to.m_localScale = from.m_localScale;
			to.m_localRotation = from.m_localRotation;
			to.m_sizeDelta = from.m_sizeDelta;
			to.m_offsetMin = from.m_offsetMin;
			to.m_offsetMax = from.m_offsetMax;
			to.m_pivot = from.m_pivot;
			if ((object)parent != null) { to.m_parent = parent; parent.m_children.Add(to); }
			map[g] = c;
			map[from] = to;
			foreach (Component comp in g.m_components)
				if (!(comp is Transform) && !comp.m_destroyed) map[comp] = c.Attach(comp.GetType());
			foreach (Transform child in g.m_transform.m_children)
				if (!child.m_destroyed) Shell(child.m_gameObject, to, map);
			return c;
		}

		static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (Serialized(f)) f.SetValue(to, Copy(f.GetValue(from), map));
				}
		}

		/// <summary>A field Unity serializes: public or [SerializeField], not [NonSerialized], of a serializable type.</summary>
		internal static bool Serialized(FieldInfo f)
		{
			return !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField)))
				&& Serializable(f.FieldType);
		}

		internal static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsInterface && !(t.Namespace ?? "").StartsWith("System");
		}

		/// <summary>Copies a field value: objects of the copied tree are remapped, others kept; data is copied deep.</summary>
		static object Copy(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			object mapped;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			Type t = v.GetType();
			if (t.IsArray)
			{
				Array a = (Array)v, b = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) b.SetValue(Copy(a.GetValue(i), map), i);
				return b;
			}
			if (v is IList)
			{
				IList b = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) b.Add(Copy(e, map));
				return b;
			}
			if (!Serializable(t)) return v;
			object c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(v, c, t, map);
			return c;
		}
	}
}
