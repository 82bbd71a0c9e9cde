using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class VersionNumberManager : Singleton<VersionNumberManager>
{

	private string _versionString;
	
	private string _remoteVersionString;
	private bool _hasNewerMajorVersion;
	private bool _hasNewerMinorVersion;
	
	/// <summary>
	/// Reads the bundled version file once, then returns the cached string.
	/// </summary>
	public string GetVersionString()
	{
		if (_versionString == null)
		{
			_versionString = LoadVersionStringFromFile();
		}
		return _versionString;
	}
	
	public string GetRemoteVersion()
	{
		return _remoteVersionString;
	}
	
	public static string LoadVersionStringFromFile()
	{
		return (Resources.Load("version") as TextAsset).text;
	}
	
	public void LoadRemoteVersion()
	{
		StartCoroutine(sendWWWRequestForRemoteVersion());
	}
	
	IEnumerator sendWWWRequestForRemoteVersion()
	{
		string url = "https://itch.io/api/1/x/wharf/latest?target=allador/clonedroneinthedangerzone&channel_name=osx-universal";
		WWW www = new WWW(url);
		yield return www;
		string responseText = www.text;
		
		if (!string.IsNullOrEmpty(responseText))
		{
			string latestPrefix = "{\"latest\":\"";
			if (responseText.Contains(latestPrefix))
			{
				// Drops the prefix and the last two characters, so {"latest":"1.2.3"} gives 1.2.3.
				_remoteVersionString = responseText.Substring(latestPrefix.Length, (responseText.Length - latestPrefix.Length) - 2);
				
				parseRemoteVersion();
			}
		}
		
		// Dispatched even when the request fails or the text is unusable, so the remote version
		// may still be null here.
		Singleton<GlobalEventManager>.Instance.Dispatch(GlobalEvents.RemoteVersionLoaded);
	}
	
	public bool HasNewerMajorVersion()
	{
		return _hasNewerMajorVersion;
	}
	
	public bool HasNewerMinorVersion()
	{
		return _hasNewerMinorVersion;
	}
	
	/// <summary>
	/// Compares numbers part by part and sets at most the flags seen before the first lower remote
	/// part. Different part counts set no flag, and non-integer parts are skipped.
	/// </summary>
	private void parseRemoteVersion()
	{
		_hasNewerMajorVersion = false;
		_hasNewerMinorVersion = false;
		
		if (string.IsNullOrEmpty(_remoteVersionString))
		{
			return;
		}
		
		string[] localVersions = GetVersionString().Split(".".ToCharArray());
		string[] remoteVersions = _remoteVersionString.Split(".".ToCharArray());
		
		// Need at least a major version number ( #.# )
		if (localVersions.Length <= 1 || localVersions.Length != remoteVersions.Length)
		{
			return;
		}
		
		for (int i = 0; i < localVersions.Length; ++i)
		{
			int localVersion, remoteVersion;
			if (int.TryParse(localVersions[i], out localVersion) && int.TryParse(remoteVersions[i], out remoteVersion))
			{
				if (localVersion < remoteVersion)
				{
					if (i <= 1)
					{
						// Either the major number is greater, OR the 2 most significant numbers are greater (ex: 1.3.0 vs 1.2.0) That is enough to warrant a Major update warning
						_hasNewerMajorVersion = true;
						return;
					}
					else
					{
						// They're the same main version, but the remote version is different (ex: 1.2.6 vs 1.2.8)
						_hasNewerMinorVersion = true;
					}
				}
				else if (localVersion > remoteVersion)
				{
					// It is unlikely the user would have a newer version than the remote
					return;
				}
			}
		}
	}
}
