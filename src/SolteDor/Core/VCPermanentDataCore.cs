using UnityEngine;

namespace SolteDor.Core
{
	/// <summary>
	/// VCPermanentData の保存処理。値は IV (16 文字) + AES 暗号文 (Base64) の形で PlayerPrefs に入ります。
	/// </summary>
	public static class VCPermanentDataCore
	{
		public static void SetData(VCPermanentData.KEY key, string value)
		{
			string iv;
			var ivBytes = Crypt.IV(out iv);
			PlayerPrefs.SetString(key.ToString(), iv + Crypt.EncryptAESBase64(value ?? string.Empty, ivBytes));
			PlayerPrefs.Save();
		}

		internal static string GetData(VCPermanentData.KEY key)
		{
			string stored = PlayerPrefs.GetString(key.ToString(), string.Empty);
			// 16 文字の IV に暗号文が続いていなければ値なしとして扱う
			if (stored.Length <= 16)
			{
				return string.Empty;
			}
			return Crypt.DecryptBase64AES(stored.Substring(16), System.Text.Encoding.UTF8.GetBytes(stored.Substring(0, 16)));
		}
	}
}
