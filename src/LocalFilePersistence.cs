using System;
using System.IO;
using System.Text.Json;
using UnityEngine;
using Engine;

/// <summary>
/// Saves the player as a JSON file under Application.persistentDataPath. No file (or one that
/// cannot be read) loads as no player, so a new one is made.
/// </summary>
public class LocalFilePersistence : IPersistence
{
	public const string FILE_NAME = "User.json";

	private static string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, FILE_NAME); }
	}

	public void SaveUser(User user, Action onComplete)
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		// Written beside the save and moved over it, so a crash mid-write keeps the last save.
		string temp = FilePath + ".tmp";
		File.WriteAllText(temp, JsonSerializer.Serialize(user));
		File.Move(temp, FilePath, true);

		if (onComplete != null)
		{
			onComplete();
		}
	}

	public void LoadUser(Action<User> onLoaded)
	{
		User user = null;

		if (File.Exists(FilePath))
		{
			try
			{
				user = JsonSerializer.Deserialize<User>(File.ReadAllText(FilePath));
			}
			catch (JsonException e)
			{
				Debug.LogError("Saved user unreadable, starting a new one: " + e.Message);
			}
		}

		onLoaded(user);
	}
}
