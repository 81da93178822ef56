namespace Quaritro.Card.DeckEdit
{
    /// <summary>
    /// デッキ名編集のレスポンス
    /// </summary>
    public class DeckEditNameDto : BaseDto
    {
    }
}
