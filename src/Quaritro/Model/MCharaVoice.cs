namespace Quaritro.Model
{
	// *** 警告: このファイルの内容は単純なプロパティこら生成され、上書きの可能性があり ***

	/// <summary>
	/// m_chara_voiceデータ取得用クラス
	/// </summary>
	public class MCharaVoice
	{
		/// <summary>
		/// 属性名:m_chara_voice_id
		/// 説明:M_CHARA_VOICE ID
		/// </summary>
		public int m_chara_voice_id{ get; set; }
		/// <summary>
		/// 属性名:m_chara_id
		/// 説明:M_CHARA ID
		/// </summary>
		public int m_chara_id{ get; set; }
		/// <summary>
		/// 属性名:m_voice_id
		/// 説明:M_voice ID
		/// </summary>
		public int m_voice_id{ get; set; }

		/// <summary>
		/// Not cached; every access runs a repository lookup.
		/// </summary>
		public MChara MChara
		{
			get { return MasterDataRepository.chara.FindOne(m_chara_id); }
		}

		/// <summary>
		/// The result type comes from the Chara namespace, not from Model.
		/// </summary>
		public Chara.MVoice MVoice
		{
			get { return MasterDataRepository.voice.FindOne(m_voice_id); }
		}
	}
}
