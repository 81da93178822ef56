/*
 * Reads and deletes values kept in PlayerPrefs under KEY member names; reading goes through
 * VCPermanentDataCore.GetData.
 */
using UnityEngine;

namespace SolteDor
{
	/// <summary>
	/// 端末に保持し続けるユーザー情報 (UID, インストールトークン等) の読み出しと削除。
	/// 値は KEY の名前をキーとして PlayerPrefs に暗号化して保存されます (書き込みは VCPermanentDataCore)。
	/// </summary>
	public static class VCPermanentData
	{
		/// <summary>
		/// Member names are the stored key names, so renaming one loses its saved value.
		/// </summary>
		public enum KEY
		{
			UID,
			INSTALL_TOKEN,
			PRIVATE_CODE,
			AES_KEY,
			POLICY_AGREED,
		}

		/// <summary>保存されている値。無ければ空文字。</summary>
		public static string GetData(KEY key)
		{
			return Core.VCPermanentDataCore.GetData(key);
		}

		/// <summary>値が保存されていて、かつ空でないか。</summary>
		public static bool HasKeyAndNullOrEmptyCheck(KEY key)
		{
			// An entry holding only the 16-character IV still gives false, as GetData returns
			// empty.
			return PlayerPrefs.HasKey(key.ToString()) && !string.IsNullOrEmpty(GetData(key));
		}

		/// <summary>保存されている値をすべて削除する。</summary>
		public static void DeleteAll()
		{
			foreach (KEY key in System.Enum.GetValues(typeof(KEY)))
			{
				PlayerPrefs.DeleteKey(key.ToString());
			}
			PlayerPrefs.Save();
		}
	}
}
