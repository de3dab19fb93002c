/*
 * Checks the settings objects through their public members after forcing private fields with
 * reflection, so each value can be planted without building a settings asset. Most tests alter
 * static state (the cached settings instance, remote settings, system and platform proxies) and
 * put it back in a finally block. The assembly turns off parallel test runs, so one test's changes
 * are undone before the next test starts.
 */
using System;
using System.Reflection;
using MTK.Services;
using MTK.Services.CrossPromotion;
using UnityEngine;
using Xunit;

public class SettingsTests
{
	const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

	/// <summary>
	/// Passing a Type writes a static member with a null target; otherwise it writes an instance
	/// member. A field is tried first, then a property of that name, so both backing fields and
	/// settable properties work.
	/// </summary>
	static void Set(object target, string name, object value) {
		Type type = target as Type ?? target.GetType();
		object obj = target is Type ? null : target;
		FieldInfo field = type.GetField(name, Any);
		if (field != null) { field.SetValue(obj, value); } else { type.GetProperty(name, Any).SetValue(obj, value); }
	}

	/// <summary>
	/// Builds an edition with the given active type and bundle prefix, where freemium maps to "fm",
	/// paid to "full" and free to the given short id.
	/// </summary>
	static AppSettings.AppInformation Info(MageAppType type, string prefix, string shortId) {
		var info = new AppSettings.AppInformation();
		Set(info, "activeAppType", type);
		Set(info, "_prefixBundleId", new System.Collections.Generic.Dictionary<MageAppType, string>().DefValueForEnumKey(prefix, true));
		Set(info, "_shortBundleIds", new System.Collections.Generic.Dictionary<MageAppType, string> {
			{ MageAppType.freemium, "fm" }, { MageAppType.paid, "full" }, { MageAppType.free, shortId } });
		return info;
	}

	[Fact]
	public void InstanceIsTheSettingsAssetElseAFreshOne() {
		// Clears the cached instance so the first read below must create one; the finally block
		// clears it again so later tests don't get this test's object.
		Set(typeof(AppSettings), "_instance", null);
		try
		{
			AppSettings fallback = AppSettings.instance;
			Assert.NotNull(fallback);
			Assert.Same(fallback, AppSettings.instance);

			var asset = ScriptableObject.CreateInstance<AppSettings>();
			Resources.Register("Settings/" + AppSettings.assetFullName, asset);
			Set(typeof(AppSettings), "_instance", null);
			// Once an asset is registered under "Settings/" plus the asset name, a fresh lookup is
			// expected to return that asset rather than a new object.
			Assert.Same(asset, AppSettings.instance);
		}
		finally { Set(typeof(AppSettings), "_instance", null); }
	}

	[Fact]
	public void EditionIdentity() {
		var info = Info(MageAppType.free, "com.example", "lite");
		Assert.Equal("dummy", info.productName);
		info.productName = "Dance Free";
		Assert.Equal("Dance Free", info.productName);
		Assert.Equal("1.0.0.0", info.bundleVersion);
		info.UpdateBuildVersion("1.2");
		Assert.Equal("1.2.0.0", info.bundleVersion);
		// The identifier joins prefix and free short id: "com.example" + "." + "lite"; the
		// full-version id uses the paid short id "full" instead.
		Assert.Equal("com.example.lite", info.bundleIdentifier);
		Assert.Equal("com.example.lite", info.appUrlScheme);
		Assert.Equal("com.example.full", info.fullVersionAppId);
		// "fm" is the freemium short id, so it counts as this app's product.
		Assert.True(info.IsCurrentAppProduct("fm"));
		Assert.False(info.IsCurrentAppProduct("other"));
		Assert.False(info.splitBinary);

		// After switching to paid, the name and version set above no longer show, so both values
		// are held per edition.
		Set(info, "activeAppType", MageAppType.paid);
		Assert.Equal("dummy", info.productName);
		Assert.Equal("1.0.0.0", info.bundleVersion);
	}

	[Fact]
	public void EmptyShortIdGivesWildcardIdentifier() {
		// An empty short id yields "*", so the identifier becomes "com.example.*".
		var info = Info(MageAppType.free, "com.example", "");
		Assert.Equal("com.example.*", info.bundleIdentifier);
		Assert.Equal("com.example.*", info.liteVersionAppId);
	}

	[Fact]
	public void AppTagIsSetOnce() {
		var info = new AppSettings.AppInformation();
		// An empty tag is ignored, and only the first non-empty tag is kept.
		info.UpdateAppTag("");
		Assert.Null(info.appTag);
		info.UpdateAppTag("first");
		info.UpdateAppTag("second");
		Assert.Equal("first", info.appTag);
	}

	[Fact]
	public void FullVersionIsNotTrackedInPaid() {
		var info = Info(MageAppType.paid, "com.example", "lite");
		// In paid the flag reads false even when its field is set; in free it reads as stored.
		Set(info, "trackFullVersion", true);
		Assert.False(info.trackFullVersion);
		Set(info, "activeAppType", MageAppType.free);
		Set(info, "trackFullVersion", true);
		Assert.True(info.trackFullVersion);
	}

	[Fact]
	public void LanguagesAndClickSound() {
		var ui = new AppSettings.UISettings();
		// Of the 19 languages, en starts on and ru off; an empty click name falls back to the
		// default sound path.
		Assert.Equal(19, ui.supportedLang.Count);
		Assert.True(ui.supportedLang[MageAppUILang.en]);
		Assert.False(ui.supportedLang[MageAppUILang.ru]);
		Set(ui, "clickName", "");
		Assert.Equal("UI/Sounds/SingleClick", ui.uriClick);
	}

	[Fact]
	public void DefaultLangRules() {
		var ui = new AppSettings.UISettings();
		// ru is not supported, so en is read back; this still holds after en is switched off and
		// de on.
		Set(ui, "defaultLang", MageAppUILang.ru);
		Assert.Equal(MageAppUILang.en, ui.defaultLang);

		ui.supportedLang[MageAppUILang.en] = false;
		ui.supportedLang[MageAppUILang.de] = true;
		Set(ui, "defaultLang", MageAppUILang.ru);
		Assert.Equal(MageAppUILang.en, ui.defaultLang);
		Set(ui, "defaultLang", MageAppUILang.de);
		Assert.Equal("de", ui.defaultLangStr);

		// With several languages enabled, en is reported whatever default is stored.
		Set(ui, "isMultiLang", true);
		Assert.Equal(MageAppUILang.en, ui.defaultLang);
		Set(ui, "isMultiLang", false);
		Set(ui, "defaultLang", MageAppUILang.ru);
		// At this point en is switched off, and writing en is expected to leave ru as the value
		// read back.
		Set(ui, "defaultLang", MageAppUILang.en);
		Assert.Equal(MageAppUILang.ru, ui.defaultLang);
	}

	[Fact]
	public void RemoteSettingsOverrideDelays() {
		var promo = new AppSettings.PromoSettings();
		Assert.Equal(60, promo.loadNewLangDelay);
		Assert.Equal(120f, promo.unloadUnusedPromoDelay);
		try
		{
			// Remote values under these keys replace the defaults of 60 and 120; clearing them
			// afterwards restores the defaults for other tests.
			RemoteSettings.SetInt(CrossConstants.loadNewLangDelayRSKey, 5);
			RemoteSettings.SetFloat(CrossConstants.unloadUnusedPromoDelayRSKey, 7.5f);
			Assert.Equal(5, promo.loadNewLangDelay);
			Assert.Equal(7.5f, promo.unloadUnusedPromoDelay);
		}
		finally { RemoteSettings.Clear(); }
	}

	[Fact]
	public void LogFlagsOnlyWithLogMessages() {
		var promo = new AppSettings.PromoSettings();
		Set(promo, "_logCP", true);
		Set(promo, "_logAnalytics", true);
		// Each log flag reads true only while logMessages is on, and logInappBanner stays false
		// because its field was never set.
		Assert.False(promo.logCP);
		promo.logMessages = true;
		Assert.True(promo.logCP);
		Assert.True(promo.logAnalytics);
		Assert.False(promo.logInappBanner);
	}

	[Fact]
	public void PushOnlyOffTvAtApi16() {
		var pns = new AppSettings.PNSSettings();
		try
		{
			// Push is expected on only off TV and at API level 16 or more: 16 gives true, 15 gives
			// false, and a TV at 28 gives false.
			SysUtilsProxy.isTV = false;
			SysUtilsProxy.apiLevel = 16;
			Assert.True(pns.enabled);
			SysUtilsProxy.apiLevel = 15;
			Assert.False(pns.enabled);
			SysUtilsProxy.apiLevel = 28;
			SysUtilsProxy.isTV = true;
			Assert.False(pns.enabled);
		}
		finally { SysUtilsProxy.isTV = false; SysUtilsProxy.apiLevel = 28; }
	}

	[Fact]
	public void AppLinksAndInputMT() {
		Assert.Equal(3, new AppSettings.AppDomainSettings().appLinks.Count);
		var platform = PrjSettings.instance.activePlatformSettings;
		try
		{
			// A new settings object takes usingInputMT from the active platform settings; it is
			// set back to true afterwards.
			platform.usingInputMT = false;
			Assert.False(ScriptableObject.CreateInstance<AppSettings>().usingInputMT);
		}
		finally { platform.usingInputMT = true; }
	}
}
