// Stand-in for the maker's toolkit: settings data types and cross-promotion constants.

namespace MTK.Services.CrossPromotion
{
	public static class CrossConstants
	{
		/// <summary>Remote settings keys for the promo delays.</summary>
		public const string loadNewLangDelayRSKey = "mtk_load_new_lang_delay";
		public const string unloadUnusedPromoDelayRSKey = "mtk_unload_unused_promo_delay";

		public const bool defaultAnimAutoIntro = true;
		public const bool defaultAnimAutoBackground = true;
		public const float defaultAnimMinDelay = 3f;
		public const float defaultAnimMaxDelay = 8f;
	}
}

namespace MTK.Services.DynamicLinks
{
	[System.Serializable]
	public class AppsIdentifiersState { }
}

namespace Mage.Effects
{
	[System.Serializable]
	public class FadingParams { }
}

[System.Serializable]
public class TouchEffectParameters { }

[System.Serializable]
public class BackScreenParams { }
