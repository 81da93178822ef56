using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace SolteDor
{
	/// <summary>
	/// ダウンロードの途中経過と結果。
	/// </summary>
	public class VCDownloadProgressInfo
	{
		VCDownloadResult _result;

		/// <summary>0〜1 の進捗。</summary>
		public float progress { get; private set; }

		public VCDownloadProgressInfo(float progress, VCDownloadResult result)
		{
			this.progress = progress;
			_result = result;
		}

		public VCDownloadResult GetResult()
		{
			return _result;
		}
	}

	/// <summary>
	/// URL からファイルを取得して端末に保存する。コールバックはダウンロード中に None で、
	/// 終わると成功か失敗の結果で呼ばれます。手で MoveNext されても進むよう、待ちは毎フレームの確認で行います。
	/// </summary>
	public static class VCDownloadUtility
	{
		const int TIME_OUT_SECONDS = 30;

		public static IEnumerator StartDownload(string url, string savePath, Action<VCDownloadProgressInfo> callback)
		{
			return Download(UnityWebRequest.Get(url), savePath, (info, request) => callback(info));
		}

		public static IEnumerator StartDownloadTexture2D(string url, string savePath, Action<VCDownloadProgressInfo, Texture2D> callback)
		{
			return Download(UnityWebRequest.Get(url), savePath, (info, request) =>
			{
				Texture2D texture = null;
				if (info.GetResult() == VCDownloadResult.Success)
				{
					// 2×2 is only a start size; LoadImage resizes the texture to the image.
					texture = new Texture2D(2, 2);
					texture.LoadImage(request.downloadHandler.data);
				}
				callback(info, texture);
			});
		}

		public static IEnumerator StartDownloadAudioClip(string url, string savePath, Action<VCDownloadProgressInfo, AudioClip> callback)
		{
			// The game's sounds are MP3.
			return Download(UnityWebRequestMultimedia.GetAudioClip(url, AudioType.MPEG), savePath, (info, request) =>
				callback(info, info.GetResult() == VCDownloadResult.Success ? DownloadHandlerAudioClip.GetContent(request) : null));
		}

		static IEnumerator Download(UnityWebRequest request, string savePath, Action<VCDownloadProgressInfo, UnityWebRequest> callback)
		{
			// The request is disposed after the final callback, so callbacks must take its data
			// before they return.
			using (request)
			{
				request.timeout = TIME_OUT_SECONDS;
				request.SendWebRequest();
				// While the request runs, the callback gets the progress with None once a frame.
				// One final call with progress 1 always follows.
				while (!request.isDone)
				{
					callback(new VCDownloadProgressInfo(request.downloadProgress, VCDownloadResult.None), request);
					yield return null;
				}

				var bytes = request.downloadHandler.data;
				var result = VCDownloadResult.Success;
				// A connection error whose message contains "timeout", in any case, counts as a
				// timeout. Any other non-success result is ErrorUnknown.
				if (request.result == UnityWebRequest.Result.ConnectionError)
				{
					result = (request.error ?? "").IndexOf("timeout", StringComparison.OrdinalIgnoreCase) >= 0
						? VCDownloadResult.ErrorDownloadTimeout : VCDownloadResult.ErrorDownloadConnect;
				}
				else if (request.result != UnityWebRequest.Result.Success)
				{
					result = VCDownloadResult.ErrorUnknown;
				}
				else if (!string.IsNullOrEmpty(savePath))
				{
					try
					{
						Directory.CreateDirectory(Path.GetDirectoryName(savePath));
						File.WriteAllBytes(savePath, bytes);
					}
					catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
					{
						result = VCDownloadResult.ErrorStorage;
					}
				}
				callback(new VCDownloadProgressInfo(1f, result), request);
			}
		}
	}
}
