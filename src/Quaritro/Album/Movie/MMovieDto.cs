using Quaritro;
using Quaritro.Model;

namespace Quaritro.Album.Movie
{
    /// <summary>
    /// Exposes the movie title as the bonus item's display name required by IBonusData.
    /// </summary>
    public class MMovieDto : IBonusData
    {
        public int m_movie_id;
        public string title;
        public string movie_file_name;
        public bool local_file_flag;

        public string Name
        {
            get
            {
                return title;
            }
        }
    }

}
