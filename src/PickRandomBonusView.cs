/*
 * Runs a pick-a-prize bonus screen. Start builds the machine and its BonusStateMachine and wires
 * each item's click to Picked. InitWinnings must come before any pick: it hands over the prizes to
 * reveal in pick order and the prepicked ones. Each pick dequeues one prize. The last pick starts
 * CompletionAnimation, which ends by raising OnComplete. Reset blanks the screen and blocks picks
 * until the next InitWinnings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Engine;

/// <summary>
/// Pick-a-prize bonus: each pick reveals the next queued prize on that item. When the picks are
/// used up the unpicked items show the prepicked prizes and the bonus completes.
/// </summary>
public class PickRandomBonusView : ScreenBehavior, IBonusView, IPickRandomBonusView
{
	public tk2dUIItem[] Items;
	public tk2dTextMesh[] ItemTexts;
	public tk2dTextMesh WinningText;
	public tk2dTextMesh PromptText;

	public string ConfigName;

	public GameLogic GameLogic;

	public event Action OnComplete;

	private PickRandomBonusMachine Machine;

	private Queue<Resource> _winnings;
	private Queue<Resource> _prepicked;
	private bool[] picked;
	private double WinSoFar;
	/// <summary>
	/// Starts true so clicks before InitWinnings return early, before the still-null picked array
	/// is indexed.
	/// </summary>
	private bool done = true;

	void Start()
	{
		Machine = new PickRandomBonusMachine(LoadConfig(ConfigName));
		StateMachine = new BonusStateMachine(Machine, UserManager.Instance.User, this, this.GameLogic);

		for (int i = 0; i < Items.Length; i++)
		{
			// A copy per iteration; the delegates would otherwise all share the loop variable.
			int index = i;
			Items[i].OnClick += delegate() { Picked(index); };
		}
	}

	public void InitWinnings(Queue<Resource> winnings, Queue<Resource> prepickedWinnings)
	{
		_winnings = winnings;
		_prepicked = prepickedWinnings;
		picked = new bool[Items.Length];
		WinSoFar = 0;
		done = false;
		ShowText(WinningText, string.Empty);
		ShowText(PromptText, "Pick " + winnings.Count + "!");
	}

	void Picked(int index)
	{
		if (done || picked[index])
			return;
		picked[index] = true;

		Resource res = _winnings.Dequeue();
		// Only credits add to the running total; another resource shows its count but is not
		// summed.
		if (res.Name == "Credits")
			WinSoFar += res.Count;
		string prize = Util.CreditFormat(res.Count, false, false, Util.DecimalFormat.NoDecimals);
		ShowItem(index, prize, false);
		ShowText(WinningText, Util.CreditFormat(WinSoFar, false, false, Util.DecimalFormat.NoDecimals));
		ShowText(PromptText, _winnings.Count > 0 ? prize + "! Pick " + _winnings.Count + " more" : "You win " + Util.CreditFormat(WinSoFar, false, false, Util.DecimalFormat.NoDecimals) + "!");

		if (_winnings.Count == 0)
		{
			// Set before the animation starts so clicks during it are ignored.
			done = true;
			StartCoroutine(CompletionAnimation());
		}
	}

	IEnumerator CompletionAnimation()
	{
		yield return new WaitForSeconds(1f);

		// The items not picked show what they held, dimmed.
		for (int i = 0; i < Items.Length; i++)
		{
			// Unpicked items take prepicked prizes in item order until the queue runs out. With 6
			// unpicked and 4 prepicked, the last 2 keep their label.
			if (!picked[i] && _prepicked.Count > 0)
				ShowItem(i, Util.CreditFormat(_prepicked.Dequeue().Count, false, false, Util.DecimalFormat.NoDecimals), true);
		}

		yield return new WaitForSeconds(2f);
		if (OnComplete != null)
			OnComplete();
	}

	public void Reset()
	{
		done = true;
		foreach (var text in ItemTexts)
		{
			text.color = Color.white;
			ShowText(text, "?");
		}
		ShowText(WinningText, string.Empty);
		ShowText(PromptText, string.Empty);
	}

	/// <summary>
	/// The item's own label, where the scene gives it one (ItemTexts parallels Items).
	/// </summary>
	void ShowItem(int index, string text, bool dim)
	{
		if (index >= ItemTexts.Length)
			return;
		ItemTexts[index].color = new Color(1, 1, 1, dim ? 0.5f : 1f);
		ShowText(ItemTexts[index], text);
	}
}
