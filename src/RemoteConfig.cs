using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;
using Engine;

/// <summary>
/// The remote configuration: experiment overrides, as JSON {"Experiments": [...]}, from
/// RemoteConfig.json on the content server, or from the copy in Resources.
/// </summary>
public class RemoteConfig
{
	public const string FILE_NAME = "RemoteConfig";

	public bool Loaded { get; private set; }
	public bool CancelWebLoad { get; set; }
	public List<Experiment> ExperimentOverrides { get; private set; }

	public RemoteConfig()
	{
		ExperimentOverrides = new List<Experiment>();
	}

	/// <summary>
	/// Loaded stays false on a download error. A load cancelled meanwhile changes nothing.
	/// </summary>
	public IEnumerator LoadFromWeb()
	{
		WWW www = new WWW(PlatformConstants.S3_BASE + "/" + FILE_NAME + ".json");

		yield return www;

		if (CancelWebLoad)
		{
			yield break;
		}

		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.Log("Remote config not loaded: " + www.error);
			yield break;
		}

		Load(www.bytes);
	}

	public void LoadFromDisk()
	{
		TextAsset asset = Resources.Load(FILE_NAME) as TextAsset;
		Load(asset.bytes);
	}

	private void Load(byte[] bytes)
	{
		ConfigData data = JsonSerializer.Deserialize<ConfigData>(bytes);
		ExperimentOverrides = data.Experiments ?? new List<Experiment>();
		Loaded = true;
	}

	private class ConfigData
	{
		public List<Experiment> Experiments { get; set; }
	}
}
