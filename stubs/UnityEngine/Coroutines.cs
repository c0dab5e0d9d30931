// Stand-in for Unity (UnityEngine): coroutines (yield null, WaitForSeconds in game time, nested IEnumerator, another Coroutine).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class Coroutine
	{
		static readonly List<Coroutine> running = new List<Coroutine>();

		MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		float wakeTime;
		Coroutine waitFor;
		long lastFrame;
		bool done;

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine) {
			if (!owner.gameObject.activeInHierarchy) {
				Console.Error.WriteLine("Coroutine couldn't be started because " + owner.name + " is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.owner = owner;
			c.stack.Push(routine);
			running.Add(c);
			c.Step();
			return c;
		}

		// Runs until the routine waits or ends; a nested IEnumerator runs to its end first
		void Step() {
			lastFrame = Engine.frame;
			try {
				while (stack.Count > 0) {
					IEnumerator e = stack.Peek();
					if (!e.MoveNext()) { stack.Pop(); continue; }
					object y = e.Current;
					if (y is IEnumerator nested) { stack.Push(nested); continue; }
					if (y is WaitForSeconds w) wakeTime = Time.time + w.seconds;
					else if (y is Coroutine other) waitFor = other;
					// Any other yielded value, WaitForEndOfFrame included, resumes next frame in
					// this stub; Unity resumes WaitForEndOfFrame at the end of the same frame.
					return;
				}
			} catch (Exception ex) {
				Engine.Report(ex, owner.GetType().Name + " coroutine");
			}
			done = true;
		}

		// Once a frame, after Update; routines of destroyed or inactive objects stop
		internal static void RunAll() {
			int count = running.Count;
			for (int i = 0; i < count; i++) {
				Coroutine c = running[i];
				if (c.done || c.lastFrame == Engine.frame) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
				if (Time.time + 0.0001f < c.wakeTime || ((object)c.waitFor != null && !c.waitFor.done)) continue;
				c.waitFor = null;
				c.Step();
			}
			running.RemoveAll(c => c.done);
		}

		// SetActive(false) stops the routines of the object and its children
		internal static void StopAll(Transform root) {
			foreach (Coroutine c in running)
				for (Transform t = c.owner.go.transform; (object)t != null; t = t.parentRef)
					if ((object)t == root) { c.done = true; break; }
		}

		internal static void Clear() { running.Clear(); }
	}
}
