using System.Collections.Generic;

namespace ScriptEngine
{
	/// <summary>
	/// The engine's settings for the story being played: where its files are kept locally and
	/// the Live2D lip-sync sizes. One instance is shared; ForceNewInstance starts a fresh one.
	/// </summary>
	public class Config
	{
		public enum DisplayFitCode {
			WIDTH
		}

		private static Config _Instance;
		public static Config Instance {
			get {
				if (_Instance == null) {
					_Instance = new Config();
				}
				return _Instance;
			}
		}

		public static Config ForceNewInstance() {
			_Instance = new Config();
			return _Instance;
		}

		public string ScenarioId {get; set;}
		public string FirstName {get; set;}
		public string LastName {get; set;}

		public string TempDir {get; set;}
		public string TempAudioDir {get; set;}

		public string LocalDirRoot {get; set;}
		public string LocalDirScript {get; set;}
		public string LocalDirImage {get; set;}
		public string LocalDirAudio {get; set;}
		public string LocalDirBgm {get; set;}
		public string LocalDirSe {get; set;}
		public string LocalDirVoice {get; set;}
		public string LocalDirLive2DRoot {get; set;}
		public string LocalDirMovie {get; set;}

		/// <summary>
		/// 1 while the story's files are being fetched before playback, else 0.
		/// </summary>
		public int PreLoadFlag {get; set;}

		/// <summary>
		/// Lip-sync size by Live2D model or body motion name.
		/// </summary>
		public Dictionary<string, float> Live2DLipsyncSizes {get; set;}
	}
}
