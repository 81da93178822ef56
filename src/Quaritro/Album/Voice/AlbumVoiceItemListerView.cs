/*
 * Recycling scroll list of AlbumVoiceItemController cells for AlbumVoiceDto entries; cells need no
 * extra setup on creation.
 */
using RALDATOR;
using RALDATOR.UI;

namespace Quaritro.Album.Voice
{
  public class AlbumVoiceItemListerView : RecycleScrollItemLister<AlbumVoiceItemController, AlbumVoiceDto>
  {
    protected override void OnCreateCell(AlbumVoiceItemController cell)
    {
    }
  }
}
