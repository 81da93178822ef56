namespace Quaritro.Adjust
{
    /// <summary>
    /// Asks the server for the analytics token of a completed purchase, given its store product id.
    /// </summary>
    public class AdjustTokenApi : AbstractApi
    {
        public AdjustTokenApi(string productId)
        {
            PostParameter.Add("product_id", productId);
        }

        public override string ApiName
        {
            get
            {
                return "adjust/token";
            }
        }
    }

    /// <summary>
    /// Holds the token and price to report for the purchase.
    /// </summary>
    public class AdjustTokenDto : BaseDto
    {
        public PurchaseTokenDto purchase_token_info { get; set; }
    }
}
