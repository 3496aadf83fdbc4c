// Stand-in for Unity's coroutine scheduler (UnityEngine): a coroutine runs at once to its first yield, then resumes after
// Update on a later frame: null, a number, a bool or anything else -> next frame; WaitForSeconds -> scaled time;
// WaitForFixedUpdate -> after the next FixedUpdate round; a Coroutine or IEnumerator -> when it ends; an object with a
// public bool isDone (WWW, AsyncOperation) -> once it is true. Coroutines stop with their behaviour or its object's
// deactivation, not when the behaviour is disabled.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static partial class Engine
	{
		internal enum Wait { Frame, Seconds, Fixed, Routine, Poll }
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly Dictionary<Type, PropertyInfo> isDoneProps = new Dictionary<Type, PropertyInfo>();
		static int fixedRounds;

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null) return DoneRoutine(owner);
			if (owner.destroyed || owner.go.template || !owner.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.go.name + "' is inactive!");
				return DoneRoutine(owner);
			}
			var c = new Coroutine { owner = owner, routine = routine, method = method };
			owner.running.Add(c);
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static Coroutine DoneRoutine(MonoBehaviour owner) { return new Coroutine { owner = owner, done = true }; }

		static void Step(Coroutine c)
		{
			for (int guard = 0; !c.done; guard++)
			{
				bool more;
				try { more = c.routine.MoveNext(); }
				catch (Exception e) { LogException(e); more = false; }
				if (c.done) return;
				if (!more) { Finish(c); return; }
				object y = c.routine.Current;
				c.stamp = frameCount;
				c.on = null;
				c.wait = Wait.Frame;
				if (y is WaitForSeconds w) { c.wait = Wait.Seconds; c.until = time + w.seconds; return; }
				if (y is WaitForFixedUpdate) { c.wait = Wait.Fixed; c.stamp = fixedRounds; return; }
				Coroutine sub = y as Coroutine;
				if (y is IEnumerator nested) sub = StartRoutine(c.owner, nested, null);
				if (sub != null)
				{
					if (sub.done)
					{
						if (guard < 1000) continue;
						return;
					}
					c.wait = Wait.Routine;
					c.on = sub;
					(sub.waiters ?? (sub.waiters = new List<Coroutine>())).Add(c);
					return;
				}
				if (y != null && IsDone(y.GetType()) is PropertyInfo p) { c.wait = Wait.Poll; c.on = y; c.isDone = p; }
				return;
			}
		}

		static PropertyInfo IsDone(Type t)
		{
			if (!isDoneProps.TryGetValue(t, out PropertyInfo p))
			{
				p = t.GetProperty("isDone", BindingFlags.Public | BindingFlags.Instance);
				if (p != null && p.PropertyType != typeof(bool)) p = null;
				isDoneProps[t] = p;
			}
			return p;
		}

		// A finished coroutine resumes the ones that yielded it at once.
		static void Finish(Coroutine c)
		{
			c.done = true;
			c.owner.running.Remove(c);
			if (c.waiters != null)
				foreach (Coroutine w in c.waiters.ToArray())
					if (!w.done && w.on == c) Step(w);
		}

		// A stopped coroutine does not resume the ones waiting on it.
		internal static void StopRoutine(Coroutine c)
		{
			c.done = true;
			c.owner.running.Remove(c);
		}

		internal static void StopAll(MonoBehaviour b)
		{
			foreach (Coroutine c in b.running.ToArray()) StopRoutine(c);
		}

		static void ResumeRoutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done || frameCount <= c.stamp) continue;
				if (c.wait == Wait.Seconds && time + 1e-7 < c.until) continue;
				if (c.wait == Wait.Poll && !Polled(c)) continue;
				if (c.wait == Wait.Fixed || c.wait == Wait.Routine) continue;
				Step(c);
			}
		}

		static bool Polled(Coroutine c)
		{
			try { return (bool)c.isDone.GetValue(c.on); }
			catch (Exception e) { LogException(e); return true; }
		}

		static void ResumeFixed()
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && c.wait == Wait.Fixed && c.stamp < fixedRounds) Step(c);
		}
	}
}
