namespace Ayaoi.Model
{
	/// <summary>	
	/// 属性名:m_chara_voice_condition_id
	/// 説明:M_CHARA_VOICE_CONDITION id
	/// 属性名:m_chara_voice_id
	/// 説明:m_chara_ IDよりの贞
	/// 属性名:condition_type
	/// 説明:タイプ
	/// 属性名:condition_value
	/// 説明:地点
	/// 属性名:description
	/// 説明:説明
	/// </summary> 
	public class MCharaVoiceCondition
	{
		/// <summary>
		/// This type is in the Ayaoi.Model namespace, not Quaritro.Model, so callers need that
		/// namespace.
		/// </summary>
		public int m_chara_voice_condition_id{ get; set; }
		public int m_chara_voice_id{ get; set; }
		public string condition_type{ get; set; }
		public string condition_value{ get; set; }
		public string description{ get; set; }
	}
}
