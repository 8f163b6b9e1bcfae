using System.Collections;
using UnityEngine;

/// <summary>
/// The download of one machine bundle. m_WWW is polled for progress; Bundle is set once it has
/// loaded, Error once it has failed.
/// </summary>
public class AssetBundleLoader
{
	public WWW m_WWW;

	internal AssetBundle Bundle { get; private set; }
	internal string Error { get; private set; }

	internal bool Done
	{
		get { return Bundle != null || Error != null; }
	}

	internal IEnumerator Load(string url, int version)
	{
		m_WWW = WWW.LoadFromCacheOrDownload(url, version);
		yield return m_WWW;

		if (string.IsNullOrEmpty(m_WWW.error) && m_WWW.assetBundle != null)
			Bundle = m_WWW.assetBundle;
		else
			Error = string.IsNullOrEmpty(m_WWW.error) ? "no asset bundle in " + url : m_WWW.error;
	}
}
