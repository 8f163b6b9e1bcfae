using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The machine background: the win prefabs and animation names the slot view reads, the
/// transition sounds, the background music and the pick of the multiplier free spins; it answers
/// the messages GameLogic sends it (UpdateSounds, DuckBGAudio, TriggerEffects, the transition
/// messages). Messages it has no handler for are ignored.
/// </summary>
public class BGManager : MonoBehaviour
{
	public GameObject[] StandardWinPrefabs;
	public GameObject[] BigWinPrefabs;
	public GameObject[] MegaWinPrefabs;
	public GameObject[] EpicWinPrefabs;
	public GameObject[] FiveOfAKindWinPrefabs;
	public GameObject[] AnimationCancelPrefabs;
	public string WinBGAnimation;
	public string BigWinBGAnimation;
	public string ShiftingBGAnimation;
	public string FreeSpinTransitionSound;
	public string BonusTransitionSound;
	public tk2dTextMesh TransitionText;

	AudioSource music;
	bool playing;

	void Start()
	{
		music = GetComponent<AudioSource>();
		UpdateSounds();
	}

	/// <summary>
	/// The music follows the player's music setting.
	/// </summary>
	void UpdateSounds()
	{
		if (music == null)
			return;

		if (UserManager.Instance.User.MuteMusic && playing)
			music.Pause();
		else if (!UserManager.Instance.User.MuteMusic && !playing)
			music.Play();
		playing = !UserManager.Instance.User.MuteMusic;
	}

	/// <summary>
	/// The music pauses while a win sound or voice-over plays, then follows the setting again.
	/// </summary>
	void DuckBGAudio(float time)
	{
		if (music == null)
			return;

		CancelInvoke("UpdateSounds");
		music.Pause();
		playing = false;
		Invoke("UpdateSounds", time);
	}

	/// <summary>
	/// The music stops while a bonus or free spins run and comes back when they end.
	/// </summary>
	void TriggerEffects(TriggerPoint trigger)
	{
		if (trigger == TriggerPoint.StartBonusEntrance || trigger == TriggerPoint.StartFreeSpinEntrance)
			DuckBGAudio(float.MaxValue);
		else if (trigger == TriggerPoint.StartBonusExit || trigger == TriggerPoint.StartFreeSpinExit)
		{
			CancelInvoke("UpdateSounds");
			UpdateSounds();
		}
	}

	void ShowBonusTransition(TransitionDialog dialog)
	{
		ShowTransition(dialog);
	}

	void ShowFreeSpinTransition(TransitionDialog dialog)
	{
		ShowTransition(dialog);
	}

	void HideTransition()
	{
		TransitionText.gameObject.SetActive(false);
	}

	/// <summary>
	/// A pick-reward transition (multiplier free spins) shows the value picked and the others, then
	/// reports the dialog complete, which confirms the transition. A touch-to-begin transition is
	/// confirmed by the UI's own dialog.
	/// </summary>
	void ShowTransition(TransitionDialog dialog)
	{
		PickRewardTransitionDialog pick = dialog as PickRewardTransitionDialog;
		if (pick == null)
			return;

		TransitionText.text = "x" + pick.PickedValue + "!\nOthers: x" + String.Join(", x", pick.UnpickedValue.ToArray());
		TransitionText.Commit();
		TransitionText.gameObject.SetActive(true);
		StartCoroutine(CompletePick(pick));
	}

	IEnumerator CompletePick(PickRewardTransitionDialog pick)
	{
		yield return new WaitForSeconds(2f);
		pick.RaiseComplete();
	}
}
