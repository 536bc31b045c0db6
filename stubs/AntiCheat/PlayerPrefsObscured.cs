// Stand-in for Anti-Cheat Toolkit's PlayerPrefsObscured: the Set/Get/HasKey/DeleteKey/DeleteAll/Save
// that src/ calls. Values are kept obscured, not as plain text, in one file: its path comes from
// PREFS_FILE, else a file in the user's config folder. Read on first use, written by Save.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace CodeStage.AntiCheat
{
	public static class PlayerPrefsObscured
	{
		const byte Mask = 0xA7;
		static Dictionary<string, string> s_Values;

		static string FilePath
		{
			get
			{
				string szPath = Environment.GetEnvironmentVariable("PREFS_FILE");
				return string.IsNullOrEmpty(szPath)
					? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Assembly-CSharp", "prefs.dat")
					: szPath;
			}
		}

		static string Obscure(string szText)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(szText);
			for (int i = 0; i < bytes.Length; i++)
				bytes[i] ^= (byte)(Mask + i);
			return Convert.ToBase64String(bytes);
		}

		static string Reveal(string szText)
		{
			byte[] bytes = Convert.FromBase64String(szText);
			for (int i = 0; i < bytes.Length; i++)
				bytes[i] ^= (byte)(Mask + i);
			return Encoding.UTF8.GetString(bytes);
		}

		static Dictionary<string, string> Values
		{
			get
			{
				if (s_Values == null)
				{
					s_Values = new Dictionary<string, string>();
					if (File.Exists(FilePath))
						foreach (string szLine in File.ReadAllLines(FilePath))
						{
							string[] pair = szLine.Split(' ');
							if (pair.Length == 2)
								s_Values[Reveal(pair[0])] = Reveal(pair[1]);
						}
				}
				return s_Values;
			}
		}

		/// <summary>
		/// Forgets what was read, as a new start of the program does.
		/// </summary>
		internal static void Reset() { s_Values = null; }

		static string Get(string key, char type)
		{
			return Values.TryGetValue(key, out string szValue) && szValue.Length > 0 && szValue[0] == type ? szValue.Substring(1) : null;
		}

		public static void SetInt(string key, int value) { Values[key] = "i" + value.ToString(CultureInfo.InvariantCulture); }
		public static void SetFloat(string key, float value) { Values[key] = "f" + value.ToString("R", CultureInfo.InvariantCulture); }
		public static void SetString(string key, string value) { Values[key] = "s" + value; }

		public static int GetInt(string key, int defaultValue)
		{
			string szValue = Get(key, 'i');
			return szValue == null ? defaultValue : int.Parse(szValue, CultureInfo.InvariantCulture);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			string szValue = Get(key, 'f');
			return szValue == null ? defaultValue : float.Parse(szValue, CultureInfo.InvariantCulture);
		}

		public static string GetString(string key, string defaultValue)
		{
			return Get(key, 's') ?? defaultValue;
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }

		/// <summary>
		/// Values reach the file only when Save runs. The toolkit keeps them in Unity's
		/// PlayerPrefs, which Unity also writes to disk when the application quits, and nothing
		/// here does that.
		/// </summary>
		public static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, string> pair in Values)
				sb.Append(Obscure(pair.Key)).Append(' ').Append(Obscure(pair.Value)).Append('\n');
			File.WriteAllText(FilePath, sb.ToString());
		}
	}
}
