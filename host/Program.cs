// The host (stand-in for Unity itself): does Unity's part for the game's scripts. It registers the scenes, loads "PreLobby",
// then runs the frame loop at a fixed step, driven by typed commands on standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Scenes
{
	public static void RegisterAll()
	{
		LobbyScenes.Register();
		SlotScenes.Register();
	}
}

public static class Program
{
	// Game time run after every command that acts on the game (click, hold, touch, key, pause,
	// resume), so its first effects show before the next command.
	const float Settle = 0.25f;

	public static int Main(string[] args)
	{
		int seed;
		if (!int.TryParse(Environment.GetEnvironmentVariable("SLOTS_SEED"), out seed))
			seed = 1;
		EngineHost.Reset(seed);
		EngineHost.Output += Print;
		Scenes.RegisterAll();
		Application.LoadLevel("PreLobby");
		EngineHost.Step();
		Flush();

		string line;
		while ((line = Console.In.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				continue;
			Console.WriteLine("> " + line);
			try
			{
				if (!Run(line))
					break;
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + e.Message);
			}
			Flush();
		}
		if (line == null)
			EngineHost.ApplicationQuit();
		Flush();
		return 0;
	}

	// Committed texts are shown once per command: the last text of each object, when it differs
	// from what was shown before (a rolling counter shows where it ended). Other lines print at once.
	static readonly Dictionary<string, string> shown = new Dictionary<string, string>();
	static readonly List<string> changed = new List<string>();
	static readonly Dictionary<string, string> latest = new Dictionary<string, string>();

	static void Print(string line)
	{
		int colon = line.IndexOf(": ");
		if (!line.StartsWith("text ") || colon < 0)
		{
			Console.WriteLine(line);
			return;
		}
		string path = line.Substring(5, colon - 5);
		if (!latest.ContainsKey(path))
			changed.Add(path);
		latest[path] = line.Substring(colon + 2);
	}

	static void Flush()
	{
		foreach (string path in changed)
		{
			string old;
			if (!shown.TryGetValue(path, out old) || old != latest[path])
				Console.WriteLine("text " + path + ": " + latest[path]);
			shown[path] = latest[path];
		}
		changed.Clear();
		latest.Clear();
	}

	// Runs one command; false on quit.
	static bool Run(string line)
	{
		int space = line.IndexOf(' ');
		string command = space < 0 ? line : line.Substring(0, space);
		string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
		switch (command)
		{
		case "click":
			Item(arg).SimulateClick();
			break;
		case "hold":
			int cut = arg.LastIndexOf(' ');
			tk2dUIItem item = Item(arg.Substring(0, cut).Trim());
			item.SimulateDown();
			EngineHost.RunFor(Seconds(arg.Substring(cut + 1)));
			item.SimulateUp();
			break;
		case "touch":
			FindObject(arg).transform.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
			break;
		case "key":
			EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
			break;
		case "wait":
			EngineHost.RunFor(Seconds(arg));
			return true;
		case "pause":
			EngineHost.ApplicationPause(true);
			break;
		case "resume":
			EngineHost.ApplicationPause(false);
			break;
		case "link":
			FB.OpenByLink(arg);
			break;
		case "screen":
			foreach (GameObject root in EngineHost.Roots())
				Show(root);
			return true;
		case "quit":
			EngineHost.ApplicationQuit();
			return false;
		default:
			Console.WriteLine("commands: click <path>, hold <path> <seconds>, touch <path>, key <KeyCode>, wait <seconds>, link <url>, pause, resume, screen, quit");
			return true;
		}
		EngineHost.RunFor(Settle);
		return true;
	}

	// A dialog that hides its panel stays active with nothing active under it.
	static bool Shown(GameObject go)
	{
		for (int i = 0; i < go.transform.childCount; i++)
			if (go.transform.GetChild(i).gameObject.activeSelf)
				return true;
		return go.transform.childCount == 0;
	}

	static float Seconds(string text)
	{
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	// A path whose last name ends in "#n" picks the n-th child of that name (1 for the first), as
	// for the reels a slot clones from one prefab: "Game/MainSlot/Content/Reel(Clone)#3".
	static GameObject FindObject(string path)
	{
		GameObject go = EngineHost.Find(path);
		int hash = path.LastIndexOf('#');
		int slash = path.LastIndexOf('/');
		if (go == null && hash > slash && slash > 0)
		{
			GameObject parent = EngineHost.Find(path.Substring(0, slash));
			string name = path.Substring(slash + 1, hash - slash - 1);
			int n = int.Parse(path.Substring(hash + 1));
			for (int i = 0; parent != null && i < parent.transform.childCount && go == null; i++)
				if (parent.transform.GetChild(i).name == name && --n == 0)
					go = parent.transform.GetChild(i).gameObject;
		}
		if (go == null)
			throw new ArgumentException("no object " + path);
		return go;
	}

	static tk2dUIItem Item(string path)
	{
		tk2dUIItem item = FindObject(path).GetComponent<tk2dUIItem>();
		if (item == null)
			throw new ArgumentException("no button at " + path);
		return item;
	}

	// Prints what is on screen under an active object: roots, dialogs (objects named "...Dialog"),
	// slot and bonus views, buttons and texts, each with its path.
	static void Show(GameObject go)
	{
		if (!go.activeSelf)
			return;
		string path = EngineHost.PathOf(go);
		if (go.transform.parent == null)
			Console.WriteLine("root " + path);
		else if (go.name.EndsWith("Dialog") && Shown(go))
			Console.WriteLine("dialog " + path);
		if (go.GetComponent<ScreenBehavior>() != null)
			Console.WriteLine("view " + path);
		if (go.GetComponent<tk2dUIItem>() != null)
			Console.WriteLine("button " + path);
		tk2dTextMesh text = go.GetComponent<tk2dTextMesh>();
		if (text != null && !string.IsNullOrEmpty(text.text))
			Console.WriteLine("text " + path + ": " + text.text);
		for (int i = 0; i < go.transform.childCount; i++)
			Show(go.transform.GetChild(i).gameObject);
	}
}
