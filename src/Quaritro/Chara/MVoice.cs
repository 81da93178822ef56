/*
 * Voice master row whose character links are looked up on each access. Each lookup reads the whole
 * chara voice table and keeps the rows with this voice id.
 */
using System.Collections.Generic;
using Quaritro.Model;
using System.Linq;

namespace Quaritro.Chara
{
	public class MVoice
	{
		public int m_voice_id {
			get;
			set;
		}

		public int motion_id {
			get;
			set;
		}

		public string title {
			get;
			set;
		}

		public string comment {
			get;
			set;
		}

		public string voice_file_name {
			get;
			set;
		}

		public int display_flag {
			get;
			set;
		}

		public List<MCharaVoice> MCharaVoices {
			get {
				var cvs = MasterDataRepository.charaVoice.FindAll ();
				return cvs.Where (cv => cv.m_voice_id == m_voice_id).ToList ();
			}
		}

		public List<MChara> MCharas {
			get {
				var cvs = MCharaVoices;
				return cvs.Select (cv => cv.MChara).ToList ();
			}
		}

		public MChara Mchara{
			get{
				var cvs = MasterDataRepository.charaVoice.FindAll ();
				var mChara = cvs.FirstOrDefault (x => x.m_voice_id == m_voice_id).MChara;
				return mChara;
			}
		}

		/// <summary>
		/// Looks up voice motions by costume id and takes the first one for this voice; First
		/// throws when that costume has none.
		/// </summary>
		public string GetMotionFileName(int mCostumeId){
			var mvms = Model.MasterDataRepository.voiceMotion.Find (mCostumeId);
			return mvms.First (mvm => mvm.m_voice_id == m_voice_id).motion_file_name;
		}
	}
}
