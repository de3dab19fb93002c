// Stand-in for UnityEngine.RemoteSettings: server-side values, here the keys a test sets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class RemoteSettings
	{
		private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public static bool HasKey(string key) { return values.ContainsKey(key); }

		public static int GetInt(string key) { return values.TryGetValue(key, out object v) ? Convert.ToInt32(v) : 0; }

		public static float GetFloat(string key) { return values.TryGetValue(key, out object v) ? Convert.ToSingle(v) : 0f; }

		/// <summary>Stand-in only: sets a key as if the server had sent it.</summary>
		public static void SetInt(string key, int value) { values[key] = value; }

		/// <summary>Stand-in only: sets a key as if the server had sent it.</summary>
		public static void SetFloat(string key, float value) { values[key] = value; }

		/// <summary>Stand-in only: forgets every key.</summary>
		public static void Clear() { values.Clear(); }
	}
}
