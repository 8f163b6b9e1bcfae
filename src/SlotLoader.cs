using UnityEngine;

/// <summary>
/// The bundle of the machine being played. LatestLoader is null for a machine built into
/// Resources; the slot views then load from Resources.
/// </summary>
public class SlotLoader
{
	public static SlotLoader LatestLoader { get; private set; }
	public static string LatestMachine { get; private set; }
	public AssetBundle Bundle { get; private set; }

	SlotLoader(AssetBundle bundle)
	{
		Bundle = bundle;
	}

	internal static void Load(string machineName)
	{
		LatestMachine = machineName;
		AssetBundle bundle = AssetBundleManager.Instance.GetBundle(machineName);
		LatestLoader = bundle != null ? new SlotLoader(bundle) : null;
	}
}
