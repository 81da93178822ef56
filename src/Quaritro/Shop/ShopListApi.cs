namespace Quaritro.Shop
{
    /// <summary>
    /// ショップ一覧のAPI通信用クラス
    /// </summary>
    public class ShopListApi : AbstractApi
    {
        /// <summary>
        /// API名
        /// </summary>
        public override string ApiName => "shop/list";

        /// <summary>
        /// サンプルJson.
        /// </summary>
        public override string DummyJsonFileName => base.DummyJsonFileName;
    }
}
