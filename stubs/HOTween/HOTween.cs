// Stand-in for the HOTween tween library: tweens fields and properties of any object by reflection over the frame loop.
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
	/// <summary>
	/// Imitates the HOTween API: a static list holds every live tween and sequence, and Update(dt)
	/// advances each top-level, unpaused, unfinished one by dt, then drops killed and finished
	/// ones. A Tweener finds the named field or read-write property by reflection, records start
	/// and end values when its delay ends, and sets eased in-between values each update. A Sequence
	/// lays tweens and callbacks on a timeline and drives its children itself.
	/// </summary>
	public class HOTween
	{
		// Every tween and sequence not yet killed or finished, nested ones included.
		internal static readonly List<ABSTweenComponent> all = new List<ABSTweenComponent>();

		public static Tweener To(object p_target, float p_duration, TweenParms p_parms) { return new Tweener(p_target, p_duration, p_parms, false); }
		public static Tweener From(object p_target, float p_duration, TweenParms p_parms) { return new Tweener(p_target, p_duration, p_parms, true); }

		public static int Kill(object p_target)
		{
			List<Tweener> tweens = GetTweenersByTarget(p_target, false);
			foreach (Tweener t in tweens) t.Kill();
			return tweens.Count;
		}

		public static List<Tweener> GetTweenersByTarget(object p_target, bool p_includeNestedTweens)
		{
			List<Tweener> found = new List<Tweener>();
			foreach (ABSTweenComponent c in all)
				if (c is Tweener t && !t.Dead && ReferenceEquals(t.target, p_target) && (p_includeNestedTweens || t.parent == null)) found.Add(t);
			return found;
		}

		internal static void Update(float dt)
		{
			foreach (ABSTweenComponent c in all.ToArray())
				if (c.parent == null && !c.killed && !c.paused && !c.isComplete) EngineHost.Guard(() => c.GoTo(c.elapsed += dt));
			all.RemoveAll(c => c.Dead || c.Root.isComplete);
		}

		internal static void Clear() { all.Clear(); }
	}

	public interface IHOTweenComponent
	{
		bool isComplete { get; }
		void Kill();
		void Pause();
	}

	public class Tweener : ABSTweenComponent
	{
		class Prop
		{
			public MemberInfo Member;
			public object Value, Start, End;
			public bool Relative;
		}

		internal readonly object target;
		readonly List<Prop> props = new List<Prop>();
		readonly EaseType ease;
		readonly bool speedBased;
		float duration;
		bool started;

		internal Tweener(object target, float duration, TweenParms parms, bool from)
		{
			this.target = target;
			this.duration = duration;
			ease = parms.ease;
			speedBased = parms.speedBased;
			delay = parms.delay;
			loops = parms.loops;
			onComplete = parms.onComplete;
			foreach (TweenParms.PropValue p in parms.props)
			{
				MemberInfo member = FindMember(target.GetType(), p.Name);
				Type type = member is FieldInfo f ? f.FieldType : (member as PropertyInfo)?.PropertyType;
				object value = type == null ? null : Values.Convert(p.Value, type);
				if (value == null)
				{
					UnityEngine.Debug.LogError("HOTween: " + target.GetType().Name + "." + p.Name + " can't be tweened to " + p.Value);
					continue;
				}
				props.Add(new Prop { Member = member, Value = value, Relative = p.Relative });
			}
			// A From tween jumps to its start values at once and runs back to the current ones.
			if (from)
			{
				Startup();
				foreach (Prop p in props)
				{
					object swap = p.Start;
					p.Start = p.End;
					p.End = swap;
					Set(p, p.Start);
				}
			}
			HOTween.all.Add(this);
		}

		internal bool TargetGone { get { return target is UnityEngine.Object o && o == null; } }

		void Startup()
		{
			if (started) return;
			duration = LoopDuration;
			started = true;
			foreach (Prop p in props)
			{
				p.Start = Get(p);
				p.End = p.Relative ? Values.Add(p.Start, p.Value) : p.Value;
			}
		}

		// A speed-based tween's duration is its distance over the speed, from the values at its
		// start (or at the time asked, for a sequence placing it before it starts).
		internal override float LoopDuration
		{
			get
			{
				if (!speedBased || started) return duration;
				float distance = 0;
				foreach (Prop p in props)
				{
					object start = Get(p);
					distance = Math.Max(distance, Values.Distance(start, p.Relative ? Values.Add(start, p.Value) : p.Value));
				}
				return duration == 0 ? 0 : distance / Math.Abs(duration);
			}
		}

		internal override void GoTo(float time)
		{
			if (TargetGone) killed = true;
			else
			{
				if (time >= delay) Startup();
				base.GoTo(time);
			}
		}

		internal override void Render(int loop, float position)
		{
			float d = LoopDuration, f = d > 0 ? Math.Min(position / d, 1) : 1;
			if (loopType == LoopType.Yoyo && loop % 2 == 1) f = 1 - f;
			f = Eases.Apply(ease, f);
			foreach (Prop p in props) Set(p, Values.Lerp(p.Start, p.End, f));
		}

		object Get(Prop p) { return p.Member is FieldInfo f ? f.GetValue(target) : ((PropertyInfo)p.Member).GetValue(target); }

		// A property setter is game code: what it throws is caught and logged.
		void Set(Prop p, object value)
		{
			if (p.Member is FieldInfo f) f.SetValue(target, value);
			else EngineHost.Guard(() => ((PropertyInfo)p.Member).SetValue(target, value));
		}

		static MemberInfo FindMember(Type type, string name)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null; t = t.BaseType)
			{
				PropertyInfo property = t.GetProperty(name, flags);
				if (property != null && property.CanRead && property.CanWrite) return property;
				FieldInfo field = t.GetField(name, flags);
				if (field != null) return field;
			}
			return null;
		}
	}

	public class Sequence : ABSTweenComponent
	{
		class Item
		{
			public float Time;
			public ABSTweenComponent Tween;
			public Core.TweenDelegate.TweenCallback Callback;
		}

		readonly List<Item> items = new List<Item>();
		float length, lastPosition = -1;
		int currentLoop;

		public Sequence() : this(new SequenceParms()) { }

		// A sequence waits for Play().
		public Sequence(SequenceParms p_parms)
		{
			loops = p_parms.loops;
			paused = true;
			HOTween.all.Add(this);
		}

		public float Append(IHOTweenComponent p_twMember)
		{
			ABSTweenComponent member = (ABSTweenComponent)p_twMember;
			member.parent = this;
			items.Add(new Item { Time = length, Tween = member });
			length += member.delay + (member.loops < 0 ? float.PositiveInfinity : member.LoopDuration * Math.Max(member.loops, 1));
			return length;
		}

		public float AppendInterval(float p_duration) { return length += p_duration; }
		public void AppendCallback(Core.TweenDelegate.TweenCallback p_callback) { InsertCallback(length, p_callback); }
		// An insert past the end makes the sequence longer.
		public void InsertCallback(float p_time, Core.TweenDelegate.TweenCallback p_callback)
		{
			items.Add(new Item { Time = p_time, Callback = p_callback });
			length = Math.Max(length, p_time);
		}

		internal override float LoopDuration { get { return length; } }

		internal override void Render(int loop, float position)
		{
			for (; currentLoop < loop; currentLoop++)
			{
				Advance(LoopDuration);
				RewindItems();
			}
			Advance(position);
		}

		void Advance(float position)
		{
			foreach (Item i in items.ToArray())
			{
				if (i.Time > position || killed) continue;
				if (i.Callback != null && i.Time > lastPosition) EngineHost.Guard(() => i.Callback());
				else if (i.Tween != null && !i.Tween.killed) i.Tween.GoTo(position - i.Time);
			}
			lastPosition = position;
		}

		internal override void Rewind()
		{
			base.Rewind();
			currentLoop = 0;
			RewindItems();
		}

		void RewindItems()
		{
			lastPosition = -1;
			foreach (Item i in items)
				if (i.Tween != null) i.Tween.Rewind();
		}
	}

	public class TweenParms
	{
		internal struct PropValue { public string Name; public object Value; public bool Relative; }
		internal readonly List<PropValue> props = new List<PropValue>();
		internal EaseType ease = EaseType.EaseOutQuad;
		internal float delay;
		internal int loops = 1;
		internal bool speedBased;
		internal Core.TweenDelegate.TweenCallback onComplete;

		public TweenParms Prop(string p_propName, object p_endValOrPlugin) { return Prop(p_propName, p_endValOrPlugin, false); }

		public TweenParms Prop(string p_propName, object p_endValOrPlugin, bool p_isRelative)
		{
			props.Add(new PropValue { Name = p_propName, Value = p_endValOrPlugin, Relative = p_isRelative });
			return this;
		}

		public TweenParms Ease(EaseType p_easeType) { ease = p_easeType; return this; }
		// The curve holds no keys in the stand-in: such a tween runs linearly.
		public TweenParms Ease(AnimationCurve p_animationCurve) { ease = EaseType.Linear; return this; }
		public TweenParms Delay(float p_delay) { delay = p_delay; return this; }
		public TweenParms Loops(int p_loops) { loops = p_loops; return this; }
		public TweenParms SpeedBased() { speedBased = true; return this; }
		public TweenParms OnComplete(Core.TweenDelegate.TweenCallback p_function) { onComplete = p_function; return this; }
	}

	public class SequenceParms
	{
		internal int loops = 1;
		public SequenceParms Loops(int p_loops) { loops = p_loops; return this; }
	}

	public enum EaseType { Linear, EaseInQuad, EaseOutQuad, EaseInOutSine, EaseInExpo, EaseOutBounce, EaseOutBack }

	public enum LoopType { Restart, Yoyo }
}

namespace Holoville.HOTween.Core
{
	public abstract class ABSTweenComponent : IHOTweenComponent
	{
		internal int loops = 1;
		internal float delay, elapsed;
		internal bool killed, paused;
		internal Sequence parent;
		internal TweenDelegate.TweenCallback onComplete;

		public LoopType loopType { get; set; }
		public bool isComplete { get; private set; }
		public void Kill() { killed = true; }
		public void Play() { paused = false; }
		public void Pause() { paused = true; }

		// Jumps to the end (the end of the current loop for endless ones) and calls OnComplete.
		public void Complete()
		{
			if (killed || isComplete) return;
			if (loops < 0) loops = 1;
			GoTo(float.MaxValue);
		}

		internal bool Dead { get { return killed || (parent != null && parent.Dead); } }
		internal ABSTweenComponent Root { get { return parent == null ? this : parent.Root; } }
		internal abstract float LoopDuration { get; }
		internal abstract void Render(int loop, float position);
		internal virtual void Rewind() { isComplete = false; }

		// Time since the tween was started, its delay included.
		internal virtual void GoTo(float time)
		{
			float t = time - delay, d = LoopDuration;
			if (killed || isComplete || t < 0) return;
			int n = loops < 0 ? -1 : Math.Max(loops, 1);
			if (d <= 0 || (n > 0 && t >= d * n))
			{
				Render(n > 0 ? n - 1 : 0, Math.Max(d, 0));
				if (killed) return;
				isComplete = true;
				if (onComplete != null) EngineHost.Guard(() => onComplete());
				return;
			}
			int loop = float.IsInfinity(d) ? 0 : (int)(t / d);
			Render(loop, float.IsInfinity(d) ? t : t - loop * d);
		}
	}

	public class TweenDelegate
	{
		public delegate void TweenCallback();
	}
}

namespace Holoville.HOTween.Plugins.Core
{
	public class PlugDouble
	{
		internal readonly double endValue;
		public PlugDouble(double p_endVal) { endValue = p_endVal; }
	}
}
