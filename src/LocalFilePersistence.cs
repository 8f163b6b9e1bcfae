using System;
using System.IO;
using System.Text.Json;
using UnityEngine;
using Engine;

/// <summary>
/// Saves the player as a JSON file under Application.persistentDataPath. No file loads as no
/// player, so a new one is made.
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
		File.WriteAllText(FilePath, JsonSerializer.Serialize(user));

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
			user = JsonSerializer.Deserialize<User>(File.ReadAllText(FilePath));
		}

		onLoaded(user);
	}
}
