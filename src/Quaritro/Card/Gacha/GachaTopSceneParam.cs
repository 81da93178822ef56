
namespace Quaritro.Card.Gacha
{
    /// <summary>
    /// ガチャトップ画面遷移時の引数
    /// </summary>
    public class GachaTopSceneParam
    {
        /// <summary>
        /// ガチャのシリーズ情報
        /// </summary>
        public GachaSeries gachaSeries { get; set; }

        /// <summary>
        /// 選択中ガチャシリーズID
        /// </summary>
        public int gachaSeriesId { get; set; }
    }
}
