// Stand-in for Unity's coroutine scheduler and its yield instructions (Coroutine, WaitFor*, AsyncOperation).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal string method;
		internal IEnumerator routine;
		internal bool done;
		internal object wait;
		internal int waitFrame;
		internal double waitUntil;
	}

	public class AsyncOperation
	{
		internal int doneFrame = int.MaxValue;
		internal bool isDone { get { return EngineHost.frame >= doneFrame; } }
		/// <summary>
		/// Only 0 or 1 here; Unity's progress passes through values in between while loading.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
	}

	public sealed class AssetBundleRequest : AsyncOperation
	{
		internal AssetBundle bundle;
		internal string assetName;
		Object loaded;
		public Object asset { get { return isDone ? loaded ?? (loaded = bundle.Load(assetName)) : null; } }
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame
	{
	}

	public sealed class WaitForFixedUpdate
	{
	}

	internal static class Coroutines
	{
		internal static readonly List<Coroutine> all = new List<Coroutine>();

		// Runs the routine up to its first yield at once, as Unity does.
		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null) return null;
			if (owner.destroyed || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, routine = routine, method = method };
			all.Add(co);
			Resume(co);
			return co;
		}

		internal static void Stop(MonoBehaviour owner, string method)
		{
			foreach (Coroutine co in all)
				if (ReferenceEquals(co.owner, owner) && co.method == method) co.done = true;
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine co in all)
				if (ReferenceEquals(co.owner, owner)) co.done = true;
		}

		static void Resume(Coroutine co)
		{
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { EngineHost.Report(e); more = false; }
			if (!more || co.done)
			{
				// A routine waiting on this one goes on at once, as in Unity.
				co.done = true;
				foreach (Coroutine waiting in all.ToArray())
					if (!waiting.done && ReferenceEquals(waiting.wait, co)) Resume(waiting);
				return;
			}
			co.wait = co.routine.Current;
			co.waitFrame = EngineHost.frame;
			if (co.wait is WaitForSeconds w) co.waitUntil = EngineHost.now + w.seconds;
			else if (co.wait is IEnumerator nested) co.wait = Start(co.owner, nested, null);
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			if (co.wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (co.wait is Coroutine c) return c.done;
			if (co.wait is WWW www) return www.isDone;
			if (co.wait is AsyncOperation op) return op.isDone;
			if (EngineHost.frame <= co.waitFrame) return false;
			// Any other yield value, WaitForFixedUpdate included, resumes on the next frame here;
			// Unity resumes after WaitForFixedUpdate only once the next physics step has run.
			return !(co.wait is WaitForSeconds) || EngineHost.now >= co.waitUntil - 1e-6;
		}

		internal static void Run(bool endOfFrame)
		{
			foreach (Coroutine co in all.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed) co.done = true;
				else if (Ready(co, endOfFrame)) Resume(co);
			}
			all.RemoveAll(co => co.done);
		}
	}
}
