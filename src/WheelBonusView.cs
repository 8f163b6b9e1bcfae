/*
 * Runs the wheel bonus screen: InitSteps hands it the queued results and the wheel's segments, and
 * each Spin click dequeues one result and animates the wheel onto it. While a spin runs, the
 * spinning flag ignores further clicks; after the last result, OnComplete fires two seconds later.
 * Reset empties the queue, so clicks stay ignored until the next InitSteps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Engine;

/// <summary>
/// Wheel bonus: each Spin runs the wheel past its segments and stops on the next queued result.
/// After the last spin the bonus completes.
/// </summary>
public class WheelBonusView : ScreenBehavior, IBonusView
{
	public tk2dUIItem SpinButton;
	public tk2dTextMesh ResultText;
	public tk2dTextMesh WinningText;
	public tk2dTextMesh PromptText;

	public string ConfigName;

	public GameLogic GameLogic;

	public event Action OnComplete;

	private WheelBonusMachine Machine;
	private Queue<WheelResult> Results;
	private List<WheelPosition> Positions;
	private double WinSoFar;
	private bool spinning = true;

	void Start()
	{
		Machine = new WheelBonusMachine(LoadConfig(ConfigName));
		StateMachine = new BonusStateMachine(Machine, UserManager.Instance.User, this, this.GameLogic);

		SpinButton.OnClick += SpinButton_OnClick;
	}

	public void InitSteps(Queue<WheelResult> results, List<WheelPosition> positions)
	{
		// Copies the queue, so dequeuing here leaves the caller's queue as it was.
		Results = new Queue<WheelResult>(results);
		Positions = positions;
		WinSoFar = 0;
		spinning = false;
		ShowText(ResultText, string.Empty);
		ShowText(WinningText, string.Empty);
		ShowText(PromptText, "Spins left: " + Results.Count);
	}

	void SpinButton_OnClick()
	{
		if (spinning || Results == null || Results.Count == 0)
			return;
		spinning = true;
		StartCoroutine(Spin(Results.Dequeue()));
	}

	/// <summary>
	/// Two full turns, slowing down, then on to the result's segment.
	/// </summary>
	IEnumerator Spin(WheelResult result)
	{
		// With 8 segments and Position 3, ticks is 19: the loop shows 20 frames and stops on
		// Positions[19 % 8], segment 3, each wait growing from 0.03 s to 0.13 s.
		int ticks = Positions.Count * 2 + result.Position;
		for (int i = 0; i <= ticks; i++)
		{
			ShowText(ResultText, "x" + Positions[i % Positions.Count].Multiplier);
			yield return new WaitForSeconds(0.03f + 0.1f * i / ticks);
		}

		// The win is the result's Winning times the user's bet at the moment the spin ends.
		WinSoFar += result.Winning * UserManager.Instance.User.BetAmount;
		ShowText(WinningText, Util.CreditFormat(WinSoFar, false, false, Util.DecimalFormat.NoDecimals));
		ShowText(PromptText, Results.Count > 0 ? "Spins left: " + Results.Count : "You win " + Util.CreditFormat(WinSoFar, false, false, Util.DecimalFormat.NoDecimals) + "!");

		if (Results.Count == 0)
		{
			yield return new WaitForSeconds(2f);
			if (OnComplete != null)
				OnComplete();
		}
		else
		{
			spinning = false;
		}
	}

	public void Reset()
	{
		spinning = true;
		Results = null;
		ShowText(ResultText, string.Empty);
		ShowText(WinningText, string.Empty);
		ShowText(PromptText, string.Empty);
	}
}
