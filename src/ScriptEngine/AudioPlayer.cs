using System.Linq;
using UnityEngine;

namespace ScriptEngine
{
	/// <summary>
	/// One sound channel of the story (the voice one is read for Live2D lip sync): the name of
	/// the sound it plays and the wave data of its AudioSource.
	/// </summary>
	public class AudioPlayer
	{
		public string soundName;

		public AudioSource Source {get; set;}

		private float _PeakWave = 1f;

		public bool CanGetWaveData() {
			return Source != null && Source.isPlaying;
		}

		/// <summary>
		/// Mean absolute amplitude of the last 256 samples of channel 0; also keeps their peak.
		/// </summary>
		public float GetWaveData() {
			float[] waves = new float[256];
			Source.GetOutputData(waves, 0);
			_PeakWave = Mathf.Abs(waves.Max());
			return waves.Sum(w => Mathf.Abs(w)) / waves.Length;
		}

		public float GetPeakWaveData() {
			return _PeakWave;
		}
	}
}
