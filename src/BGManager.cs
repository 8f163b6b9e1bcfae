using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Engine;

/// <summary>
/// The machine background: the win prefabs and animation names the slot view reads, the
/// transition sounds, and the background music, which answers the messages GameLogic sends it
/// (UpdateSounds, DuckBGAudio, TriggerEffects). Messages it has no handler for are ignored.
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
}
