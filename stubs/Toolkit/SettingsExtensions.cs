// Stand-in for the maker's toolkit: dictionary and enum extension methods.
using System;
using System.Collections.Generic;

public static class MgDictionaryExtensions
{
	/// <summary>The value under key, or def when the dictionary is null or has no such key.</summary>
	public static TValue SafeGet<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TValue def) {
		return dict != null && dict.TryGetValue(key, out TValue value) ? value : def;
	}

	/// <summary>Adds or replaces the value under key.</summary>
	public static void SafeSet<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TValue value) {
		dict[key] = value;
	}

	/// <summary>Puts def under every enum key that is missing, or under every key when overwrite.</summary>
	public static Dictionary<TEnum, TValue> DefValueForEnumKey<TEnum, TValue>(this Dictionary<TEnum, TValue> dict, TValue def, bool overwrite) where TEnum : struct, Enum {
		foreach (TEnum key in Enum.GetValues<TEnum>())
		{
			if (overwrite || !dict.ContainsKey(key))
			{
				dict[key] = def;
			}
		}
		return dict;
	}
}

public static class MgEnumExtensions
{
	/// <summary>The enum value's name.</summary>
	public static string ConvertToString(this Enum value) {
		return value.ToString();
	}
}
