// Stand-in for the Unity engine's PlayerPrefs: a typed int/float/string store. When the environment
// variable PLAYERPREFS_FILE is set, the first use reads that file and Save writes it (JSON); without
// it the store lives in memory only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private static readonly object gate = new object();
		private static Dictionary<string, object> values;

		private static Dictionary<string, object> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, object>();
					string file = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
					if (!string.IsNullOrEmpty(file) && File.Exists(file))
					{
						var stored = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(file));
						foreach (var entry in stored)
						{
							if (entry.Value[0] == "int")
								values[entry.Key] = int.Parse(entry.Value[1], CultureInfo.InvariantCulture);
							else if (entry.Value[0] == "float")
								values[entry.Key] = float.Parse(entry.Value[1], CultureInfo.InvariantCulture);
							else
								values[entry.Key] = entry.Value[1];
						}
					}
				}
				return values;
			}
		}

		private static T Get<T>(string key, T defaultValue)
		{
			lock (gate)
			{
				object value;
				if (Values.TryGetValue(key, out value) && value is T)
					return (T)value;
				return defaultValue;
			}
		}

		private static void Set(string key, object value)
		{
			lock (gate)
				Values[key] = value;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Get(key, defaultValue);
		}

		public static float GetFloat(string key, float defaultValue = 0.0f)
		{
			return Get(key, defaultValue);
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Get(key, defaultValue);
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value);
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, value);
		}

		public static void SetString(string key, string value)
		{
			Set(key, value);
		}

		public static bool HasKey(string key)
		{
			lock (gate)
				return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			lock (gate)
				Values.Remove(key);
		}

		public static void DeleteAll()
		{
			lock (gate)
				Values.Clear();
		}

		/// <summary>
		/// Unity also writes the prefs itself when the application quits. This stub writes only
		/// here, and only when PLAYERPREFS_FILE is set, so anything set after the last Save is lost
		/// when the process ends.
		/// </summary>
		public static void Save()
		{
			string file = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
			if (string.IsNullOrEmpty(file))
				return;
			lock (gate)
			{
				var stored = new Dictionary<string, string[]>();
				foreach (var entry in Values)
				{
					if (entry.Value is int)
						stored[entry.Key] = new string[] { "int", ((int)entry.Value).ToString(CultureInfo.InvariantCulture) };
					else if (entry.Value is float)
						stored[entry.Key] = new string[] { "float", ((float)entry.Value).ToString("R", CultureInfo.InvariantCulture) };
					else
						stored[entry.Key] = new string[] { "string", (string)entry.Value };
				}
				File.WriteAllText(file, JsonSerializer.Serialize(stored, new JsonSerializerOptions { WriteIndented = true }));
			}
		}
	}
}
