// Stand-in for the maker's toolkit: the app enums (edition, UI language, UI view, platform).

public enum MageAppType { freemium, paid, free }

/// <summary>UI languages; AppSettings counts on exactly 19 values.</summary>
public enum MageAppUILang { en, ru, de, fr, es, it, pt, ja, ko, zh, ar, tr, pl, nl, sv, da, fi, no, cs }

public enum MageAppUIViewMode { None, CrossPromotionView, InAppView, SettingsView, BuyFullVersionView }

public enum MageAppPlatform { android, ios }
