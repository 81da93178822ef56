using System.Collections;
using System.Collections.Generic;

namespace SolteDor
{
	/// <summary>
	/// 端末情報の付加と更新。値は VCPlugin から取得します。
	/// </summary>
	public static class VCDeviceCheck
	{
		/// <summary>送信パラメータに端末情報を加えて返す (null なら新しく作る)。</summary>
		public static Dictionary<string, object> AddDeviceInfo(Dictionary<string, object> postData)
		{
			// The passed dictionary itself is changed and returned, and existing keys of these
			// names are overwritten.
			if (postData == null)
			{
				postData = new Dictionary<string, object>();
			}
			postData["model"] = VCPlugin.GetModel();
			postData["os_version"] = VCPlugin.GetOSVersion();
			postData["network_carrier"] = VCPlugin.GetNetworkCarrier();
			postData["time_zone"] = VCPlugin.GetTimeZone();
			return postData;
		}

		/// <summary>VCPlugin が保持している端末情報を取り直す。</summary>
		public static IEnumerator StartUpdate()
		{
			VCPlugin.GetModel(true);
			VCPlugin.GetOSVersion(true);
			VCPlugin.GetNetworkCarrier(true);
			VCPlugin.GetTimeZone(true);
			// One frame passes between refreshing the device fields and refreshing the screen
			// size.
			yield return null;
			VCPlugin.GetScreenWidth(true);
			VCPlugin.GetScreenHeight(true);
		}
	}
}
