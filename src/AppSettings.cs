/*
 * Holds the app's configuration as one ScriptableObject asset, loaded lazily from Resources under
 * a name that depends on the active platform and exposed through the static instance property.
 * Most of the class is nested settings groups (scenes, services, UI, effects, promo) that
 * FullInspector draws through the attributes on each member and that FullSerializer persists.
 * AppInformation stores most per-edition values in dictionaries keyed by MageAppType and reads
 * them through its _activeAppType field, so changing the edition changes what those properties
 * return. Bundle identifiers are built from a prefix and a short ID per edition, with a wildcard
 * suffix when the short ID is empty.
 */
using UnityEngine;
using MTK.Services;
using MTK.Services.CrossPromotion;
using Mage.Effects;
using System;
using System.Collections.Generic;
using FullInspector;

/// <summary>
/// The generic argument of the base class selects FullSerializer, which is what lets the Dictionary
/// fields below be serialized at all.
/// </summary>
public class AppSettings : BaseScriptableObject<FullSerializerSerializer> {
	const string appConfigFolderPath = "Assets/AppConfig/";

	#region File manage
	const string assetName = "AppSettings";
	const string subPath = "Settings/";
	/// <summary>
	/// An empty base name makes PrjSettings return only what it adds for the active platform.
	/// </summary>
	private static string assetNameSuffix { get { return PrjSettings.GetAssetNameToActivePlatform(string.Empty); } }
	/// <summary>
	/// Platform-specific asset name built from "AppSettings"; the instance getter uses it to choose
	/// which Resources asset to load.
	/// </summary>
	public static string assetFullName { get { return PrjSettings.GetAssetNameToActivePlatform(assetName); } }
	#endregion

	#region Instance
	const string bundleVersionPattern = @"^([\d\.]+)$";

	private static AppSettings _instance;
	/// <summary>
	/// Loads on first access and caches the result in _instance. If loading throws, a fresh
	/// instance from CreateInstance is cached instead, so its serialized fields hold only their
	/// initializer defaults. If the helper returns null without throwing, null is returned and
	/// loading is tried again on the next access.
	/// </summary>
	public static AppSettings instance {
		get {
			try
			{
				if (_instance == null)
				{
					_instance = MgUnityHelper.CreateFromResources<AppSettings>(subPath, assetFullName, ".asset");
				}
			}
			catch 
			{
				_instance = ScriptableObject.CreateInstance<AppSettings>();
			}
			return _instance;
		}
	}
	#endregion

	/// <summary>
	/// Filled on the first read of usingInputMT and never refreshed, so later reads keep using the
	/// platform settings that were active at that moment.
	/// </summary>
	private PrjSettings.PrjPlatformSettings _prjActivePlatformSettings;

	[InspectorDivider]
	[InspectorMargin(12)]
	[ShowInInspector, InspectorOrder(48)]
	[InspectorCategory("App Info")]
	[InspectorHeader("Multi Touch"), InspectorTooltip("для поддержки проектов без мультитач")]
	public bool usingInputMT {
		get {
			if (_prjActivePlatformSettings == null)
			{
				_prjActivePlatformSettings = PrjSettings.instance.activePlatformSettings;
			}
			return _prjActivePlatformSettings.usingInputMT;
		}
	}

	#region Scenes
	[InspectorMargin(12)]
	[InspectorDivider]
	[InspectorHeader("Active Runtime Platform")]
	[InspectorOrder(49)]
	[InspectorCategory("App Info"), InspectorCategory("Services"), ShowInInspector, NotSerialized]
	public MageAppPlatform activePlatform { get { return MgUnityHelper.platform; } }

	[InspectorHeader("Конфигурация сцен")]
	[InspectorTooltip("Параметры конфигурации сцен")]
	[InspectorDivider]
	[InspectorMargin(20)]
	[InspectorCategory("Scene"), InspectorOrder(50)]
	[ShowInInspector]
	public SceneSettings scene;

	[InspectorHidePrimary]
	[System.Obsolete("use field: scene")]
	public SceneSettings Scene { get { return scene; } }

	#endregion

	#region Services

	[InspectorHeader("Push Notification Service")]
	[InspectorName("PNSList")]
	[InspectorCategory("Services")]
	[InspectorMargin(20)]
	[ShowInInspector]
	[InspectorOrder(10.3)]
	public Dictionary<MageAppType, PNSSettings> pnsList {
		get { return _pnsList; }
		private set { _pnsList = value; }
	}

	[InspectorHidePrimary]
	[SerializeField]
	private Dictionary<MageAppType, PNSSettings> _pnsList;

	/// <summary>
	/// Uses the Dictionary indexer with appInfo.activeAppType, so it throws when there is no entry
	/// for the current edition, and it fails when either _pnsList or appInfo is null.
	/// </summary>
	public PNSSettings pns {
		get { return _pnsList[appInfo.activeAppType]; }
	}

	[InspectorHeader("AppLinks - ссылки для перекрестного продвижения")]
	[InspectorCategory("Services")]
	[InspectorMargin(20)]
	[ShowInInspector]
	[InspectorOrder(10.1)]
	public Dictionary<string, AppDomainSettings> appDomain {
		get { return _appDomains; }
		private set { _appDomains = value; }
	}
	
	[InspectorHidePrimary]
	[SerializeField]
	private Dictionary<string, AppDomainSettings> _appDomains;

	[InspectorHeader("Fuzzy logic")]
	[InspectorCategory("Services"), ShowInInspector]
	[InspectorOrder(21.2)]
	[InspectorMargin(20)]
	public FuzzyRunServicesSettings fuzzyRunServices;

	[ShowInInspector, InspectorTooltip("При выходе из фона обновлять статус AppLinks")]
	[InspectorCategory("Services")]
	[InspectorOrder(10.11)]
	public bool refreshAppLinksWhenOnPause = true;

	[InspectorHeader("Downloadable content(DLC)")]
	[InspectorName("DLC")]
	[InspectorCategory("Services")]
	[InspectorMargin(20)]
	[ShowInInspector]
	[InspectorOrder(10)]
	public DLCSettings dlc;

	[InspectorHidePrimary]
	[System.Obsolete("use field: dlc")]
	public DLCSettings DLC { get { return dlc; } }

	[InspectorHeader("Cross-promotion service (CP)")]
	[InspectorName("CP")]
	[InspectorCategory("Services")]
	[InspectorMargin(20)]
	[ShowInInspector]
	[InspectorOrder(20.1)]
	public CPSettings cp;

	[InspectorHidePrimary]
	[System.Obsolete("use field: cp")]
	public CPSettings CP { get { return cp; } }
	[InspectorHeader("DynamicLinks Settings ")]
	[InspectorName("Dynamic Links")]
	[InspectorCategory("Services")]
	[InspectorMargin(20)]
	[ShowInInspector]
	[InspectorOrder(21.1)]
	public DynamicLinksSettings dynamicLinks;

	[InspectorHeader("IAP: in-app purchases")]
	[InspectorName("IAP")]
	[InspectorCategory("Services")]
	[InspectorMargin(20)]
	[ShowInInspector]
	[InspectorOrder(10.2)]
	public IAPSettings iap;

	[InspectorHidePrimary]
	[System.Obsolete("use field: iap")]
	public IAPSettings IAP { get { return iap; } }

	#endregion

	#region UI
	[InspectorHeader("Параметры UI: язык, Resources, UIView")]
	[InspectorName("UI")]
	[InspectorCategory("UI")]
	[InspectorMargin(20)]
	[ShowInInspector]
	[InspectorOrder(30)]
	public UISettings ui;

	[InspectorHidePrimary]
	[System.Obsolete("use field: ui")]
	public UISettings UI { get { return ui; } }
	
	[InspectorHeader("Параметры Effects: fading")]
	[ShowInInspector]
	[InspectorCategory("UI")]
	[InspectorMargin(20)]
	[InspectorOrder(30.1)]
	public EffectSettings effect;

	[InspectorHidePrimary]
	[System.Obsolete("use field: effect")]
	public EffectSettings Effect { get { return effect; } }

	#endregion

	#region App Info
	[InspectorHeader("Параметры Application")]
	[ShowInInspector]
	[InspectorCategory("App Info")]
	[InspectorMargin(16)]
	[InspectorOrder(1)]
	public AppInformation appInfo;

	/// <summary>
	/// Almost every per-edition property reads from or writes to the entry for _activeAppType.
	/// Lazy-initialised dictionaries (product names, versions, split binary) survive a missing
	/// serialized value, while the directly indexed ones (prefix IDs, Google keys) require an entry
	/// for the edition.
	/// </summary>
	[Serializable]
	public class AppInformation
	{
		/// <summary>
		/// Cached string form of the edition; cleared when the edition changes.
		/// </summary>
		private string _activeAppTypeStr;

		[InspectorHidePrimary]
		[InspectorOrder(1.2)]
		[SerializeField]
		private MageAppType _activeAppType = MageAppType.paid;

		[InspectorHidePrimary]
		[InspectorOrder(1.1)]
		[SerializeField]
		private Dictionary<MageAppType, string> _productNames;

		[ShowInInspector]
		[InspectorOrder(1.1)]
		public string companyName { get { return "Example Studio Ltd."; } }

		[ShowInInspector]
		[InspectorOrder(1.11)]
		public string productName {
			get {
				if (_productNames == null)
				{
					_productNames = new Dictionary<MageAppType, string>();
				}
				return _productNames.SafeGet(_activeAppType, "dummy");
			}
			set {
				if (_productNames == null)
				{
					_productNames = new Dictionary<MageAppType, string>();
				}
				_productNames.SafeSet(_activeAppType, value);
			}
		}

		[ShowInInspector]
		[InspectorMargin(12)]
		[InspectorOrder(1.21)]
		public MageAppType activeAppType {
			get { return _activeAppType; }
			private set {
				MageAppType oldType = _activeAppType;
				_activeAppType = value;
				_activeAppTypeStr = null;
			}
		}

		private Version GetVersion(string ver) {
			return MgCommonUtils.GetAppVersion( ver );
		}

		private int GetBundleCode(Version version) {
			return MgCommonUtils.GetAppBundleCode( version );
		}

		[InspectorHidePrimary]
		[InspectorOrder(1.3)]
		[SerializeField]
		private Dictionary<MageAppType, string> _bundleVersions;

		public int assetBundleCode {
			get {
				if (_bundleVersions == null)
				{
					_bundleVersions = new Dictionary<MageAppType, string>();
				}
				return MgCommonUtils.GetAssetBundleCode( GetVersion( _bundleVersions.SafeGet(_activeAppType, "1.0.0.0") ) );
			}
		}

		[ShowInInspector]
		[InspectorOrder(1.31)]
		public string bundleVersion {
			get {
				if (_bundleVersions == null)
				{
					_bundleVersions = new Dictionary<MageAppType, string>();
				}
				return _bundleVersions.SafeGet(_activeAppType, "1.0.0.0");
			}

			private set {
				if (_bundleVersions == null)
				{
					_bundleVersions = new Dictionary<MageAppType, string>();
				}
				Version ver = GetVersion( value );
				string retVal = ver.Major.ToString() + "." + ver.Minor.ToString() + "." + ver.Build.ToString() + "." + ver.Revision.ToString();
				_bundleVersions.SafeSet(_activeAppType, retVal);
			}
		}

        /// <summary>
        /// Goes through the bundleVersion setter, so the new value is normalised and replaces only
        /// the current edition's entry.
        /// </summary>
        public void UpdateBuildVersion(string newVersion, bool updatePlayerSetings = true) {
            bundleVersion = newVersion;
		}

		[ShowInInspector]
		[InspectorDivider]
		[InspectorOrder(2.11)]
		[InspectorMargin(12)]
		public bool prerenderedIcon {
			get { return _prerenderedIcon; }
			private set {
				_prerenderedIcon = value;
			}
		}
		[SerializeField]
		[InspectorOrder(2.1)]
		[InspectorHidePrimary]
		private bool _prerenderedIcon = true;
		
		[InspectorHidePrimary]
		[InspectorOrder(2.3)]
		[SerializeField]
		private Dictionary<MageAppType, string> _shortBundleIds;
		/// <summary>
		/// Replaces the whole dictionary with entries for freemium, paid and free, each a fixed
		/// prefix plus that edition's ConvertToString text. Callers run it only when the field is
		/// null, so entries already present are never overwritten.
		/// </summary>
		private void __InitShortBundlesId() {
			_shortBundleIds = new Dictionary<MageAppType, string>{
				{MageAppType.freemium,	"dummy" + MageAppType.freemium.ConvertToString()},
				{MageAppType.paid,	"dummy" + MageAppType.paid.ConvertToString()},
				{MageAppType.free,	"dummy" + MageAppType.free.ConvertToString()}
			};
		}

		[ShowInInspector, InspectorDivider, InspectorMargin(8)]
		[InspectorOrder(2.31)]
		public string shortBundleId {
			get { return _shortBundleIds[ _activeAppType ]; }
			private set {
				_shortBundleIds[ _activeAppType ] = value;
			}
		}
		
		[InspectorOrder(2.35)][InspectorHidePrimary][SerializeField]
		private Dictionary<MageAppType, string> _prefixBundleId;
		[ShowInInspector]
		[InspectorOrder(2.36)]
		public string prefixBundleId {
			get { return _prefixBundleId[activeAppType]; }
			private set {
				_prefixBundleId[activeAppType] = value;
			}
		}

		public string GetPrefixBundleId(MageAppType appType) {
			return _prefixBundleId[appType];
		}
		/// <summary>
		/// Lowercases with the invariant culture, so the result does not depend on the device's
		/// locale.
		/// </summary>
		public string GetLowerInvariantPrefixBundleId() {
			return _prefixBundleId[activeAppType].ToLowerInvariant();
		}

		[InspectorOrder(2.4)][InspectorTooltip("!C BundleIdentifier = prefixBundleId + shortBundleId")]
		[InspectorDivider][InspectorIndent][InspectorMargin(12)][ShowInInspector]
		[InspectorHeader("Application Bundle Identifier:")][NotSerialized]
		public string bundleIdentifier {
			get {
				string shortBndlID = shortBundleId;
				shortBndlID = string.IsNullOrEmpty( shortBndlID ) ? prefixBundleId + ".*" : prefixBundleId + "." + shortBndlID; 
				return shortBndlID;
			}
		}

		[SerializeField]
		[InspectorOrder(2.42)]
		[InspectorHidePrimary]
		private string _appTag;
		[InspectorHeader("Application tag")][NotSerialized]
		[InspectorOrder(2.425)]
		[InspectorIndent]
		[ShowInInspector]
		public string appTag { get {
				return _appTag;
			}
			private set {
				_appTag = value;
			}
		}

		/// <summary>
		/// Write-once: an empty tag is ignored, and so is any call made after a tag is already
		/// stored. For example, UpdateAppTag("alpha") stores "alpha", and a later
		/// UpdateAppTag("beta") leaves "alpha" in place.
		/// </summary>
		public void UpdateAppTag(string tag) {
			if (string.IsNullOrEmpty(tag) || !string.IsNullOrEmpty(_appTag))
				return;
			_appTag = tag;
		}
		
		[InspectorHidePrimary]
		[InspectorOrder(3.1)]
		[SerializeField]
		private Dictionary<MageAppType, string> _appIds;

		/// <summary>
		/// Builds the identifier for any edition, not just the active one. It falls back to the
		/// wildcard form when the short-ID dictionary is null or has no entry for that edition, but
		/// the prefix lookup still requires an entry.
		/// </summary>
		public string GetBundleIdentifier(MageAppType appType) {
			if (_shortBundleIds == null) { return GetPrefixBundleId( appType ) + ".*"; }
			string shortBndlID = _shortBundleIds.SafeGet( appType, string.Empty );
			return string.IsNullOrEmpty( shortBndlID ) ? GetPrefixBundleId( appType ) + ".*" : GetPrefixBundleId( appType ) + "." + shortBndlID;
		}

		[InspectorOrder(3.11)]
		[ShowInInspector]
		[InspectorTooltip("App ID приложения используется при поиске в AppStore, etc.")]
		[InspectorHeader("Application ID:")]
		[InspectorDivider][InspectorIndent][InspectorMargin(12)]
		public string appId {
			get {
				return bundleIdentifier;
			}
			private set {
			}
		}
		public string appUrlScheme { get { return appId; } }
		
		#region Получение информации из текущей AppInformation
		/// <summary>
		/// Runtime-only cache filled by fullVersionAppUrlScheme. It is NonSerialized, so it starts
		/// empty each time the object is loaded.
		/// </summary>
		[NonSerialized]
		private string _fullVersionAppUrlScheme = string.Empty;

		/// <summary>
		/// Computed once from the edition and cached until the activeAppType setter clears it.
		/// </summary>
		public string activeAppTypeStr {
			get {
				if (_activeAppTypeStr == null)
				{
					_activeAppTypeStr = _activeAppType.ConvertToString();
				}
				return _activeAppTypeStr;
			}
		}
		[SerializeField]
		[InspectorOrder(3.15)]
		[InspectorHidePrimary]
		private bool _usingLiteFullModel = true;
		
		[ShowInInspector]
		[InspectorName("Using Lite-Full Model")]
		[InspectorMargin(12)]
		[InspectorOrder(3.16)]
		[InspectorIndent][InspectorDivider]
		public bool usingLiteFullModel { get { return _usingLiteFullModel; }
			private set {
				_usingLiteFullModel = value;
			}
		}

		[InspectorOrder(3.17)][InspectorHidePrimary]
		[SerializeField]
		private bool _trackFullVersion;
		[InspectorOrder(3.18)]
		[InspectorShowIf("usingLiteFullModel")]
		[InspectorIndent][InspectorHeader("Отслеживать наличие полной врсии на устройстве")]
		[ShowInInspector]
		[InspectorMargin(12)]
		public bool trackFullVersion {
			get {
				return _trackFullVersion && _usingLiteFullModel && (this.activeAppType != MageAppType.paid);
			}
			private set {
				_trackFullVersion = value && _usingLiteFullModel && (this.activeAppType != MageAppType.paid);
			}
		}
		
		[ShowInInspector]
		[InspectorIndent]
		[InspectorOrder(3.2)]
		[InspectorShowIf("usingLiteFullModel")]
		[InspectorMargin(12)]
		[InspectorTooltip("Используется в Lite версии: GetFullVersion, etc.!")]
		[InspectorComment(CommentType.Warning, "App ID полной версии приложения!")]
		public string fullVersionAppId {
			get {
				if ( usingLiteFullModel || this.activeAppType != MageAppType.freemium )
				{
					return GetBundleIdentifier( MageAppType.paid );
				}
				return GetBundleIdentifier( MageAppType.freemium );
			}
			private set {
			}
		}
		
		[ShowInInspector]
		[InspectorIndent]
		[InspectorMargin(12)]
		[InspectorOrder(3.21)]
		[InspectorShowIf("usingLiteFullModel")]
		[InspectorComment(CommentType.Warning, "App ID лайт версии приложения!")]
		public string liteVersionAppId {
			get {
				if ( this.activeAppType != MageAppType.freemium )
				{
					return GetBundleIdentifier( MageAppType.free );
				}
				return GetBundleIdentifier( MageAppType.freemium );
			}
			private set {
			}
		}
		
		/// <summary>
		/// Uses the paid identifier whatever the active edition is, and lets MgCommonUtils turn it
		/// into a store URI.
		/// </summary>
		public string GetFullVersionUri() {
			string productId = string.Empty;
			productId = GetBundleIdentifier( MageAppType.paid );
			return MgCommonUtils.GetAppStoreUri( productId );
		}
		
		[NotSerialized]
		public string fullVersionAppUrlScheme { get {
				if (string.IsNullOrEmpty(_fullVersionAppUrlScheme))
				{
					_fullVersionAppUrlScheme = fullVersionAppId;
				}
				return _fullVersionAppUrlScheme;
			}
		}

		public string GetFullVersionAppUrl() {
			return fullVersionAppUrlScheme;
		}


		/// <summary>
		/// Initialises the short IDs if they are null. It returns the freemium entry only when the
		/// lite/full model is on and freemium is active, and the paid entry otherwise.
		/// </summary>
		public string fullVersionShortBundleId { get {
				if (_shortBundleIds == null) { __InitShortBundlesId(); }
				if (_usingLiteFullModel && (this._activeAppType == MageAppType.freemium) )
				{
					return _shortBundleIds[ MageAppType.freemium ];
				}
				return _shortBundleIds[ MageAppType.paid ];
			}
		}
		
		/// <summary>
		/// Initialises the short IDs if needed and returns the free edition's entry, whatever
		/// edition is active.
		/// </summary>
		public string liteVersionShortBundleId { get {
				if (_shortBundleIds == null) { __InitShortBundlesId(); }
				return _shortBundleIds[ MageAppType.free ];
			}
		}
		
		private string GetShortBundleId(MageAppType appType) {
			if (_shortBundleIds == null) { __InitShortBundlesId(); }
			return _shortBundleIds[ appType ];
		}

		/// <summary>
		/// Uses ordinal string equality to test the argument against the free, freemium and paid
		/// short IDs, so a match with any edition counts, not just the active one. If the
		/// dictionary exists but lacks one of these keys, the indexer throws before the later
		/// comparisons run.
		/// </summary>
		public bool IsCurrentAppProduct(string shortBundleId) {
			if (_shortBundleIds == null) { __InitShortBundlesId(); }
			string shortBndlID = _shortBundleIds[ MageAppType.free ];
			if ( shortBndlID == shortBundleId )	{ return true; }
			shortBndlID = _shortBundleIds[ MageAppType.freemium ];
			if ( shortBndlID == shortBundleId )	{ return true; }
			shortBndlID = _shortBundleIds[ MageAppType.paid ];
			if ( shortBndlID == shortBundleId )	{ return true; }
			return false;
		}
		#endregion

		/// <summary>
		/// The InspectorShowIf attributes on the Google and APK-expansion members read this to
		/// decide whether those fields are drawn; it returns true.
		/// </summary>
		[NotSerialized]
		public bool isAndroid { get { return true; } }

		[NotSerialized]
		public bool isAndroidOBB { get { return false; } }

		[InspectorOrder(7.1)]
		[InspectorShowIf("isAndroid")]
		[InspectorDisabled]
		[InspectorDivider]
		[InspectorMargin(12)]
		[ShowInInspector]
		[InspectorTooltip("Project number from the Google cloud service")]
		public string googleProjectNumber { get {
				return _googleProjectNumber[ _activeAppType ];
			}
			private set {
				_googleProjectNumber[ _activeAppType ] = value;
			}
		}
		[SerializeField, InspectorHidePrimary]
		private Dictionary<MageAppType, string> _googleProjectNumber;

		[InspectorOrder(7.2)]
		[InspectorShowIf("isAndroid")]
		[InspectorDisabled]
		[ShowInInspector]
		[InspectorTooltip("public key from the Android developer portal")]
		public string googlePublicKey {
			// Per-edition key read with the same direct-index precondition as googleProjectNumber.
			get{
				return _googlePublicKey[ _activeAppType ];
			}
			private set{
				_googlePublicKey[ _activeAppType ] = value;
			}
		}
		[SerializeField, InspectorHidePrimary]
		private Dictionary<MageAppType, string> _googlePublicKey;

		[InspectorOrder(7.5)]
		[InspectorShowIf("isAndroid")]
		[ShowInInspector]
		[InspectorMargin(10)]
		[InspectorHeader("APK Expansion")]
		public bool splitBinary {
			get {
				if (_splitBinary == null)
				{
					_splitBinary = new Dictionary<MageAppType, bool>().DefValueForEnumKey(false, false);
				}
				var retVal = _splitBinary.SafeGet(_activeAppType, false);
				return retVal;
			}
			private set {
				if (_splitBinary == null)
				{
					_splitBinary = new Dictionary<MageAppType, bool>().DefValueForEnumKey(false, false);
				}
				_splitBinary.SafeSet(_activeAppType, value);
			}
		}
		[SerializeField, InspectorHidePrimary]
		private Dictionary<MageAppType, bool> _splitBinary;
	}
	#endregion

	#region Nested

	#region Scene
	/// <summary>
	/// Build-index settings: the logo scene index is fixed at 0, the main scene defaults to 1, and
	/// the banner index defaults to -1 and can be changed only through the serialized field.
	/// </summary>
	[System.Serializable]
	public class SceneSettings
	{
		[SerializeField, InspectorHidePrimary]
		private int _mainIndex = 1;
		[ShowInInspector]
		public int logoIndex { get { return (0); } }
		[ShowInInspector]
		public int mainIndex { get { return _mainIndex; } set { _mainIndex = value; } }

		[SerializeField, InspectorHidePrimary]
		private int _bannerIndex = -1;
		[ShowInInspector]
		[InspectorHeader("It is index for scene with banner to Push-Cross Service")]
		[InspectorMargin(16)]
		public int bannerIndex { get { return (_bannerIndex); } private set {} }
	}
	#endregion

	#region Fuzzy logic
	/// <summary>
	/// The inspector limits the sleep period to 0–72 hours, and it defaults to 25. disableRun is
	/// runtime state only and is not serialized.
	/// </summary>
	[Serializable]
	public class FuzzyRunServicesSettings
	{
		//входная переменная - время полного сна
		//нечеткая переменная сна (в часах)
		[InspectorComment(CommentType.None, "Период сна(в часах) для сервисов с нечеткой логикой запуска")]
		[InspectorTooltip("время в часах")]
		[InspectorRange(0f, 72f)]
		[InspectorOrder(1)]
		public float sleepTimeOut = 25;
		//выходная переменная - запрет на запуск сервисов с нечеткой логикой
		[InspectorComment(CommentType.None, "Индикатор запуска сервисов с Fuzzy logic")]
		[InspectorDisabled]
		[InspectorOrder(2)]
		[NotSerialized]
		[ShowInInspector]
		public bool disableRun;
	}
	#endregion

	#region PNS
	[Serializable]
	public class PNSSettings
	{
		[InspectorMargin(1)]
		[InspectorDisabled]
		public string oneSignalAppId;
		
		/// <summary>
		/// Computed on each read: false on TV devices or when the API level is below 16. For
		/// example, apiLevel 15 gives false and apiLevel 16 on a non-TV device gives true.
		/// </summary>
		[InspectorHidePrimary]
		public bool enabled { get {
				return !SysUtilsProxy.isTV && (SysUtilsProxy.apiLevel >= 16);
			} }
		
		[InspectorMargin(2)]
		[InspectorHeader("Время ожидания Push инициализации (в сек.)")]
		[InspectorRange(0f, 10f)]
		public float timeWaitPushInit;
	}
	#endregion

	#region AppLinks
	[Serializable]
	public class AppLinkSettings {
		public string appId;
	}
	
	/// <summary>
	/// Per-domain link set. paidToPaid defaults to false.
	/// </summary>
	[Serializable]
	public class AppDomainSettings {
		
		[InspectorOrder(0.3f)]
		[InspectorHeader("Из платной переходить на платную")]
		[InspectorMargin(10)]
		public bool paidToPaid = false;
		
		[InspectorHidePrimary]
		[SerializeField]
		private Dictionary<MageAppType, AppLinkSettings> _appLinks;
		[ShowInInspector]
		[InspectorHeader("Список AppLinks для AppDomain")]
		[InspectorOrder(0.1f)]
		[InspectorMargin(20)]
		public Dictionary<MageAppType, AppLinkSettings> appLinks {
			// Creates the dictionary through DefValueForEnumKey on first read, with null as the
			// default value, so readers can index editions without first checking that the field
			// is null.
			get {
				if (_appLinks == null)
				{
					_appLinks = new Dictionary<MageAppType, AppLinkSettings>().DefValueForEnumKey(null, true);
				}
				return _appLinks;
			}
			private set {
				_appLinks = value;
			}
		}
	}
	#endregion
	
	#region DLC
	[Serializable]
	public class DLCSettings
	{
		/// <summary>
		/// Returns a constant URI, so it cannot be changed from the serialized asset.
		/// </summary>
		[ShowInInspector]
		[InspectorOrder(2)]
		public string suffixContentUri {
			get {
				return "http://content.example/app";
			}
		}
	}
	#endregion

	#region Cross Promotion
	/// <summary>
	/// The disable flag is drawn first by its order of 0.1. resetActiveUpdate is shown only while
	/// testMode is on.
	/// </summary>
	[Serializable]
	public class CPSettings
	{
		[InspectorComment(CommentType.Warning, "TestMode!")]
		[InspectorOrder(1)]
		public bool testMode;
		
		[InspectorTooltip("Применяется при testMode == true. Если true то сбрасывает сохраненные настройки!")]
		[InspectorComment(CommentType.None, "!D TestMode: Reseting setting.")]
		[InspectorShowIf("testMode")]
		[InspectorOrder(2)]
		public bool resetActiveUpdate = true;
		
		[InspectorTooltip("Индекс сцены с которой отключается фоновая загрузка контента. Если -1, то работает всегда.")]
		[InspectorComment(CommentType.None, "Индекс сцены с которой отключается фоновая загрузка контента.")]
		[InspectorOrder(4)]
		public int denyRunUpdateFromLevel = -1;
		
		[InspectorName("uiViewMode")]
		[InspectorOrder(5)]
		public MageAppUIViewMode uiViewMode = MageAppUIViewMode.CrossPromotionView;

		[InspectorComment(CommentType.None, "Пауза перед завершением задачи загрузки изображений. (>=0.25 sec)")]
		[InspectorOrder(6)]
		public float waitBeforeCompleteImagesLoading = 0.25f;

		[InspectorHidePrimary] [SerializeField]
		[InspectorOrder(5.5)]
		private Dictionary<MageAppUILang, string> _uriPrefabs;
		[InspectorOrder(5.51)]
		[ShowInInspector]
		public Dictionary<MageAppUILang, string> uriPrefabs {
			get{ return _uriPrefabs; }
			private set{ _uriPrefabs = value; }
		}
		
		[InspectorComment(CommentType.Warning, "Отключить кросс промоушен")]
		[InspectorOrder(0.1f)]
		public bool disable;
	}
	#endregion
	
	#region Dynamic LInks
	[Serializable]
	public class DynamicLinksSettings
	{
		[NonSerialized]
		public MTK.Services.DynamicLinks.AppsIdentifiersState appsIndetifersState;
	}
	#endregion

	#region In-App

	/// <summary>
	/// The enabled flag toggles which set of fields the inspector draws. uiViewMode and uriPrefabs
	/// are shown while purchases are enabled, and the get-full-version mode and prefabs are shown
	/// while they are disabled.
	/// </summary>
	[Serializable]
	public class IAPSettings
	{		
		[InspectorOrder(1)]
		public bool enabled;

		[InspectorShowIf("enabled")]
		[InspectorName("UIView Mode")]
		[InspectorOrder(2)]
		public MageAppUIViewMode uiViewMode = MageAppUIViewMode.InAppView;

		[InspectorName("Broadcast PlayMaker Events")]
		[InspectorOrder(2.1)]
		public bool broadcastPMEvents = true;

		[InspectorHideIf("enabled")]
		[InspectorOrder(2.05)]
		public MageAppUIViewMode getFullVersionViewMode = MageAppUIViewMode.BuyFullVersionView;

		[InspectorShowIf("enabled")]
		[InspectorOrder(3.1)]
		[ShowInInspector]
		public Dictionary<MageAppUILang, string> uriPrefabs {
			get{ return _uriPrefabs; }	
			private set{_uriPrefabs = value;}	
		}
		[InspectorHidePrimary]
		[InspectorOrder(3)]
		[SerializeField]
		private Dictionary<MageAppUILang, string> _uriPrefabs;

		[InspectorHideIf("enabled")]
		[InspectorOrder(3.15)]
		[ShowInInspector]
		public Dictionary<MageAppUILang, string> getFullVersionUriPrefabs {
			get{ return _uriGfVPrefabs; }	
			private set{_uriGfVPrefabs = value;}
		}
		[InspectorHidePrimary]
		[InspectorOrder(3.05)]
		[SerializeField]
		private Dictionary<MageAppUILang, string> _uriGfVPrefabs;
		
		[InspectorRange(0.2f, 2.5f)][InspectorTooltip("Задержка перед закрытием UIView InApp/GetFullVersion для создания эффектов")]
		[InspectorOrder(4.1)]
		public float timeWaitBeforeClose = 0.2f;
	}
	#endregion

	#region UI initialize
	[Serializable]
	public class UISettings
	{
		/// <summary>
		/// The number of entries supportedLang expects. The getter tops the dictionary up when it
		/// has fewer entries, and the setter rejects any dictionary whose count differs.
		/// </summary>
		private const int langCount = 19;

		[InspectorShowIf("_isMultiLang")]
		[ShowInInspector]
		public Dictionary<MageAppUILang, bool> supportedLang {
			// When the dictionary is null or short, every MageAppUILang value that is missing is
			// added as false, and en is then forced to true. For example, a serialized dictionary
			// with 18 entries gains the missing language as false and has en set to true. A
			// dictionary that is already full is returned unchanged, even if en is false.
			get {
				if (_supportedLang == null || _supportedLang.Count < langCount)
				{
					if (_supportedLang == null)	{_supportedLang = new Dictionary<MageAppUILang, bool>();}
					var tmpEnum = System.Enum.GetValues(typeof(MageAppUILang));
					foreach (MageAppUILang item in tmpEnum) {
						if (!_supportedLang.ContainsKey(item))	{
							_supportedLang.Add(item, false);
						}
					}
					_supportedLang[MageAppUILang.en] = true;
				}
				return _supportedLang;
			} private set {
				if ((value != null) && (value.Count == langCount))
				{
					_supportedLang = value;
				}
			}
		}
		[InspectorHidePrimary]
		[SerializeField]
		private Dictionary<MageAppUILang, bool> _supportedLang;

		[InspectorHidePrimary]
		[SerializeField]
		private bool _isMultiLang = true;
		[InspectorComment(CommentType.None, "!R")]
		[ShowInInspector]
		public bool isMultiLang { get { return _isMultiLang; }
			private set {
				_isMultiLang = value;
				if (_isMultiLang)	{
					_defaultLang = MageAppUILang.en;
					_defaultLangStr = string.Empty;
				}
			}
		}

		[InspectorHidePrimary]
		[SerializeField]
		private MageAppUILang _defaultLang = MageAppUILang.en;
		[InspectorComment(CommentType.None, "!R")]
		[ShowInInspector]
		public MageAppUILang defaultLang {
			// The setter always clears the cached string first. In multi-language mode with en
			// supported, only en is accepted. If en is not supported, any other supported language
			// is accepted. Every other value only logs an error. In single-language mode, any
			// non-en value is stored and en is silently ignored. For example, multi-language with
			// en supported and value fr logs an error and keeps the old default.
			get { return _defaultLang; } private set { _defaultLangStr = string.Empty;
				if (_isMultiLang)
				{ 
					if (supportedLang[MageAppUILang.en])
					{
						if (value == MageAppUILang.en)
						{
							_defaultLang = value;
						} else
						{
							Debug.LogError( MgUnityExtension.AddTime("AppSettings:DefaultLang: '") + value + "' no suppoerted value!" );
						}
					} 
					else if (value != MageAppUILang.en && supportedLang[value])
					{
						_defaultLang = value;
					} else
					{
						Debug.LogError( MgUnityExtension.AddTime("AppSettings:DefaultLang: '") + value + "' is not suppoerted lang!" );
					}
				} 
				else if (value != MageAppUILang.en)
				{
					_defaultLang = value;
				}
			}
		}
		private string _defaultLangStr = string.Empty;
		/// <summary>
		/// Computed lazily from defaultLang; both the defaultLang and isMultiLang setters clear it.
		/// </summary>
		public string defaultLangStr { get {
				if (string.IsNullOrEmpty(_defaultLangStr)) { _defaultLangStr = defaultLang.ConvertToString(); }
				return _defaultLangStr;
			}
		}

		[InspectorComment(CommentType.None, "Сайт: домашняя страница")]
		[InspectorMargin(12)]
		[ShowInInspector]
		public string uriHome {
			get { return ("http://home.example"); }
		}
		[System.Obsolete("AppSettings.UI.Nested.cs - use property uriHome")]
		public string UrlHome { get { return uriHome; } }

		[InspectorComment(CommentType.None, "Путь к текстовым assets в Resources")]
		[ShowInInspector]
		public string uriTexts {
			get { return ("UI/Texts/"); }
		}
		[System.Obsolete("AppSettings.UI.Nested.cs - use property uriTexts")]
		public string UriTexts { get { return uriTexts; } }

		[InspectorComment(CommentType.None, "Путь к текстурам в Resources")]
		[ShowInInspector]
		public string uriTextures {
			get { return ("UI/Textures/"); }
		}
		[System.Obsolete("AppSettings.UI.Nested.cs - use property uriTextures")]
		public string UriTextures { get { return uriTextures; } }
		
		[InspectorComment(CommentType.None, "Путь к звуковым эффектам в Resources")]
		[ShowInInspector]
		public string uriSounds {
			get { return ("UI/Sounds/"); }
		}
		[System.Obsolete("AppSettings.UI.Nested.cs - use property uriSounds")]
		public string UriSounds { get { return uriSounds; } }

		[InspectorComment(CommentType.None, "Имя аудиофайла клика")]
		[ShowInInspector]
		public string clickName {
			// An empty or null value resets the name to "SingleClick". The backing field is
			// NonSerialized, so each load starts again from that default.
			get { return _clickName; } private set {
				if (!string.IsNullOrEmpty(value)) { _clickName = value; }
				else { _clickName = "SingleClick"; }
			}
		}
		[System.NonSerialized]
		private string _clickName = "SingleClick";
		[ShowInInspector]
		public string uriClick {
			// Concatenates the sounds folder and the click name, which gives
			// "UI/Sounds/SingleClick" with the defaults.
			get { return (uriSounds + clickName); }
		}

		[InspectorRange(-2f, 300f, float.NaN)]
		[InspectorComment(CommentType.None, "Screen SleepTimeout.NeverSleep = -1 or SleepTimeout.SystemSetting = -2")]
		public int sleepTimeout = -1;
	}
	#endregion

	#region UI сontrol native
	/// <summary>
	/// Default effect parameters for screen fading and for the dimming backgrounds behind the
	/// parental gate and the cross-promotion banner.
	/// </summary>
	[Serializable]
	public class EffectSettings
	{
		[InspectorTooltip("Параметры по умолчанию для ScreenFading")]
		public FadingParams fading;

		[InspectorTooltip("Параметры по умолчанию для фона затемнения Parental Gate")]
		public BackScreenParams parentalGateBackScreen;

		[InspectorTooltip("Параметры по умолчанию для фона затемнения банера Cross Promotion")]
		public BackScreenParams crossPromoBannerBackScreen;
	}

	#endregion

	#endregion // Nested



	#region CrossPromotion
	[InspectorMargin(20)]
	[InspectorHeader("Cross promotion")]
	[InspectorName("Promo")]
	[ShowInInspector]
	[InspectorCategory("Services")]
	[InspectorOrder(30)]
	public PromoSettings promo;

	/// <summary>
	/// Values that can be tuned remotely: each delay getter prefers a RemoteSettings value when
	/// that key exists and otherwise uses the serialized default.
	/// </summary>
	[Serializable]
	public class PromoSettings {
		[InspectorMargin(5)]
		[InspectorComment(CommentType.None, "(сек) Время ожидания перед загрузкой бандлов нового языка.")]
		[SerializeField, InspectorOrder(0.2)]
		[ShowInInspector]
		private int _loadNewLangDelay = 60;
		public int loadNewLangDelay { get {
				// A RemoteSettings entry under this key replaces the serialized 60 seconds; if the
				// key is absent, the serialized value is used.
				if (RemoteSettings.HasKey(CrossConstants.loadNewLangDelayRSKey)) { return RemoteSettings.GetInt(CrossConstants.loadNewLangDelayRSKey); }
				return _loadNewLangDelay;
			}
		}

		[InspectorMargin(5)]
		[InspectorOrder(0.3)]
		[InspectorComment(CommentType.None, "(сек) Время ожидания перед удалением неиспользуемых бандлов.")]
		[SerializeField]
		[ShowInInspector]
		private int _unloadUnusedPromoDelay = 120;
		public float unloadUnusedPromoDelay { get {
				// The serialized value is an int (120 by default) and is widened to float when no
				// RemoteSettings override exists. A remote value is read as a float.
				if (RemoteSettings.HasKey(CrossConstants.unloadUnusedPromoDelayRSKey)) { return RemoteSettings.GetFloat(CrossConstants.unloadUnusedPromoDelayRSKey); }
				return _unloadUnusedPromoDelay; }
		}

		[InspectorMargin(5)]
		[InspectorComment(CommentType.None, "Позиция контейнера, в котором хранится встречка. В эту же позицию встречка выгружается по умолчанию.")]
		[InspectorOrder(0.1)]
		[ShowInInspector]
		public Vector3 containerPosition = new Vector3(-10000f, -10000f, 10000f);

		[ShowInInspector]
		[InspectorOrder(1.4)]
		[InspectorComment(CommentType.None, "Настройки поведения иконки по умолчанию.")]
		[InspectorCollapsedFoldout]
		[InspectorMargin(20)]
		public PromoIconSettings iconSettings;

		[InspectorOrder(1.5)]
		[InspectorComment(CommentType.None, "Настройки поведения баннера.")]
		[ShowInInspector]
		[InspectorCollapsedFoldout]
		[InspectorMargin(20)]
		public PromoBannerSettings bannerSettings;

		[InspectorMargin(5)]
		[InspectorOrder(0.4)]
		[InspectorComment(CommentType.None, "Включить аналитику по сбору данных о частоте смены языка.")]
		[ShowInInspector]
		public bool enableLangChangeAnalytics = true;

		[InspectorMargin(5)]
		[InspectorComment(CommentType.None, "Вывод в консольку сообщений о процессе работы со встречкой.")]
		[InspectorOrder(1.6)]
		[ShowInInspector]
		public bool logMessages;

		[InspectorShowIf("logMessages")]
		[InspectorOrder(1.7)]
		[InspectorComment(CommentType.None, "Загрузка встречки.")]
		[SerializeField]
		private bool _logCP;
		/// <summary>
		/// The effective flag requires both the master logMessages switch and this category's own
		/// flag; logAnalytics and logInappBanner follow the same rule.
		/// </summary>
		public bool logCP { get { return logMessages && _logCP; } }

		[InspectorShowIf("logMessages")]
		[InspectorOrder(1.8)]
		[InspectorComment(CommentType.None, "Состав отправляемых в Unity Analytics сообщений.")]
		[SerializeField]
		private bool _logAnalytics;
		public bool logAnalytics { get { return logMessages && _logAnalytics; } }

		[InspectorShowIf("logMessages")]
		[InspectorOrder(1.9)]
		[InspectorComment(CommentType.None, "Загрузка баннера после встроенной покупки.")]
		[SerializeField]
		private bool _logInappBanner;
		public bool logInappBanner { get { return logMessages && _logInappBanner; } }

		/// <summary>
		/// Defaults used when promo icons are created: created enabled, with animation started
		/// automatically.
		/// </summary>
		[Serializable]
		public class PromoIconSettings {
			[InspectorMargin(5)]
			[InspectorComment(CommentType.None, "Создавать копии иконок во включенном состоянии.")]
			[ShowInInspector]
			public bool autoEnable = true;
			
			[InspectorMargin(5)]
			[InspectorComment(CommentType.None, "Автоматически запускать анимацию при создании иконки.")]
			[ShowInInspector]
			public bool autoRunAnimation = true;

			[InspectorCollapsedFoldout]
			[InspectorMargin(20)]
			[InspectorComment(CommentType.None, "Настройки анимации префаба по умолчанию.")]
			[ShowInInspector]
			public PromoPrefabAnimationSettings animation;
			
			[InspectorCollapsedFoldout]
			[InspectorMargin(20)]
			[InspectorComment(CommentType.None, "Параметры эффекта нажатия на иконку.")]
			[ShowInInspector]
			public TouchEffectParameters touchEffect;
		}

		[Serializable]
		public class PromoPrefabAnimationSettings {
			[InspectorTooltip("Автоматический запуск стартовой анимации.")]
			[ShowInInspector]
			public bool autoIntro = CrossConstants.defaultAnimAutoIntro;
			
			[InspectorTooltip("Автоматический запуск фоновой анимации.")]
			[ShowInInspector]
			public bool autoBackground = CrossConstants.defaultAnimAutoBackground;

			/// <summary>
			/// Private helper read by InspectorShowIf, so startWithIntro is drawn only when neither
			/// intro nor background animation runs automatically.
			/// </summary>
			private bool _noAutoAnimation { get { return ! autoIntro && ! autoBackground; } }

			[InspectorTooltip("Будет ли использоваться intro клип? Если да, первоначальное состояние префаба будет сброшено к первому кадру этого клипа, в противном случае - к первому кадру клипа background.")]
			[InspectorShowIf("_noAutoAnimation")]
			public bool startWithIntro = true;
			
			[InspectorTooltip("Минимальная задержка между запусками фоновой анимации.")]
			[InspectorShowIf("autoBackground")]
			public float minDelay = CrossConstants.defaultAnimMinDelay;

			[InspectorTooltip("Максимальная задержка между запусками фоновой анимации.")]
			[InspectorShowIf("autoBackground")]
			public float maxDelay = CrossConstants.defaultAnimMaxDelay;
		}

		[Serializable]
		public class PromoBannerSettings {
			[InspectorMargin(10)]
			[InspectorOrder(0.3)]
			[InspectorComment(CommentType.None, "Тип баннера в системе менюшек.")]
			[ShowInInspector]
			public MageAppUIViewMode uiViewMode = MageAppUIViewMode.CrossPromotionView;

			[InspectorOrder(0.1)]
			[InspectorComment(CommentType.None, "Путь к баннеру по умолчанию в Resources.")]
			[ShowInInspector]
			public string uriDefaultBanner { get { return "UI/cp_default_banner"; } }
			
			[InspectorOrder(0.2)]
			[InspectorComment(CommentType.None, "Путь к файлу с настройками баннера в Resources.")]
			[ShowInInspector]
			public string uriSettingsAsset { get { return "UI/cp_banner_settings"; } }

			[InspectorComment(CommentType.None, "Использовать стандартный UI Container для баннеров.")]
			[InspectorOrder(0.3)]
			[ShowInInspector]
			public bool useDefaultUIContainer = true;

			[InspectorComment(CommentType.None, "Применить дополнительный скейл к баннеру.")]
			[InspectorOrder(0.3)]
			[ShowInInspector]
			public Vector3 additionalScale = Vector3.one;

			[InspectorCollapsedFoldout]
			[InspectorMargin(20)]
			[InspectorComment(CommentType.None, "Настройки анимации баннера.")]
			[ShowInInspector]
			public PromoPrefabAnimationSettings animation;

			[InspectorCollapsedFoldout]
			[InspectorMargin(20)]
			[InspectorComment(CommentType.None, "Параметры эффекта нажатия на кнопку перехода.")]
			[ShowInInspector]
			public TouchEffectParameters appLinkBtnTouchEffect;
			
			[InspectorCollapsedFoldout]
			[InspectorMargin(20)]
			[InspectorComment(CommentType.None, "Параметры эффекта нажатия на кнопку закрытия менюхи.")]
			[ShowInInspector]
			public TouchEffectParameters closeBtnTouchEffect;
		}
	}
	#endregion
}
