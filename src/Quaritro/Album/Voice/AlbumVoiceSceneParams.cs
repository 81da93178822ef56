/*
 * Carries the character id and the cache-refresh flag that the voice album scene reads on entry;
 * both are fixed at construction.
 */
namespace Quaritro.Album.Voice
{
  public class AlbumVoiceSceneParams
  {
    public AlbumVoiceSceneParams(int m_chara_id_, bool is_update_cache_)
    {
      this.m_chara_id = m_chara_id_;
      this.is_update_cache = is_update_cache_;
    }

    public int m_chara_id { get; private set; }

    public bool is_update_cache { get; private set; }
  }
}
