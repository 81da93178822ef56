using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ScriptEngine
{
	/// <summary>
	/// Plays the loaded story page by page: a page is one text of the story, in order. A tap
	/// goes to the next page; auto mode goes on by itself; after the last page the story ends
	/// and Engine2Site.OnEndScript is called, or OnSkipScript when it was skipped.
	/// </summary>
	public class StoryHandler : DelegateSite2Engine
	{
		private static StoryHandler _Instance;

		public static StoryHandler Singleton() {
			if (_Instance == null) {
				_Instance = new StoryHandler();
			}
			return _Instance;
		}

		private DelegateEngine2Site _Engine2Site = new DelegateEngine2Site();
		public DelegateEngine2Site Engine2Site {
			get { return _Engine2Site; }
		}

		private TextProgress _Progress = new TextProgress(TextSpeed.MANUAL_NORMAL);
		public TextProgress Progress {
			get { return _Progress; }
		}

		private AudioPlayer _AudioPlayerVoice = new AudioPlayer();
		public AudioPlayer AudioPlayerVoice {
			get { return _AudioPlayerVoice; }
		}

		public StoryBody Story {get; private set;}
		public ArticleText CurrentText {get; private set;}
		public FinishSetting Finishing {get; private set;}

		public bool IsPlaying {get; private set;}

		public bool Bgm {get; private set;}
		public bool Se {get; private set;}
		public bool Voice {get; private set;}
		public bool Vibration {get; private set;}

		private List<ArticleText> _Pages = new List<ArticleText>();
		private int _PageIndex;
		private float _Waited;

		private StoryHandler() {
			Bgm = Se = Voice = Vibration = true;
		}

		/// <summary>
		/// Takes the settings (a JSON object: scenario_id, first_name, last_name, temp_dir,
		/// temp_audio_dir, local_dir_*, pre_load_flag) into Config.Instance, reads the scenario
		/// LocalDirScript + scenario_id + ".xml" and shows its first page.
		/// </summary>
		public void Load(string json) {
			Dictionary<string, object> d = SolteDor.MiniJson.Deserialize(json) as Dictionary<string, object>;
			if (d == null) {
				Log.Singleton().Error = "StoryHandler.Load(): settings are not a JSON object";
				return;
			}
			Config c = Config.Instance;
			c.ScenarioId = Unit.StringParse(d, "scenario_id");
			c.FirstName = Unit.StringParse(d, "first_name");
			c.LastName = Unit.StringParse(d, "last_name");
			c.TempDir = Unit.StringParse(d, "temp_dir");
			c.TempAudioDir = Unit.StringParse(d, "temp_audio_dir");
			c.LocalDirRoot = Unit.StringParse(d, "local_dir_root");
			c.LocalDirScript = Unit.StringParse(d, "local_dir_script");
			c.LocalDirImage = Unit.StringParse(d, "local_dir_image");
			c.LocalDirAudio = Unit.StringParse(d, "local_dir_audio");
			c.LocalDirBgm = Unit.StringParse(d, "local_dir_bgm");
			c.LocalDirSe = Unit.StringParse(d, "local_dir_se");
			c.LocalDirVoice = Unit.StringParse(d, "local_dir_voice");
			c.LocalDirLive2DRoot = Unit.StringParse(d, "local_dir_live2d_root");
			c.LocalDirMovie = Unit.StringParse(d, "local_dir_movie");
			c.PreLoadFlag = Unit.IntParse(d, "pre_load_flag");

			byte[] bytes = null;
			string path = c.LocalDirScript + c.ScenarioId + ".xml";
			try {
				bytes = File.ReadAllBytes(path);
			} catch (Exception e) {
				Log.Singleton().Error = "StoryHandler.Load(): path=" + path + " err=" + e.Message;
			}
			Story = new Loader(null, c).Load(bytes) ?? new StoryBody();

			ResourceManager rm = new ResourceManager();
			foreach (string dir in new string[] { c.LocalDirImage, c.LocalDirBgm, c.LocalDirSe, c.LocalDirVoice, c.LocalDirAudio, c.LocalDirMovie }) {
				if (!string.IsNullOrEmpty(dir)) {
					rm.AddResource(new ResourceManager.StandardDirectory(dir));
				}
			}
			if (_Engine2Site.OnPrepareAudioResources != null) {
				_Engine2Site.OnPrepareAudioResources(new List<ResourceManager>() { rm });
			}

			_Pages.Clear();
			foreach (Sheet sheet in Story.Sheets) {
				CollectPages(sheet);
			}
			IsPlaying = true;
			_PageIndex = -1;
			ShowPage(0);

			if (_Engine2Site.OnAfterLoadScript != null) {
				_Engine2Site.OnAfterLoadScript(c);
			}
		}

		private void CollectPages(Unit unit) {
			ArticleText text = unit as ArticleText;
			if (text != null) {
				_Pages.Add(text);
			}
			foreach (Unit u in unit.Units) {
				CollectPages(u);
			}
		}

		private void ShowPage(int index) {
			_PageIndex = index;
			_Waited = 0f;
			CurrentText = index < _Pages.Count ? _Pages[index] : null;
			_AudioPlayerVoice.soundName = CurrentText == null || string.IsNullOrEmpty(CurrentText.Voice)
				? null : Path.GetFileNameWithoutExtension(CurrentText.Voice);
		}

		/// <summary>
		/// Goes to the next page, or ends the story after the last one.
		/// </summary>
		private void Next() {
			if (!IsPlaying) {
				return;
			}
			if (_PageIndex + 1 >= _Pages.Count) {
				End(_Engine2Site.OnEndScript);
				return;
			}
			ShowPage(_PageIndex + 1);
			if (_Engine2Site.OnShowForward != null) {
				_Engine2Site.OnShowForward(_Progress);
			}
		}

		private void End(ConfigHandler handler) {
			if (!IsPlaying) {
				return;
			}
			IsPlaying = false;
			if (handler != null) {
				handler(Config.Instance);
			}
		}

		/// <summary>
		/// Called every frame: in auto mode the page goes on after its voice time or the auto
		/// wait (TextBoxConfig.WaitAutoNormal, in tenths of a second), whichever is longer.
		/// </summary>
		public void Update(float deltaTime) {
			if (!IsPlaying || !_Progress.IsAutoForward()) {
				return;
			}
			_Waited += deltaTime;
			float wait = Site.TextBoxConfig.Instance.WaitAutoNormal / 10f;
			if (CurrentText != null) {
				wait = Mathf.Max(wait, CurrentText.VoiceTime);
			}
			if (_Waited >= wait) {
				Next();
			}
		}

		public void ChangeAuto2Manual() {
			_Progress = new TextProgress(TextSpeed.MANUAL_NORMAL);
			if (_Engine2Site.OnShowForward != null) {
				_Engine2Site.OnShowForward(_Progress);
			}
		}

		/// <summary>
		/// Stops playing and lets go of the story.
		/// </summary>
		public void Finish() {
			IsPlaying = false;
			Story = null;
			CurrentText = null;
			_Pages.Clear();
			_PageIndex = -1;
			_AudioPlayerVoice.soundName = null;
			_Progress = new TextProgress(TextSpeed.MANUAL_NORMAL);
		}

		// DelegateSite2Engine
		public void OnPressAnywhere() {
			if (_Progress.IsAutoForward() || _Progress.IsSkip()) {
				ChangeAuto2Manual();
				return;
			}
			Next();
		}

		public void OnFastForward() {
			_Progress = new TextProgress(TextSpeed.SKIP);
			End(_Engine2Site.OnSkipScript);
		}

		public void OnAutoForward() {
			_Progress = new TextProgress(TextSpeed.AUTO_NORMAL);
			_Waited = 0f;
		}

		public void OnStopForward() {
			_Progress = new TextProgress(TextSpeed.MANUAL_NORMAL);
		}

		public void OnReceiveTextProgress(TextProgress speed) {
			if (speed == null) {
				return;
			}
			if (speed.IsSkip()) {
				OnFastForward();
				return;
			}
			_Progress = speed;
		}

		/// <summary>
		/// Goes to the first page inside the block or piece with the label, when the name is the
		/// story being played.
		/// </summary>
		public void OnLoadScript(string scriptName, int sheetNumber, string label) {
			if (!IsPlaying || Story == null || scriptName != Config.Instance.ScenarioId) {
				return;
			}
			foreach (Sheet sheet in Story.Sheets) {
				if (sheet.Number != sheetNumber) {
					continue;
				}
				ArticleText first = FindFirstText(sheet, label, false);
				if (first != null) {
					ShowPage(_Pages.IndexOf(first));
				}
			}
		}

		private ArticleText FindFirstText(Unit unit, string label, bool inside) {
			ArticleBlock block = unit as ArticleBlock;
			inside = inside || (block != null && block.Label == label);
			if (inside && unit is ArticleText) {
				return (ArticleText)unit;
			}
			foreach (Unit u in unit.Units) {
				ArticleText found = FindFirstText(u, label, inside);
				if (found != null) {
					return found;
				}
			}
			return null;
		}

		public void OnSetBgm(bool flag) {
			Bgm = flag;
		}

		public void OnSetSe(bool flag) {
			Se = flag;
		}

		public void OnSetVoice(bool flag) {
			Voice = flag;
		}

		public void OnSetVibration(bool flag) {
			Vibration = flag;
		}

		public void OnReceiveFinishSetting(FinishSetting finish) {
			Finishing = finish;
		}

		public void OnReceivePlaySetting(PlaySetting play) {
			if (play == null) {
				return;
			}
			Bgm = play.Bgm;
			Se = play.Se;
			Voice = play.Voice;
			Vibration = play.Vibration;
		}

		public void OnReceiveJumpOrder(StoryJumpType jump) {
			if (jump == StoryJumpType.END) {
				End(_Engine2Site.OnEndScript);
			}
		}

		/// <summary>
		/// Hands the pages shown so far to the callback as a JSON array.
		/// </summary>
		public void OnRequestToShowHistory(ReadyToShowHistoryHandler callback) {
			if (callback == null) {
				return;
			}
			List<object> history = new List<object>();
			for (int i = 0; i <= _PageIndex && i < _Pages.Count; i++) {
				history.Add(_Pages[i].ToHash());
			}
			callback(SolteDor.MiniJson.Serialize(history));
		}

		public void OnShownFullText() {
			if (_Engine2Site.OnShowForward != null) {
				_Engine2Site.OnShowForward(_Progress);
			}
		}

		public void OnReceiveErrorAction(ErrorActionType error) {
			if (error == ErrorActionType.RETRY) {
				ShowPage(_PageIndex);
			} else if (error == ErrorActionType.FINISH) {
				End(_Engine2Site.OnEndScript);
			}
		}
	}
}
