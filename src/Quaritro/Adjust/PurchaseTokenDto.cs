/*
 * Plain data holder for a token string, an integer price and an event name.
 */
namespace Quaritro.Adjust
{
    public class PurchaseTokenDto
    {
        public string adjust_token { get; set; }
        public int price { get; set; }
        public string event_name { get; set; }

    }
}
