// Stand-in for the HOTween tween library: only the members the scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Holoville.HOTween
{
	public class HOTween
	{
		public static Tweener To(object p_target, float p_duration, TweenParms p_parms) { throw new NotImplementedException("issue 3"); }
		public static Tweener From(object p_target, float p_duration, TweenParms p_parms) { throw new NotImplementedException("issue 3"); }
		public static int Kill(object p_target) { throw new NotImplementedException("issue 3"); }
		public static List<Tweener> GetTweenersByTarget(object p_target, bool p_includeNestedTweens) { throw new NotImplementedException("issue 3"); }
	}

	public interface IHOTweenComponent
	{
		bool isComplete { get; }
		void Kill();
		void Pause();
	}

	public class Tweener : Core.ABSTweenComponent
	{
	}

	public class Sequence : Core.ABSTweenComponent
	{
		public Sequence() { }
		public Sequence(SequenceParms p_parms) { }
		public float Append(IHOTweenComponent p_twMember) { throw new NotImplementedException("issue 3"); }
		public float AppendInterval(float p_duration) { throw new NotImplementedException("issue 3"); }
		public void AppendCallback(Core.TweenDelegate.TweenCallback p_callback) { throw new NotImplementedException("issue 3"); }
		public void InsertCallback(float p_time, Core.TweenDelegate.TweenCallback p_callback) { throw new NotImplementedException("issue 3"); }
	}

	public class TweenParms
	{
		public TweenParms Prop(string p_propName, object p_endValOrPlugin) { throw new NotImplementedException("issue 3"); }
		public TweenParms Prop(string p_propName, object p_endValOrPlugin, bool p_isRelative) { throw new NotImplementedException("issue 3"); }
		public TweenParms Ease(EaseType p_easeType) { throw new NotImplementedException("issue 3"); }
		public TweenParms Ease(AnimationCurve p_animationCurve) { throw new NotImplementedException("issue 3"); }
		public TweenParms Delay(float p_delay) { throw new NotImplementedException("issue 3"); }
		public TweenParms Loops(int p_loops) { throw new NotImplementedException("issue 3"); }
		public TweenParms SpeedBased() { throw new NotImplementedException("issue 3"); }
		public TweenParms OnComplete(Core.TweenDelegate.TweenCallback p_function) { throw new NotImplementedException("issue 3"); }
	}

	public class SequenceParms
	{
		public SequenceParms Loops(int p_loops) { throw new NotImplementedException("issue 3"); }
	}

	public enum EaseType { Linear, EaseInQuad, EaseOutQuad, EaseInOutSine, EaseInExpo, EaseOutBounce, EaseOutBack }

	public enum LoopType { Yoyo }

}
namespace Holoville.HOTween.Core
{
	public abstract class ABSTweenComponent : IHOTweenComponent
	{
		public LoopType loopType { get; set; }
		public bool isComplete { get; set; }
		public void Kill() { throw new NotImplementedException("issue 3"); }
		public void Play() { throw new NotImplementedException("issue 3"); }
		public void Pause() { throw new NotImplementedException("issue 3"); }
		public void Complete() { throw new NotImplementedException("issue 3"); }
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
		public PlugDouble(double p_endVal) { }
	}

}
