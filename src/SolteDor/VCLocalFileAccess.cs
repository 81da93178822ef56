using System.Collections.Generic;
using System.IO;

namespace SolteDor
{
	/// <summary>
	/// 端末内ファイルの読み込みと削除。
	/// </summary>
	public static class VCLocalFileAccess
	{
		/// <summary>ファイルの中身。無ければ null。</summary>
		public static byte[] Read(string path)
		{
			return File.Exists(path) ? File.ReadAllBytes(path) : null;
		}

		/// <summary>1 フレームずつ読み進め、最後の Current がファイルの中身 (無ければ null)。</summary>
		public static IEnumerator<byte[]> ReadAsync(string path)
		{
			if (!File.Exists(path))
			{
				// A missing file yields a single null, so callers can take the last Current in
				// either case.
				yield return null;
				yield break;
			}
			var read = File.ReadAllBytesAsync(path);
			while (!read.IsCompleted)
			{
				yield return null;
			}
			// A failed or cancelled read gives null rather than throwing.
			yield return read.IsCompletedSuccessfully ? read.Result : null;
		}

		/// <summary>ファイルまたはフォルダ (中身ごと) を削除し、消せたかを返す。</summary>
		public static bool Delete(string path)
		{
			try
			{
				// A directory is checked first. A path that exists as neither returns false
				// without throwing.
				if (Directory.Exists(path)) Directory.Delete(path, true);
				else if (File.Exists(path)) File.Delete(path);
				else return false;
				return true;
			}
			catch (System.Exception e) when (e is IOException || e is System.UnauthorizedAccessException)
			{
				return false;
			}
		}
	}
}
