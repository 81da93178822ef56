/*
 * Static string helpers for durations, dates, numbers, byte sizes, query strings, colors, enum
 * descriptions and version numbers, most usable as extension methods. Several pick their template
 * text by key from the ExternalTextController singleton and fill it with string.Format.
 * ReplaceUserName reads the player's names from ContentsDataManager, so these helpers need those
 * singletons in place.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Quaritro.Quest;
using UnityEngine;

namespace Quaritro
{
	/// <summary>
	/// StringUtil
	/// </summary>
	public static class StringUtil
	{

		#region static

		/// <summary>
		/// 秒数を MM:SS の形式でフォーマットした文字列に変換
		/// </summary>
		/// <param name="second">秒数</param>
		/// <param name="format">MM:SS の部分を指定</param>
		public static string ConvertTimeFormatToMMSS(float second, string format = "{0:D2}:{1:D2}")
		{
			// Only the minute and second components are used, so whole hours drop out: 3725
			// seconds gives 02:05.
			var time = TimeSpan.FromSeconds(second);

			return string.Format(format, time.Minutes, time.Seconds);
		}
		
		/// <summary>
		/// 秒数を 00h00m の形式でフォーマットした文字列に変換
		/// </summary>
		/// <param name="second">秒数</param>
		public static string ConvertRemainTime(this long second)
		{
			var time = TimeSpan.FromSeconds(second);
			// Only the largest nonzero unit is shown: 90000 seconds is one day and one hour, so
			// the day template gets 1. Under a minute, the minute template gets 0.
			if (time.Days > 0)
			{
				string result = SingletonBehaviour<ExternalTextController>.Instance.GetText("remain_time_format_day");
				return string.Format(result, time.Days);
			}
			else if (time.Hours > 0)
			{
				string result = SingletonBehaviour<ExternalTextController>.Instance.GetText("remain_time_format_hour");
				return string.Format(result, time.Hours);
			}
			else
			{
				string result = SingletonBehaviour<ExternalTextController>.Instance.GetText("remain_time_format_minute");
				return string.Format(result, time.Minutes);
			}
		}

		/// <summary>
		/// 終了日付文字列成形
		/// </summary>
		/// <param name="endDate">フォーマットしたい終了日付</param>
		/// <param name="formatDate">無期限でないときに使うformat (nullのとき既定値)</param>
		/// <param name="formatUnlimited">無期限時に使うformat (nullのとき既定値)</param>
		/// <returns>成形された終了日付</returns>
		public static string FormatEndDate(DateTime endDate, string formatDate = null, string formatUnlimited = null)
		{
			// Any end date in year 9999 or later is treated as having no end.
			if (endDate.Year >= 9999)
			{
				if (string.IsNullOrEmpty(formatUnlimited))
				{
					formatUnlimited = "<color=#2AA8A8FF>{0}</color>";
				}
				return string.Format(formatUnlimited, SingletonBehaviour<ExternalTextController>.Instance.GetText("unlimited_term"));
			}
			else
			{
				if (string.IsNullOrEmpty(formatDate))
				{
					formatDate = "<color=#2AA8A8FF>{0}</color><size=16> まで</size>";
				}
				// In this custom format the slash and colon are the current culture's date and
				// time separators.
				return string.Format(formatDate, endDate.ToString("yy/MM/dd HH:mm"));
			}
		}

		/// <summary>
		/// ガチャ終了日
		/// </summary>
		public static string FormatEndDate_Gacha(DateTime endDate)
		{
			return endDate.ToString("yy/MM/dd");
		}

		/// <summary>
		/// ガチャ終了時間の成形
		/// </summary>
		public static string FormatEndTime_Gacha(DateTime endDate)
		{
			return $"{endDate.ToString("HH:mm")}<size=10> </size>まで";
		}

		/// <summary>
		/// 秒数を時間に成形して返します
		/// 1時間未満: "59分前" or "59分"
		/// 1時間以上: "23時間前" or "23時間"
		/// 1日以上:   "23日前" or "23日"
		/// </summary>
		/// <param name="seconds">秒数</param>
		/// <param name="ago">After/Agoを返してくるようにする場合は True</param>
		/// <returns>秒数に応じて成形された時間文字列</returns>
		public static string FormatSeconds(int seconds, bool ago = false)
		{
			var result = string.Empty;

			var ts = TimeSpan.FromSeconds(seconds);
			if (ts.Days > 0)
			{
				result = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("format_hours_day"), ts.Days);
			}
			else if (ts.Hours > 0)
			{
				result = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("format_hours_hour"), ts.Hours);
			}
			else
			{
				result = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("format_hours_minute"), ts.Minutes);
			}

			// With ago set, the unit text is wrapped once more in the ago template.
			if (ago)
			{
				return string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("format_hours_ago"), result);
			}
			else
			{
				return result;
			}
		}

		/// <summary>
		/// 残り時間（秒）をhh:mmのTimeFormatに変換
		/// uGUIで描画できるTimeFormatまで変換する
		/// 9自動回復時、NotificationToast
		/// </summary>
		/// <param name="seconds">秒数（残り秒数）</param>
		/// <returns>秒数に応じて成形された時間文字列</returns>
		public static string FormatRemainingSeconds(int seconds)
		{
			// Hours are capped at 99 while minutes still come from the real remainder: 370000
			// seconds is 102 hours 46 minutes and prints 99:46.
			int h = Math.Min(99, seconds / 3600);						//hhは23:59番組情報に限らず溢れる前提で99で止める
			int m = Math.Min(59, (seconds % 3600) / 60);	//余った残り秒数によって再計算

			return string.Format("{0:00}:{1:00}", h, m);
		}

		/// <summary>
		/// 秒数を時間表示に変換します
		/// uGUIで描画できる時間表示まで変換する
		/// 変換例）
		/// 359秒→0時間5分
		/// 7200秒→2時間0分
		/// </summary>
		/// <param name="seconds">秒数</param>
		public static string FormatSeconds(int seconds)
		{
			var result = string.Empty;
			// Zero parts are left out, so 7200 seconds gives only the hour text and anything under
			// 60 seconds gives an empty string.
			int h = Math.Min(99, seconds / 3600);					//hhは23:59番組情報に限らず溢れる前提で99で止める
			int m = Math.Min(59, (seconds % 3600) / 60);	//余った残り秒数によって再計算

			var timeSpan = TimeSpan.FromSeconds(seconds);
			var exText = SingletonBehaviour<ExternalTextController>.Instance;

			//時間　0時間は表示させない
			if (h >= 1)
			{
				result = result + string.Format(exText.GetText("format_hours_hour"), h);
			}
			//分
			if (m > 0)
			{
				result = result + string.Format(exText.GetText("format_hours_minute"), m);
			}

			return result;
		}

		/// <summary>
		/// Sring.Replaceだと名前が入れ替わってしまうので専用のメソッドにしています
		/// ここには違法なユーザ名が飛んできて、他のプレイヤーから見えてしまうケースが発生することに留意することが必要です
		/// </summary>
		/// <param name="targetStr">違法なユーザ名が入ることがある文字列</param>
		/// <returns>置換された文字列</returns>
		public static string ReplaceUserName(this string targetStr)
		{
			// Without player data the text is returned unchanged.
			if (SingletonBehaviour<ContentsDataManager>.Instance.playerData == null) { return targetStr; }

			// Splitting on '#' and dropping the separators next to a name key turns "Hi
			// #nickname#!" into Hi, the nickname and ! with no '#' left. By contrast "a#b", which
			// holds no key, is rejoined as "a#b".
			var split = targetStr.Split('#');
			var str = new StringBuilder();
			var prevIsName = true; // the first segment has no preceding '#'
			foreach (string s in split)
			{
				var isName = s == "first_name" || s == "last_name" || s == "nickname";
				if (!prevIsName && !isName) { str.Append('#'); }
				prevIsName = isName;
				if (s == "first_name")
				{
					str.Append(SingletonBehaviour<ContentsDataManager>.Instance.playerData.first_name);
				}
				else if (s == "last_name")
				{
					str.Append(SingletonBehaviour<ContentsDataManager>.Instance.playerData.last_name);
				}
				else if (s == "nickname")
				{
					str.Append(SingletonBehaviour<ContentsDataManager>.Instance.playerData.nickname);
				}
				else
				{
					str.Append(s);
				}
			}
			return str.ToString();
		}

		/// <summary>
		/// 文字列をbollにパースする
		/// </summary>
		/// <param name="str">"true", "True", "TRUE", "1" などの文字列</param>
		/// <returns></returns>
		public static bool ToBool(string str)
		{
			// Null gives false, and only exactly 1 or true in any letter case gives true, so
			// values like yes or padded text give false.
			if (str == null)
			{
				return false;
			}

			if (str == "1")
			{
				return true;
			}
            else if (str.ToLower() == "true")
			{
                return true;
			}

			return false;
		}

		/// <summary> 
		/// 数値をカンマ区切りで表示に変換する 
		/// </summary> 
		/// <param name="number">カンマ区切りに変換する数値</param> 
		/// <returns>カンマ区切りにされた数値</returns> 
		public static string CreateCommaSeparatedNumber(this int number)
		{
			// Below 1000 in magnitude the number is printed plainly; otherwise the #,0 format
			// inserts the current culture's group separator.
			var num = Math.Abs(number);

			if (num < 1000)
			{
				return number.ToString();
			}
			return string.Format("{0:#,0}", number);
		}

		public static string CreateCommaSeparatedNumber(string number)
		{
			// Digit strings shorter than 4 come back unchanged. Longer ones are cut from the left,
			// with a first group as long as the length mod 3 (or 3), so 1234567 becomes 1, 234 and
			// 567 joined by commas.
			if (number == null || number.Length < 4) { return number; }

			var sb = new StringBuilder();
			while (number.Length > 0)
			{
				int splitNum = number.Length % 3 == 0 ? 3 : number.Length % 3;
				sb.Append(number.Substring(0, splitNum));
				number = number.Remove(0, splitNum);
				if (number != null && number.Length > 0) { sb.Append(","); }
			}
			return sb.ToString();
		}
		
		/// <summary>
		/// クエリストリングをDictionaryに変換します
		/// </summary>
		/// <param name="queryString">クエリストリングです</param>
		public static IDictionary<string, object> QueryToDictionary(this string queryString)
		{
			// Every '?' is removed, pairs without '=' are skipped, and a repeated key keeps its
			// last value. Any text after a second '=' is dropped, and values stay undecoded
			// strings.
			var q = queryString.Replace("?", string.Empty);
			var queries = q.Split('&');
			var result = new Dictionary<string, object>();
			foreach (var query in queries)
			{
				var parts = query.Split('=');
				if (parts.Length < 2) { continue; }
				result[parts[0]] = parts[1];
			}
			return result;
		}

		/// <summary>
		/// 秒数を00:00形式の文字列に変換
		/// </summary>
		/// <param name="seconds">秒</param>
		public static string ConvertRemainSeconds(this int seconds)
		{
			// Days are shown alone once one day is reached; below that, hours and two-digit
			// minutes are shown, so 3900 seconds gives 1 hour 05 minutes.
			var ts = TimeSpan.FromSeconds(seconds);
			if (ts.Days > 0)
			{
				return string.Format("{0:D}日", ts.Days);
			}
			else
			{
				return string.Format("{0:D}時間{1:D2}分", ts.Hours, ts.Minutes);
			}
		}

		/// <summary>
		/// Uses 1024-based steps with one decimal place: 1536 gives 1.5KB, and anything under 1024
		/// is shown as a plain byte count.
		/// </summary>
		public static string FormatBytes(long size)
		{
			var unitStr = size.ToString() + "byte";

			if (size >= 1024 * 1024 * 1024)
			{
				unitStr = ((float)size / (float)(1024 * 1024 * 1024)).ToString("F1") + "GB";
			}
			else if (size >= 1024 * 1024)
			{
				unitStr = ((float)size / (float)(1024 * 1024)).ToString("F1") + "MB";
			}
			else if (size >= 1024)
			{
				unitStr = ((float)size / (float)1024).ToString("F1") + "KB";
			}
			return unitStr;
		}

		/// <summary>
		/// stringをList tに変換する
		/// 現在はパースできる型がint32のみ
		/// うまく値が入らなかった場合listの中身はempty listになることを注意
		/// </summary>
		/// <typeparam name="T">変換後の型</typeparam>
		/// <param name="sourceString">変換前の文字列</param>
		/// <param name="splitCharacter">区切り文字</param>
		/// <returns></returns>
		public static List<T> ConvertToListFromString<T>(string sourceString, char splitCharacter)
		{
			// Null or empty input, or a whitespace separator, yields an empty list. Only int is
			// handled, so any other T also yields an empty list. Unparsable items are skipped, so
			// 1,x,3 gives 1 and 3.
			if (string.IsNullOrEmpty(sourceString) || char.IsWhiteSpace(splitCharacter)) { return new List<T>(); }

			var list = new List<T>();
			var rawData = sourceString.Split(splitCharacter);

			foreach (var s in rawData)
			{
				//パースを持ってT型を判定（int型でTryparse）
				if (typeof(T) == typeof(int))
				{
					var number = 0;
					if (int.TryParse(s, out number))
					{
						list.Add((T)(object)number);
					}
				}
			}
			return list;
		}
		
		/// <summary>
		/// 文字列を Color に変換する拡張メソッド
		/// </summary>
		/// <param name="colorCode">カラーコードの文字列です</param>
		public static Color ToColor(this string colorCode)
		{
			Color color = default(Color);
			// A failed parse is only logged as a warning; no exception is thrown.
			if (!ColorUtility.TryParseHtmlString(colorCode, out color))
			{
				Debug.LogWarning("Unknown color code... " + colorCode);
			}
			return color;
		}
		
		/// <summary>
		/// Descriptionアトリビュートに指定された文字列を返す
		/// </summary>
		/// <returns>Descriptionアトリビュートの文字列</returns>
		public static string GetEnumDescription(this Enum value)
		{
			// The enum value's name finds its field by reflection, and without a Description
			// attribute that name is returned.
			var field = value.GetType().GetField(value.ToString());
			var attribute = Attribute.GetCustomAttribute(field, typeof(System.ComponentModel.DescriptionAttribute)) as System.ComponentModel.DescriptionAttribute;

			if (attribute != null)
			{
				return attribute.Description;
			}
			else
			{
				return value.ToString();
			}
		}
		/// <summary>
		/// バージョン番号を数値化する
		/// .で区切られたバージョン番号をascii順に3桁ずつ表示する
		/// {0:D3}
		/// 0000.10 ⇒ 0000-10-000  ⇒ 000010000
		/// 1.2.25  ⇒ 001-002-025  ⇒ 001002025
		/// 1.02    ⇒ 1-02-000    ⇒ 001002000
		/// 2       ⇒ 2-000-000   ⇒ 002000000
		/// </summary>
		/// <returns>ToIntSeparateVersion.</returns>
		public static int ToIntSeparateVersion(this string versionString)
		{
			// Parts are padded to three with 0, and each unparsable part counts as 0. Each part is
			// written with at least three digits before the whole is parsed as an int, so 3.1
			// gives 003001000, which is 3001000.
			var str = versionString.Split('.');
			var list = new List<string>(str);
			//マイナーバージョンまではチェック
			for (var i = list.Count; i < 3; i++)
			{
				list.Add("0");
			}
			var intversion = string.Empty;
			foreach (var strversion in list)
			{
				int intvcode;
				if (!int.TryParse(strversion, out intvcode))
				{
					intvcode = 0;
				}
				intversion += string.Format("{0:D3}", intvcode);
			}
			var ret = int.Parse(intversion);
			return ret;
		}

		#endregion
	}
}
