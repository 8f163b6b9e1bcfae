/*
 * Drives a double-or-nothing card bonus screen. Awake creates the machine, the BonusStateMachine
 * and the history list, and wires seven buttons. The red and black buttons send a color guess with
 * no card, the four suit buttons send a card guess with no color, and the take button sends
 * TakeWinnings, each as a new DoubleOrNothingAction through OnAction. DisplayValue flips the drawn
 * card, plays a success or fail sound and raises OnDisplayCompleted after a delay. HistoryCards
 * holds the shown cards, capped at six and laid out by UpdateHistoryPositions, and Reset rebuilds
 * it from the user's saved history.
 */
using System;
using DataResources;
using Engine;
using Engine.Animation;
using Engine.Machines.SlotMachine;
using System.Collections.Generic;
using UnityEngine;

public class DoubleOrNothingView : ScreenBehavior, IBonusView, IDoubleOrNothingView
{

	public tk2dUIItem RedButton;
	public tk2dUIItem BlackButton;
	public tk2dUIItem HeartButton;
	public tk2dUIItem DiamondButton;
	public tk2dUIItem SpadeButton;
	public tk2dUIItem ClubButton;
	public tk2dUIItem TakeWinningButton;

	public tk2dTextMesh CurrentWinningsText;
	public tk2dTextMesh DoubleWinningsText;
	public tk2dTextMesh QuadWinningsText;

	public AudioSource Music;

	public PlayingCard CardPrefab;

	public GameLogic GameLogic;

	public event System.Action OnComplete;
	public event Action<DoubleOrNothingAction> OnAction;
	public event System.Action OnDisplayCompleted;

	private DoubleOrNothingMachine Machine;
	private bool ButtonsPressable;
	private List<PlayingCard> HistoryCards;

	void Awake()
	{
		Machine = new DoubleOrNothingMachine();
		// The list is created in Awake so Reset and DisplayValue always find it non-null.
		HistoryCards = new List<PlayingCard>();

		StateMachine = new BonusStateMachine(Machine, UserManager.Instance.User, this, this.GameLogic);

		RedButton.OnClick += new System.Action(RedButton_OnClick);
		BlackButton.OnClick += new System.Action(BlackButton_OnClick);
		ClubButton.OnClick += new System.Action(ClubButton_OnClick);
		SpadeButton.OnClick += new System.Action(SpadeButton_OnClick);
		HeartButton.OnClick += new System.Action(HeartButton_OnClick);
		DiamondButton.OnClick += new System.Action(DiamondButton_OnClick);
		TakeWinningButton.OnClick += new System.Action(TakeWinningButton_OnClick);

		Music.Stop();
	}

	void TakeWinningButton_OnClick()
	{
		// Only TakeWinnings is set; the color and card selections keep their default values.
		if (OnAction != null)
			OnAction(new DoubleOrNothingAction { TakeWinnings = true });
	}

	void DiamondButton_OnClick()
	{
		if (OnAction != null)
			OnAction(new DoubleOrNothingAction { DoubleSelection = DoubleOrNothingColor.None, QuadSelection = DoubleOrNothingCard.Diamond });
	}

	void HeartButton_OnClick()
	{
		if (OnAction != null)
			OnAction(new DoubleOrNothingAction { DoubleSelection= DoubleOrNothingColor.None, QuadSelection = DoubleOrNothingCard.Heart });
	}

	void SpadeButton_OnClick()
	{
		if (OnAction != null)
			OnAction(new DoubleOrNothingAction { DoubleSelection = DoubleOrNothingColor.None, QuadSelection = DoubleOrNothingCard.Spade });
	}

	void ClubButton_OnClick()
	{
		if (OnAction != null)
			OnAction(new DoubleOrNothingAction { DoubleSelection = DoubleOrNothingColor.None, QuadSelection = DoubleOrNothingCard.Club });
	}

	void BlackButton_OnClick()
	{
		if (OnAction != null)
			OnAction(new DoubleOrNothingAction { DoubleSelection = DoubleOrNothingColor.Black, QuadSelection = DoubleOrNothingCard.None });
	}

	void RedButton_OnClick()
	{
		if (OnAction != null)
			OnAction(new DoubleOrNothingAction { DoubleSelection = DoubleOrNothingColor.Red, QuadSelection = DoubleOrNothingCard.None });
	}

	public void Reset()
	{
		// Cards from the previous round are destroyed before the saved history is rebuilt, so none
		// are shown twice.
		foreach (var card in HistoryCards)
		{
			Destroy(card.gameObject);
		}
		HistoryCards.Clear();


		foreach (var card in UserManager.Instance.User.DoubleOrNothingData.History)
		{
			var newCard = Instantiate(CardPrefab) as PlayingCard;

			// Only the suit is shown, so every card is a "10". A history value outside the four
			// suits leaves the new card as the prefab made it.
			switch (card)
			{
				case DoubleOrNothingCard.Club:
					newCard.SetCard("10", CardSuit.Club);
					break;
				case DoubleOrNothingCard.Diamond:
					newCard.SetCard("10", CardSuit.Diamond);
					break;
				case DoubleOrNothingCard.Heart:
					newCard.SetCard("10", CardSuit.Heart);
					break;
				case DoubleOrNothingCard.Spade:
					newCard.SetCard("10", CardSuit.Spade);
					break;
			}

			newCard.FlipTo(true, delegate() { });
			newCard.transform.parent = this.transform;

			HistoryCards.Add(newCard);
		}

		// The instant layout places the rebuilt cards with no tween and also trims them to six.
		UpdateHistoryPositions(true);

        // Music plays only when the user has not muted it; otherwise its object is turned off.
        if (!UserManager.Instance.User.MuteMusic)
        {
            Music.Play();
            Music.gameObject.SetActive(true);
        }
        else
        {
            Music.gameObject.SetActive(false);
        }
        
	}

	public void DisplayValue(DoubleOrNothingCard value, bool loss)
	{
		var card = Instantiate(CardPrefab) as PlayingCard;
		CardSuit suit = CardSuit.Club;
		// Any value other than club, diamond or heart is shown as a spade.
		switch (value)
		{
			case DoubleOrNothingCard.Club:
				suit = CardSuit.Club;
				break;
			case DoubleOrNothingCard.Diamond:
				suit = CardSuit.Diamond;
				break;
			case DoubleOrNothingCard.Heart:
				suit = CardSuit.Heart;
				break;
			default:
				suit = CardSuit.Spade;
				break;
		}

		card.SetCard("10",suit);

		// The new card starts face down at x 0, left of the history row that begins at x 400.
		card.transform.localPosition = new UnityEngine.Vector3(0, 132.5977f, 1311.383f);
		card.FlipTo(false, delegate() { });
		card.transform.parent = this.transform;
		
		HistoryCards.Add(card);
		// Music is paused for the reveal. On a win it resumes in the flip callback when the user
		// has not muted it; on a loss it stays paused.
		Music.Pause();
		// The sounds are started by Invoke with method names, so renaming PlaySuccessSound or
		// PlayFailSound silently stops them.
		if (!loss)
			Invoke("PlaySuccessSound", 0.5f);
		else
			Invoke("PlayFailSound", 0.5f);
		// This callback runs after the flip. A loss raises the completion event after 1 s and
		// leaves the card in the center. A win slides the card into the history row first and
		// raises the event after 0.6 s.
		card.FlipTo(true, delegate(){
			if(loss)
				Invoke("RaiseDisplayCompleted", 1);
			else
			{
				UpdateHistoryPositions(false);
				Invoke("RaiseDisplayCompleted", 0.6f);
				if (!UserManager.Instance.User.MuteMusic)
					Music.Play();
			}

		},false,0.25f);
	}

	public void PlaySuccessSound()
	{
		SlotsAudioManager.Instance.PlaySound("CardSuccess", SlotLoader.LatestMachine, 1f, 0f);
	}

	public void PlayFailSound()
	{
		SlotsAudioManager.Instance.PlaySound("GetFail", SlotLoader.LatestMachine, 1f, 0f);
	}

	public void RaiseDisplayCompleted()
	{
		if (OnDisplayCompleted != null)
			OnDisplayCompleted();
	}

	public void UpdateHistoryPositions(bool instant = false)
	{
		// The oldest cards sit at the front of the list, so trimming from index 0 keeps the six
		// newest.
		while (HistoryCards.Count > 6)
		{
			Destroy(HistoryCards[0].gameObject);
			HistoryCards.RemoveAt(0);
		}

		int i = 0;
		// The newest card goes to x 400 and each older one 150 further right, with z raised by 0.1
		// per step. Three cards land at x 400, 550 and 700.
		for (int card = HistoryCards.Count - 1; card >= 0; card--)
		{

			if (instant)
			{
				HistoryCards[card].transform.parent = this.transform;
				HistoryCards[card].transform.localPosition = new UnityEngine.Vector3(400 + (150 * i), 132.5977f, 1311.383f + (i*0.1f));
				HistoryCards[card].transform.localScale = new UnityEngine.Vector3(0.7f, 0.7f, 0.7f);
			}
			else 
			{
				// The animated path tweens scale and position over 0.5 s and, unlike the instant
				// path, does not set the parent.
				Holoville.HOTween.HOTween.To(HistoryCards[card].transform, 0.5f, new Holoville.HOTween.TweenParms()
					.Prop("localScale", new UnityEngine.Vector3(0.7f, 0.7f, 0.7f))
					.Prop("localPosition", new UnityEngine.Vector3(400 + (150 * i), 132.5977f, 1311.383f + (i*0.1f)))
					);
			}

			i++;
		}
	}

	public void UpdatePrompts(double currentWinnings)
	{
		// All three prompts use the same formatting. A current win of 12.5 shows 12.5 for the
		// current amount, 25 for a correct color and 50 for a correct suit.
		CurrentWinningsText.text = "$" + Util.CreditFormat(currentWinnings, false, false, Util.DecimalFormat.OptionalDecimals);
		CurrentWinningsText.Commit();

		DoubleWinningsText.text = "$" + Util.CreditFormat(currentWinnings * 2, false, false, Util.DecimalFormat.OptionalDecimals);
		DoubleWinningsText.Commit();

		QuadWinningsText.text = "$" + Util.CreditFormat(currentWinnings * 4, false, false, Util.DecimalFormat.OptionalDecimals);
		QuadWinningsText.Commit();
	}

	public void GameOver(bool loss)
	{
		Debug.Log("DON GAME OVER");
		// OnComplete is raised before the music stops, and the reward summary sound plays only
		// when the game did not end in a loss.
		if (OnComplete != null)
			OnComplete();
		Music.Stop();
		if (!loss)
			SlotsAudioManager.Instance.Play(Resources.Load("Audio/RewardSummaryDialog") as AudioClip);
	}
}
