/*
 * Supplies the endpoint path and the dummy JSON file name for the album voice list request.
 */
namespace Quaritro.Album.Voice
{
  public class AlbumVoiceListApi : AbstractApi
  {
    public override string ApiName
    {
      get
      {
        return "album/list/voice";
      }
    }

    public override string DummyJsonFileName
    {
      get
      {
        return "album_list_voice_api";
      }
    }
  }
}
