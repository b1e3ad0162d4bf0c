/*
 * Holds the server base URL, the endpoint URLs built from it and the bind settings. The endpoint
 * properties read APP_ROOT on each get, so changing it redirects all of them. SetBind turns a JSON
 * object into string pairs, replacing bind with an empty set when parsing fails, and GetBind gives
 * an empty string for unknown keys or before SetBind.
 */
using System.Collections.Generic;

namespace VelriNex
{
	public static class Server
	{
		// 接続先のサーバー (既定はローカル)
		public static string APP_ROOT = "http://127.0.0.1:8080";

		public static string APP_ROOT_DIRECTORY
		{
			get
			{
				System.Uri uri;
				return System.Uri.TryCreate(APP_ROOT, System.UriKind.Absolute, out uri) ? uri.AbsolutePath.Trim('/') : string.Empty;
			}
		}

		public static string AMS_DOWNLOAD { get { return APP_ROOT + "/ams/download"; } }
		public static string AMS_TIME { get { return APP_ROOT + "/ams/time"; } }
		public static string AMS_TIMEFORMAT { get { return APP_ROOT + "/ams/timeformat"; } }
		public static string CHIP_API { get { return APP_ROOT + "/chip"; } }

		// サーバーから受け取った設定 (受け取るまで null)
		public static Dictionary<string, string> bind;

		public static void SetBind(string json)
		{
			Dictionary<string, string> read = new Dictionary<string, string>();
			Dictionary<string, object> parsed = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
			if (parsed != null)
			{
				foreach (KeyValuePair<string, object> kv in parsed)
				{
					read[kv.Key] = kv.Value == null ? string.Empty : System.Convert.ToString(kv.Value, System.Globalization.CultureInfo.InvariantCulture);
				}
			}
			else
			{
				UnityEngine.Debug.Log("bind の読み込み失敗");
			}
			bind = read;
		}

		public static string GetBind(string key)
		{
			string value;
			if (bind != null && bind.TryGetValue(key, out value))
			{
				return value;
			}
			return string.Empty;
		}
	}
}
