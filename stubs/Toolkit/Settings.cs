// Stand-in for the maker's toolkit: project settings, device facts and app helpers that AppSettings reads.
using System;
using System.Collections.Generic;
using System.IO;

namespace MTK.Services
{
	/// <summary>Project settings per platform.</summary>
	public class PrjSettings
	{
		public class PrjPlatformSettings
		{
			public bool usingInputMT = true;
		}

		public static readonly PrjSettings instance = new PrjSettings();

		private readonly Dictionary<MageAppPlatform, PrjPlatformSettings> platforms = new Dictionary<MageAppPlatform, PrjPlatformSettings>();

		public PrjPlatformSettings activePlatformSettings {
			get {
				if (!platforms.TryGetValue(MgUnityHelper.platform, out PrjPlatformSettings settings))
				{
					settings = new PrjPlatformSettings();
					platforms[MgUnityHelper.platform] = settings;
				}
				return settings;
			}
		}

		/// <summary>The asset name for the active platform: baseName + "_" + platform.</summary>
		public static string GetAssetNameToActivePlatform(string baseName) {
			return baseName + "_" + MgUnityHelper.platform.ConvertToString();
		}
	}
}

public static class MgUnityHelper
{
	public static MageAppPlatform platform { get; } = MageAppPlatform.android;

	/// <summary>Loads Resources/subPath+name; throws when there is no such asset.</summary>
	public static T CreateFromResources<T>(string subPath, string name, string ext) where T : UnityEngine.Object {
		T asset = UnityEngine.Resources.Load<T>(subPath + name);
		if (asset == null)
		{
			throw new FileNotFoundException("No resource " + subPath + name + ext);
		}
		return asset;
	}
}

public static class MgCommonUtils
{
	/// <summary>A four-part version from "a.b.c.d"; missing or unreadable parts are 0.</summary>
	public static Version GetAppVersion(string version) {
		int[] parts = new int[4];
		string[] items = (version ?? string.Empty).Split('.');
		for (int i = 0; i < parts.Length && i < items.Length; i++)
		{
			int.TryParse(items[i], out parts[i]);
		}
		return new Version(parts[0], parts[1], parts[2], parts[3]);
	}

	/// <summary>The store build code: two digits each for minor, build and revision.</summary>
	public static int GetAppBundleCode(Version version) {
		return version.Major * 1000000 + version.Minor * 10000 + version.Build * 100 + version.Revision;
	}

	/// <summary>The asset bundle code: the build code without the revision.</summary>
	public static int GetAssetBundleCode(Version version) {
		return version.Major * 10000 + version.Minor * 100 + version.Build;
	}

	public static string GetAppStoreUri(string productId) {
		if (MgUnityHelper.platform == MageAppPlatform.ios)
		{
			return "itms-apps://itunes.apple.com/app/" + productId;
		}
		return "market://details?id=" + productId;
	}
}

/// <summary>Facts about the device the app runs on.</summary>
public static class SysUtilsProxy
{
	/// <summary>Screen diagonal in inches.</summary>
	public static float screenSize = 5.5f;
	public static bool isTV = false;
	public static int apiLevel = 28;
}
