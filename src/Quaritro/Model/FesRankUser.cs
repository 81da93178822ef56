/*
 * Adds a fes rank and a fes point total to the listed user fields.
 */
namespace Quaritro.Model {
    public class FesRankUser : ListUserData {

        public int fes_rank { get; set; }
        public int fes_point { get; set; }
    }
}
