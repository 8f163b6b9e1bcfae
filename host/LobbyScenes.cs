// Scene builders for the loading and lobby scenes: the GameObjects and inspector fields a Unity scene would hold.
using System.Collections.Generic;
using UnityEngine;
using Engine;

public static class LobbyScenes
{
	public static void Register()
	{
		EngineHost.RegisterScene("PreLobby", 0, BuildPreLobby);
		EngineHost.RegisterScene("PersistedElements", 1, BuildPersistedElements);
		EngineHost.RegisterScene("LobbyLoader", 2, BuildLobby);

		// The lobby card collection: the prefab of the LobbyCards bundle and its copy in Resources.
		GameObject cards = Prefab("LobbyCards");
		cards.AddComponent<tk2dSpriteCollectionData>();
		EngineHost.RegisterPrefab("LobbyCards", cards);
		EngineHost.RegisterPrefab("LobbyCards Data/LobbyCards", cards);
		// The lobby background of the Temple.unity3d bundle.
		EngineHost.RegisterPrefab("Temple", Prefab("Temple"));
	}

	static void BuildPreLobby()
	{
		GameObject root = new GameObject("PreLobby");
		Camera cam = Child(root, "LoadCam").AddComponent<Camera>();
		tk2dUIProgressBar bar = Child(root, "ProgressBar").AddComponent<tk2dUIProgressBar>();
		PreLobbyLogic logic = root.AddComponent<PreLobbyLogic>();
		logic.LoadCam = cam;
		logic.ProgressBar = bar;
	}

	static void BuildPersistedElements()
	{
		new GameObject("PersistedElements").AddComponent<PersistenceSceneLogic>();
	}

	/// <summary>
	/// "Lobby/Map" holds a pin per machine ("Pin_<Machine>", toggling its "Action" popup) and a
	/// card per machine of the bundle config ("Card_<Machine>" with PlayButton, PlayButton/Sprite,
	/// DownloadProgressBar, Description, Header, LockedLevel).
	/// </summary>
	static void BuildLobby()
	{
		GameObject lobby = new GameObject("Lobby");
		GameObject map = Child(lobby, "Map");
		List<BundleDescription> bundles = UserManager.Instance.User.LastBundleConfig.GetBundles(UserManager.Instance.GetExperiment("Bundles"));

		List<MapButton> pins = new List<MapButton>();
		List<MapButton> actions = new List<MapButton>();
		List<MapCard> cards = new List<MapCard>();
		foreach (BundleDescription bundle in bundles)
		{
			GameObject pin = Child(map, "Pin_" + bundle.Name);
			pins.Add(Button(pin));
			actions.Add(Button(Child(pin, "Action")));

			GameObject cardGO = Child(map, "Card_" + bundle.Name);
			MapCard card = cardGO.AddComponent<MapCard>();
			card.MachineName = bundle.Name;
			card.LoadType = bundle.LoadType;
			GameObject play = Child(cardGO, "PlayButton");
			card.PlayButton = play.AddComponent<tk2dUIItem>();
			GameObject sprite = Child(play, "Sprite");
			card.PlayButtonSprite = sprite.AddComponent<tk2dSprite>();
			sprite.AddComponent<tk2dSpriteAnimator>();
			card.DownloadProgressBar = Child(cardGO, "DownloadProgressBar").AddComponent<tk2dUIProgressBar>();
			card.DescriptionText = Child(cardGO, "Description").AddComponent<tk2dTextMesh>();
			card.DescriptionText.text = bundle.Name;
			card.HeaderSprite = Child(cardGO, "Header").AddComponent<tk2dSprite>();
			card.LockedLevel = Child(cardGO, "LockedLevel").AddComponent<tk2dTextMesh>();
			cards.Add(card);
		}

		MapManager manager = map.AddComponent<MapManager>();
		manager.MapButtons = pins.ToArray();
		manager.ActionButtons = actions.ToArray();
		manager.SlotMachines = new SlotMachineView[0];

		LobbyLogic logic = lobby.AddComponent<LobbyLogic>();
		logic.Cards = cards.ToArray();
		logic.Background = new LobbyConfig { Filename = "Temple.unity3d", Version = 1 };
	}

	// A button of the map: its click is sent to MapButton.RaiseClicked.
	static MapButton Button(GameObject go)
	{
		MapButton button = go.AddComponent<MapButton>();
		tk2dUIItem item = go.AddComponent<tk2dUIItem>();
		item.sendMessageTarget = go;
		item.SendMessageOnClickMethodName = "RaiseClicked";
		return button;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	static GameObject Prefab(string name)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return go;
	}
}
