/*
 * Passes the given character id straight to the base constructor and adds nothing else.
 */
using Quaritro.CharaDetail;

namespace Quaritro.Album
{
    public class AlbumListApi : CharaDetailApi
    {
        public AlbumListApi(int mCharaId) : base(mCharaId)
        {

        }
    }
}
