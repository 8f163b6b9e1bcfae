/*
 * Runs a pick-to-find-a-pair bonus. Start loads the config in the same way as the other bonus
 * views, builds the machine and BonusStateMachine, and attaches a click handler to each item.
 * InitWinnings supplies a queue of winning prizes and a queue of non-winning prizes. Each accepted
 * pick takes the next winning prize, reveals it at the item's place and fades a white flash over
 * 0.5 s. When the winning queue runs empty, the completion coroutine pulses the matched pair,
 * reveals the unpicked spots dimmed, shows the free spin dialog and raises OnComplete. The ready
 * and done flags keep picks out during the flash and after the end.
 */
using System;
using System.IO;
using DataResources;
using System.Collections.Generic;
using System.Collections;
using Engine;
using Engine.Machines.SlotMachine;
using UnityEngine;

public class FindPairBonusView : ScreenBehavior, IBonusView
{
	public tk2dUIItem[] Items;
	public tk2dTextMesh WinningText;

	public string MachineName;
	public string ConfigName;

	public GameLogic GameLogic;

	public GameObject ResultPrefab;

	public float RewardScale;

	public event System.Action OnComplete;

	private FindPairConfig Config;
	private FindPairBonusMachine Machine;

	private double WinSoFar;

	private bool done;


	// Use this for initialization
	void Start()
	{
		int e3 = UserManager.Instance.GetExperiment("E3");
		TextAsset configAsset;

		// As in the other views, an E3 value of 1 or 3 loads the "_b" asset, and the slot loader's
		// bundle is preferred over Resources.
		if(e3 == 1 || e3 == 3)
		{
			if (SlotLoader.LatestLoader != null)
			{
				configAsset = SlotLoader.LatestLoader.Bundle.Load(this.ConfigName+ "_b") as TextAsset;
			}
			else
			{
				configAsset = Resources.Load(this.ConfigName+ "_b") as TextAsset;
			}
		}
		else
		{
			if (SlotLoader.LatestLoader != null)
			{
				configAsset = SlotLoader.LatestLoader.Bundle.Load(this.ConfigName) as TextAsset;
			}
			else
			{
				configAsset = Resources.Load(this.ConfigName) as TextAsset;
			}
		}

		Stream stream = new MemoryStream(configAsset.bytes);

		Config = new FindPairConfig(stream);
		Machine = new FindPairBonusMachine(Config);
		StateMachine = new BonusStateMachine(Machine, UserManager.Instance.User, this, this.GameLogic);

		foreach (var item in Items)
		{
			// Each delegate captures its own local copy, so under any C# version it picks the item
			// that was clicked.
			var currentItem = item;
			item.OnClick += delegate(){Picked(currentItem);};
		}
	}

	System.Collections.Generic.List<UnityEngine.GameObject> FailImages;

	/// <summary>
	/// ready is false until this runs, so clicks before InitWinnings are ignored. This method also
	/// creates tempAssets, which Picked needs.
	/// </summary>
	public void InitWinnings(Queue<GraphicAndResource> winnings, Queue<GraphicAndResource> nonWinnings)
	{
		FailImages = new List<GameObject>();
		_winnings = winnings;
		_nonWinnings = nonWinnings;
		done = false;
		ready = true;
		foreach (var item in Items)
		{
			item.gameObject.SetActive(true);
		}

		tempAssets = new List<GameObject>();
		WinSoFar = 0;
		WinningText.text = string.Empty;
		WinningText.Commit();
	}

	void Picked(tk2dUIItem item)
	{
		if (!ready || done)
			return;
		ready = false;

		// Each accepted pick uses one winning prize, so the winning queue must hold one prize per
		// pick until the last.
		GraphicAndResource prize = _winnings.Dequeue();

		var result = Instantiate(ResultPrefab, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity) as GameObject;

		result.transform.parent = item.transform.parent;

		// The result takes the item's place, offset by one unit along z.
		result.transform.localPosition = new UnityEngine.Vector3(item.transform.localPosition.x, item.transform.localPosition.y, item.transform.localPosition.z + 1); 

		tempAssets.Add(result);

		// Only "Credits" prizes get their count and sprite set; any other prize keeps the prefab's
		// text and sprite.
		if (prize.Name == "Credits")
		{
			result.GetComponentInChildren<tk2dTextMesh>().text = prize.Count.ToString();
			result.GetComponentInChildren<tk2dSprite>().SetSprite(prize.Graphic);
			SlotsAudioManager.Instance.PlaySound("GetCoin", MachineName, 1f, 0f);
		}

		result.GetComponentInChildren<tk2dTextMesh>().Commit();
		result.transform.localScale = new UnityEngine.Vector3(RewardScale, RewardScale, RewardScale);

		// The new result's materials become the FlashAmount targets, so the flash tween below acts
		// only on the latest reveal.
		curFadeMat = result.GetComponentInChildren<tk2dSprite>().renderer.material;
		curFadeTextMat = result.GetComponentInChildren<tk2dTextMesh>().renderer.material;

		
		curFadeMat.shader = UnityEngine.Shader.Find("Custom/tk2d/WhiteFlashBlendVertexColor");
		curFadeTextMat.shader = UnityEngine.Shader.Find("Custom/tk2d/WhiteFlashBlendVertexColor");

		item.gameObject.SetActive(false);

		// Setting the property at once writes 1 to the shader's _Amount, and the tween then takes
		// it to 0 over 0.5 s before picks are allowed again.
		FlashAmount = 1;

		Holoville.HOTween.HOTween.To(this, 0.5f, new Holoville.HOTween.TweenParms()
			.Prop("FlashAmount", 0.0f)
			.OnComplete(delegate() { ready = true; })
		);
		
		// An empty queue after the dequeue means this was the last pick, and only its count is
		// added to WinSoFar, which InitWinnings set to 0. With counts 50, 20, 50: the first pick
		// sees 50 last in the remaining queue and becomes firstMatch, the second matches nothing,
		// and the third ends the game with a win of 50.
		if (_winnings.Count == 0)
		{
			WinSoFar += prize.Count;
			WinningText.text = Util.CreditFormat(WinSoFar, false, false, Util.DecimalFormat.OptionalDecimals);
			WinningText.Commit();
			if(Config.Name == "ChineseGarden")
			{
				if(prize.Graphic == "koi_1")
					UserManager.Instance.SetQuestResource("ChineseGarden_Bonus_Gold", 1, true);
				
				if(prize.Graphic == "koi_4")
					UserManager.Instance.SetQuestResource("ChineseGarden_Bonus_Spotted", 1, true);
				
				if(prize.Graphic == "koi_5")
					UserManager.Instance.SetQuestResource("ChineseGarden_Bonus_Red", 1, true);
			}
			// StartCoroutine runs the coroutine up to its first yield at once, so done is already
			// true before Picked returns and later clicks are dropped.
			StartCoroutine(CompletionAnimation(firstMatch, result));

		}
		else if(_winnings.ToArray()[_winnings.Count - 1].Count == prize.Count)
		{
			firstMatch = result;
		}

	}

	GameObject firstMatch;

	float flashAmount = 1.0f;
	Material curFadeMat;
	Material curFadeTextMat;

	/// <summary>
	/// HOTween finds this property by the name "FlashAmount". The setter writes to both current
	/// materials, so it may only run after a pick has set them.
	/// </summary>
	public float FlashAmount 
	{
		get 
		{
			return flashAmount;
		}
		set 
		{
			flashAmount = value;
			curFadeMat.SetFloat("_Amount",value);
			curFadeTextMat.SetFloat("_Amount",value);
		}
	}

	bool ready;
	Queue<GraphicAndResource> _winnings;
	Queue<GraphicAndResource> _nonWinnings;

	void DisplayHidden()
	{
		foreach (var item in Items)
		{
			// Only items not yet picked are still active. Each one is hidden and gets the next
			// non-winning prize at half alpha; once that queue is empty, the remaining spots stay
			// blank.
			if(item.gameObject.activeSelf)
			{
				item.gameObject.SetActive(false);
				if(_nonWinnings.Count > 0)
				{
					var prize = _nonWinnings.Dequeue();

					var result = Instantiate(ResultPrefab, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity) as GameObject;
					
					result.transform.parent = item.transform.parent;
					
					result.transform.localPosition = new UnityEngine.Vector3(item.transform.localPosition.x, item.transform.localPosition.y, item.transform.localPosition.z + 1); 

					tempAssets.Add(result);
					
					result.GetComponentInChildren<tk2dTextMesh>().text = prize.Count.ToString();
					result.GetComponentInChildren<tk2dSprite>().SetSprite(prize.Graphic);
					result.GetComponentInChildren<tk2dSprite>().color = new UnityEngine.Color(1, 1, 1, 0.5f);
					result.GetComponentInChildren<tk2dTextMesh>().Commit();

				}
			}
			 
		}
	}

	List<GameObject> tempAssets;

	/// <summary>
	/// The sequence waits 1 s and pulses both matched results endlessly. It then reveals the hidden
	/// spots, waits 3 s, stops the pulses and shows the free spin dialog with WinSoFar. After 3 s
	/// more it resets both scales and raises OnComplete.
	/// </summary>
	IEnumerator CompletionAnimation(GameObject first, GameObject second)
	{
		done = true;
		ready = false;

		yield return new WaitForSeconds(1f);

		var matchLoop = Holoville.HOTween.HOTween.To(first.transform, 1f, new Holoville.HOTween.TweenParms().
			Prop("localScale",new UnityEngine.Vector3(1.2f,1.2f,1.2f)).Loops(-1));

		matchLoop.loopType = Holoville.HOTween.LoopType.Yoyo;

		Holoville.HOTween.Tweener match2Loop =Holoville.HOTween.HOTween.To(second.transform, 1f, new Holoville.HOTween.TweenParms().
			Prop("localScale",new UnityEngine.Vector3(1.2f,1.2f,1.2f)).Loops(-1));
		match2Loop.loopType = Holoville.HOTween.LoopType.Yoyo;

		DisplayHidden();

		//non-winning objects in background reveal here
		yield return new WaitForSeconds(3);

		matchLoop.Kill();
		match2Loop.Kill();
		GameLogic.DisplayFreeSpinDialog(WinSoFar);
		yield return new WaitForSeconds(3f);

		first.transform.localScale = UnityEngine.Vector3.one;
		second.transform.localScale = UnityEngine.Vector3.one;

		RaiseComplete();
		yield return null;
	}

	public void Reset()
	{
		// Spawned results are destroyed and the list is set to null. InitWinnings creates a new
		// list, and it also resets ready, done and WinSoFar, which Reset leaves unchanged.
		if(tempAssets != null)
		{
			tempAssets.ForEach(t => Destroy(t));
			tempAssets = null;
		}

		foreach (var item in Items)
		{
			// Each item's sprite color goes back to white, undoing any tint set during a round.
			item.GetComponent<tk2dSprite>().color = UnityEngine.Color.white;
			item.gameObject.SetActive(true);

		}
		WinningText.text = string.Empty;
		WinningText.Commit();

	}

	void RaiseComplete()
	{
		if(OnComplete != null)
			OnComplete();
	}
}
