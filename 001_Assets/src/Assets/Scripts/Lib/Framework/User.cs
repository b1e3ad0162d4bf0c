/*
 * Keeps the device language choice and a chip count, and stores save values as invariant-culture
 * strings in PlayerPrefs under "UserData_" plus the key. SetData writes one value, the GetData
 * overloads convert it back, and Save flushes PlayerPrefs to disk. The static constructor runs
 * Load once before first use.
 */
using UnityEngine;
using System.Globalization;

namespace VelriNex
{
	public static class User
	{
		const string PREFS_KEY = "UserData_";

		public static string language;
		public static string languageDir;
		public static string languageFile;
		public static string langName;
		public static SystemLanguage systemLanguage;
		public static int chip;

		static User()
		{
			Load();
		}

		// 端末の言語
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
		}

		// セーブデータ: キーごとに文字列で PlayerPrefs に持つ (アプリのポーズ・終了時に保存される)
		public static void SetData<T>(string key, T value)
		{
			object boxed = value;
			// Doubles use the "R" round-trip format so a value such as 0.1 reads back exactly.
			PlayerPrefs.SetString(PREFS_KEY + key, boxed is double ? ((double)boxed).ToString("R", CultureInfo.InvariantCulture) : System.Convert.ToString(value, CultureInfo.InvariantCulture));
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
			if (!PlayerPrefs.HasKey(PREFS_KEY + key))
			{
				return false;
			}
			try
			{
				// A stored value that does not convert to T, such as "abc" read as int, counts as
				// missing.
				value = (T)System.Convert.ChangeType(PlayerPrefs.GetString(PREFS_KEY + key), typeof(T), CultureInfo.InvariantCulture);
				return true;
			}
			catch (System.Exception)
			{
				return false;
			}
		}

		public static void Save(bool isForce)
		{
			PlayerPrefs.Save();
		}
	}
}
