namespace Quaritro.Card.DeckEdit
{
    /// <summary>
    /// おすすめデッキフォルダの登録のレスポンス
    /// </summary>
    public class DeckSetDefaultDto : BaseDto
    {
    }
}
