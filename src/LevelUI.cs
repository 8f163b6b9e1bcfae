using System;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;
using Engine;

/// <summary>
/// The HUD's experience bar: Exp fills the bar from the current level's required experience to
/// the next level's. Diamonds is where experience doobers fly to.
/// </summary>
public class LevelUI : MonoBehaviour
{
	public GameObject Diamonds;
	public tk2dUIProgressBar Bar;

	double exp;
	public double Exp
	{
		get { return exp; }
		set
		{
			exp = value;

			Level level = UserManager.Instance.User.Level;
			Level next = GameConfig.Instance.Levels.Find(l => l.LevelNum == level.LevelNum + 1);
			if (next == null)
				return;

			Bar.Value = (float)Math.Min(1, Math.Max(0, (exp - level.RequiredExp) / (next.RequiredExp - level.RequiredExp)));
		}
	}

	/// <summary>
	/// Rolls Exp to exp over time seconds, from wherever a running roll had reached.
	/// </summary>
	public void StartAnimation(double exp, float time)
	{
		HOTween.Kill(this);
		HOTween.To(this, time, new TweenParms().Prop("Exp", new PlugDouble(exp)));
	}
}
