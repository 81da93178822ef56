using System.IO;

namespace ScriptEngine
{
	/// <summary>
	/// Keeps downloaded files under the story's temporary audio directory.
	/// </summary>
	public class DownloadClient
	{
		private static DownloadClient _Instance;

		public static DownloadClient Singleton() {
			if (_Instance == null) {
				_Instance = new DownloadClient();
			}
			return _Instance;
		}

		public string GetPath(string name) {
			// A null TempAudioDir leaves the bare name, which is then relative to the working
			// directory.
			return Path.Combine(Config.Instance.TempAudioDir ?? "", name);
		}

		public void Save(string name, byte[] bytes) {
			string path = GetPath(name);
			string dir = Path.GetDirectoryName(path);
			// A bare name has no directory part, so nothing is created for it.
			if (!string.IsNullOrEmpty(dir)) {
				Directory.CreateDirectory(dir);
			}
			File.WriteAllBytes(path, bytes);
		}
	}
}
