using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

namespace VelriNex
{
	public static class User
	{
		const string PREFS_KEY = "UserData";

		public static string language;
		public static string languageDir;
		public static string languageFile;
		public static string langName;
		public static SystemLanguage systemLanguage;
		public static int chip;

		// セーブデータ: キーごとに文字列で持つ
		static Dictionary<string, string> data;
		static bool isDirty;

		static User()
		{
			Load();
		}

		// 端末の言語と PlayerPrefs のセーブデータを読み込む
		public static void Load()
		{
			systemLanguage = Application.systemLanguage;
			if (systemLanguage == SystemLanguage.Japanese)
			{
				language = "Japanese";
				languageDir = "la_jp";
				languageFile = "jp";
				langName = "la_jp";
			}
			else
			{
				language = "English";
				languageDir = "la_en";
				languageFile = "en";
				langName = "la_en";
			}
			chip = 0;

			data = new Dictionary<string, string>();
			isDirty = false;
			foreach (string pair in PlayerPrefs.GetString(PREFS_KEY).Split('&'))
			{
				int eq = pair.IndexOf('=');
				if (eq > 0)
				{
					data[System.Uri.UnescapeDataString(pair.Substring(0, eq))] = System.Uri.UnescapeDataString(pair.Substring(eq + 1));
				}
			}
		}

		public static void SetData<T>(string key, T value)
		{
			object boxed = value;
			data[key] = boxed is double ? ((double)boxed).ToString("R", CultureInfo.InvariantCulture) : System.Convert.ToString(value, CultureInfo.InvariantCulture);
			isDirty = true;
		}

		// 無いキーは既定値
		public static void GetData<T>(string key, out T value)
		{
			TryGet(key, out value);
		}

		// 無いキーは今の値のまま (isRef は out 版と区別するための引数)
		public static void GetData<T>(string key, ref T value, bool isRef = true)
		{
			T read;
			if (TryGet(key, out read))
			{
				value = read;
			}
		}

		static bool TryGet<T>(string key, out T value)
		{
			value = default(T);
			string text;
			if (!data.TryGetValue(key, out text))
			{
				return false;
			}
			try
			{
				value = (T)System.Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
				return true;
			}
			catch (System.Exception)
			{
				return false;
			}
		}

		// isForce が false なら変更があったときだけ書き込む
		public static void Save(bool isForce)
		{
			if (!isDirty && !isForce)
			{
				return;
			}
			List<string> pairs = new List<string>();
			foreach (KeyValuePair<string, string> kv in data)
			{
				pairs.Add(System.Uri.EscapeDataString(kv.Key) + "=" + System.Uri.EscapeDataString(kv.Value));
			}
			PlayerPrefs.SetString(PREFS_KEY, string.Join("&", pairs.ToArray()));
			PlayerPrefs.Save();
			isDirty = false;
		}
	}
}
