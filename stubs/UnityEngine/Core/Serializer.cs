// Stand-in for Unity's serializer (UnityEngine), as far as the player shows it: which fields Instantiate copies, the
// defaults a new script gets ("" strings, empty arrays and lists, new [Serializable] objects), and, for the host's scene
// tables, blank placeholders for art (AudioClip, Material, Texture, Font, Mesh, AnimationClip) left unset.
// Engine types (this assembly) copy all their instance fields except [NonSerialized] and readonly ones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable SYSLIB0050 // NonSerialized and Serializable are what Unity's serializer reads

namespace UnityEngine
{
	internal static class Serial
	{
		static readonly Assembly engine = typeof(Object).Assembly;
		static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static FieldInfo[] Fields(Type t)
		{
			if (fields.TryGetValue(t, out FieldInfo[] found)) return found;
			var list = new List<FieldInfo>();
			for (Type k = t; k != null && k != typeof(object) && k != typeof(Object) && k != typeof(Component) && k != typeof(Behaviour) && k != typeof(MonoBehaviour) && k != typeof(Transform); k = k.BaseType)
				foreach (FieldInfo f in k.GetFields(Declared))
				{
					if (f.IsInitOnly || f.IsNotSerialized) continue;
					if (k.Assembly == engine || ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType))) list.Add(f);
				}
			return fields[t] = list.ToArray();
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsValueType) return !t.IsGenericType;
			if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
			if (IsList(t)) return Element(t.GetGenericArguments()[0]);
			return IsClass(t);
		}

		static bool Element(Type t) { return !t.IsArray && !IsList(t) && Serializable(t); }
		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		// A plain class serialized inline: the game's [Serializable] classes and the engine's own (GUIStyle...).
		static bool IsClass(Type t)
		{
			if (!t.IsClass || t.IsAbstract || t.IsGenericType || typeof(Delegate).IsAssignableFrom(t) || typeof(Object).IsAssignableFrom(t)) return false;
			if (t.Assembly == engine) return true;
			string asm = t.Assembly.GetName().Name;
			return (t.Attributes & TypeAttributes.Serializable) != 0 && t.Assembly != typeof(object).Assembly
				&& !asm.StartsWith("System") && !asm.StartsWith("Microsoft") && asm != "netstandard" && asm != "mscorlib";
		}

		static object New(Type t)
		{
			if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(t, true);
			return RuntimeHelpers.GetUninitializedObject(t);
		}

		internal static void Copy(Component src, Component dst, Dictionary<Object, Object> map)
		{
			if (src is Behaviour b) ((Behaviour)dst).enabled = b.enabled;
			foreach (FieldInfo f in Fields(src.GetType())) f.SetValue(dst, Value(f.GetValue(src), map, 0));
		}

		static object Value(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null || v is string) return v;
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			if (v is Array a)
			{
				if (a.Rank != 1) return v;
				Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(Value(a.GetValue(i), map, depth), i);
				return n;
			}
			Type t = v.GetType();
			if (t.IsValueType) return v;
			if (IsList(t))
			{
				var l = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) l.Add(Value(e, map, depth));
				return l;
			}
			if (IsClass(t) && depth < 8)
			{
				object n = New(t);
				foreach (FieldInfo f in Fields(t)) f.SetValue(n, Value(f.GetValue(v), map, depth + 1));
				return n;
			}
			return v;
		}

		// What a new script gets before Awake: "" for strings, empty arrays and lists, new [Serializable] objects.
		internal static void FillDefaults(object o, int depth = 0)
		{
			foreach (FieldInfo f in Fields(o.GetType()))
			{
				if (f.DeclaringType.Assembly == engine) continue;
				Type t = f.FieldType;
				object v = f.GetValue(o);
				if (v != null)
				{
					if (IsClass(t) && t.Assembly != engine && depth < 7) FillDefaults(v, depth + 1);
					continue;
				}
				if (t == typeof(string)) v = "";
				else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
				else if (IsList(t)) v = Activator.CreateInstance(t);
				else if (IsClass(t) && depth < 7)
				{
					v = New(t);
					if (t.Assembly != engine) FillDefaults(v, depth + 1);
				}
				if (v != null) f.SetValue(o, v);
			}
		}

		static readonly HashSet<string> artNames = new HashSet<string> { "AudioClip", "Material", "Texture", "Texture2D", "Font", "Mesh", "AnimationClip" };

		static bool IsArt(Type t)
		{
			return typeof(Object).IsAssignableFrom(t) && artNames.Contains(t.Name) && t.Assembly == engine;
		}

		static Object Art(Type t, string name)
		{
			if (t.IsAbstract || t.GetConstructor(Type.EmptyTypes) == null)
				foreach (Type s in engine.GetTypes())
					if (t.IsAssignableFrom(s) && !s.IsAbstract && s.GetConstructor(Type.EmptyTypes) != null) { t = s; break; }
			var o = (Object)Activator.CreateInstance(t);
			o.name = name;
			return o;
		}

		// Host scene tables: art fields (and arrays or lists of art) left unset get a blank placeholder named after the
		// field (an empty array gets one); [Serializable] objects inside are filled too. On the engine's own components
		// the public fields and settable properties count (not `material` where `sharedMaterial` exists).
		internal static void FillArt(object o, int depth)
		{
			Type type = o.GetType();
			foreach (FieldInfo f in Fields(type))
				if (f.DeclaringType.Assembly != engine) Fill(f.FieldType, f.GetValue(o), v => f.SetValue(o, v), f.Name, depth);
			if (type.Assembly != engine) return;
			foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
				if (!f.IsInitOnly) Fill(f.FieldType, f.GetValue(o), v => f.SetValue(o, v), f.Name, depth);
			foreach (PropertyInfo p in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
			{
				if (!p.CanRead || !p.CanWrite || p.GetIndexParameters().Length > 0 || p.SetMethod == null || !p.SetMethod.IsPublic) continue;
				if (type.GetProperty("shared" + char.ToUpper(p.Name[0]) + p.Name.Substring(1)) != null) continue;
				if (!IsArt(p.PropertyType) && !(p.PropertyType.IsArray && IsArt(p.PropertyType.GetElementType()))) continue;
				Fill(p.PropertyType, p.GetValue(o), v => p.SetValue(o, v), p.Name, depth);
			}
		}

		static void Fill(Type t, object cur, Action<object> set, string name, int depth)
		{
			if (IsArt(t))
			{
				if (cur == null || ((Object)cur).destroyed) set(Art(t, name));
				return;
			}
			if (t.IsArray)
			{
				Type e = t.GetElementType();
				var a = (Array)cur;
				if (IsArt(e))
				{
					if (a == null || a.Length == 0) a = Array.CreateInstance(e, 1);
					for (int i = 0; i < a.Length; i++)
						if (a.GetValue(i) == null) a.SetValue(Art(e, name), i);
					set(a);
				}
				else if (a != null && IsClass(e) && depth < 7)
					foreach (object x in a) if (x != null) FillArt(x, depth + 1);
				return;
			}
			if (IsList(t))
			{
				Type e = t.GetGenericArguments()[0];
				var l = (IList)cur;
				if (l == null) return;
				if (IsArt(e))
				{
					if (l.Count == 0) l.Add(null);
					for (int i = 0; i < l.Count; i++)
						if (l[i] == null) l[i] = Art(e, name);
				}
				else if (IsClass(e) && depth < 7)
					foreach (object x in l) if (x != null) FillArt(x, depth + 1);
				return;
			}
			if (cur != null && IsClass(t) && t.Assembly != engine && depth < 7) FillArt(cur, depth + 1);
		}
	}

	public static partial class Engine
	{
		// Host scene tables: blank placeholders for the art fields of a component that its table left unset.
		public static void FillArt(Component c) { Serial.FillArt(c, 0); }
	}
}
