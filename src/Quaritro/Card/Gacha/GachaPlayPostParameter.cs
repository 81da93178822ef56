/*
 * Request body holding only the id of the gacha to play.
 */
namespace Quaritro.Card.Gacha
{
    public class GachaPlayPostParameter
    {
        public int gacha_id { get; set; }
    }
}
