/*
 * Runs the pachinko bonus screen: Init arms it with a bet and ball count, each Drop click takes
 * one ball and asks PachinkoBonusMachine for its reward at once, and a coroutine reveals that
 * reward after a second, adds it to the total and raises OnReward. The dropping flag keeps one
 * ball in play at a time; after the last one, OnComplete fires two seconds later.
 */
using System;
using System.Collections;
using UnityEngine;
using Engine;

/// <summary>
/// Pachinko bonus: each Drop sends one ball through the pins; the pocket it lands in is raised
/// as a reward. After the last ball the bonus completes.
/// </summary>
public class PachinkoBonusView : ScreenBehavior, IBonusView
{
	public tk2dUIItem DropButton;
	public tk2dTextMesh BallsText;
	public tk2dTextMesh RewardText;
	public tk2dTextMesh WinningText;

	public string ConfigName;

	public GameLogic GameLogic;

	public event Action OnComplete;
	public event Action<PachinkoReward> OnReward;

	private PachinkoBonusMachine Machine;
	private double BetAmount;
	private int BallsLeft;
	private double WinSoFar;
	/// <summary>
	/// Starts true so clicks do nothing before Init; Reset sets it back.
	/// </summary>
	private bool dropping = true;

	void Start()
	{
		Machine = new PachinkoBonusMachine(LoadConfig(ConfigName));
		StateMachine = new BonusStateMachine(Machine, UserManager.Instance.User, this, this.GameLogic);

		DropButton.OnClick += DropButton_OnClick;
	}

	public void Init(double betAmount, int ballCount)
	{
		BetAmount = betAmount;
		BallsLeft = ballCount;
		WinSoFar = 0;
		dropping = false;
		ShowText(BallsText, "Balls: " + BallsLeft);
		ShowText(RewardText, string.Empty);
		ShowText(WinningText, string.Empty);
	}

	void DropButton_OnClick()
	{
		if (dropping || BallsLeft == 0)
			return;
		dropping = true;
		BallsLeft--;
		ShowText(BallsText, "Balls: " + BallsLeft);
		StartCoroutine(Drop(Machine.DropBall(BetAmount)));
	}

	IEnumerator Drop(PachinkoReward reward)
	{
		ShowText(RewardText, "...");
		yield return new WaitForSeconds(1f);

		// The pocket index is shown counted from 1.
		ShowText(RewardText, "Pocket " + (reward.Pocket + 1) + ": " + Util.CreditFormat(reward.Reward.Count, false, false, Util.DecimalFormat.NoDecimals));
		// Only Credits rewards add to the shown total; other resources are still shown and raised.
		if (reward.Reward.Name == "Credits")
			WinSoFar += reward.Reward.Count;
		ShowText(WinningText, Util.CreditFormat(WinSoFar, false, false, Util.DecimalFormat.NoDecimals));
		if (OnReward != null)
			OnReward(reward);

		if (BallsLeft == 0)
		{
			yield return new WaitForSeconds(2f);
			if (OnComplete != null)
				OnComplete();
		}
		else
		{
			dropping = false;
		}
	}

	public void Reset()
	{
		dropping = true;
		BallsLeft = 0;
		ShowText(BallsText, string.Empty);
		ShowText(RewardText, string.Empty);
		ShowText(WinningText, string.Empty);
	}
}
