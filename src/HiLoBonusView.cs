using System;
using System.Collections.Generic;
using Engine;

/// <summary>
/// Higher/lower card bonus: shows the card, the rewards ladder and the Higher/Lower buttons, and
/// raises the player's choice and the end of each card's display.
/// </summary>
public class HiLoBonusView : ScreenBehavior, IBonusView
{
	public tk2dUIItem HigherButton;
	public tk2dUIItem LowerButton;
	public tk2dTextMesh CardText;
	public tk2dTextMesh PromptText;
	public tk2dTextMesh[] RewardTexts;

	public string ConfigName;

	public GameLogic GameLogic;

	public event Action OnComplete;
	public event Action OnDisplayCompleted;
	public event Action<HiLoChoice> OnHiLoChoice;

	private HiLoBonusMachine Machine;
	private List<double> Rewards = new List<double>();
	private bool HigherEnabled;
	private bool LowerEnabled;

	void Start()
	{
		Machine = new HiLoBonusMachine(new HiLoConfig(LoadConfig(ConfigName)));
		StateMachine = new BonusStateMachine(Machine, UserManager.Instance.User, this, this.GameLogic);

		HigherButton.OnClick += delegate() { Choose(HiLoChoice.Higher, HigherEnabled); };
		LowerButton.OnClick += delegate() { Choose(HiLoChoice.Lower, LowerEnabled); };
	}

	void Choose(HiLoChoice choice, bool enabled)
	{
		if (enabled && OnHiLoChoice != null)
			OnHiLoChoice(choice);
	}

	public void Init(List<double> rewards)
	{
		Rewards = rewards;
		UpdateRewards(0);
	}

	/// <summary>
	/// A Two cannot go lower and an Ace cannot go higher; the selected button stays marked while
	/// the next card shows.
	/// </summary>
	public void SetButtonState(bool higherEnabled, bool lowerEnabled, bool higherSelected, bool lowerSelected)
	{
		HigherEnabled = higherEnabled;
		LowerEnabled = lowerEnabled;
		HigherButton.enabled = higherEnabled;
		LowerButton.enabled = lowerEnabled;
		if (higherSelected || lowerSelected)
			ShowText(PromptText, higherSelected ? "Higher..." : "Lower...");
		else if (higherEnabled || lowerEnabled)
			ShowText(PromptText, "Higher or lower?");
	}

	public void DisplayValue(int value, bool first, bool success)
	{
		ShowText(CardText, ((Rank)value).ToString());
		if (!first)
			ShowText(PromptText, success ? "Right!" : "Wrong!");
		Invoke("RaiseDisplayCompleted", 1f);
	}

	void RaiseDisplayCompleted()
	{
		if (OnDisplayCompleted != null)
			OnDisplayCompleted();
	}

	/// <summary>
	/// The ladder marks the reward for the number of right guesses so far.
	/// </summary>
	public void UpdateRewards(int step)
	{
		for (int i = 0; i < RewardTexts.Length; i++)
		{
			if (i < Rewards.Count)
				ShowText(RewardTexts[i], (i == step ? "> " : "") + Util.CreditFormat(Rewards[i], false, false, Util.DecimalFormat.NoDecimals));
			else
				ShowText(RewardTexts[i], string.Empty);
		}
	}

	public void GameOver(double reward)
	{
		ShowText(PromptText, "You win " + Util.CreditFormat(reward, false, false, Util.DecimalFormat.NoDecimals) + "!");
		Invoke("RaiseComplete", 2f);
	}

	void RaiseComplete()
	{
		if (OnComplete != null)
			OnComplete();
	}

	public void Reset()
	{
		HigherEnabled = false;
		LowerEnabled = false;
		ShowText(CardText, string.Empty);
		ShowText(PromptText, string.Empty);
		foreach (var text in RewardTexts)
			ShowText(text, string.Empty);
	}
}
