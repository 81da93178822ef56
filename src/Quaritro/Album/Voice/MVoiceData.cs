/*
 * Row shape for voices read by MVoiceDataGetDao. A voice with no condition row gets condition_type
 * Default and a null condition_value.
 */
namespace Quaritro.Album.Voice
{
  public class MVoiceData
  {
    public int m_chara_id { get; set; }

    public int m_voice_id { get; set; }

    public string title { get; set; }

    public string comment { get; set; }

    public string condirion_description { get; set; }

    public string voice_file_name { get; set; }

    public VoiceConditionType condition_type { get; set; }

    public int? condition_value { get; set; }

    public string motion_file_name { get; set; }
  }
}
