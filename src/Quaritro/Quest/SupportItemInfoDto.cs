namespace Quaritro.Quest
{
    /// <summary>
    /// 補助アイテム情報 (旧形式の QuestInfoDto が持つ型)。
    /// </summary>
    public class SupportItemInfoDto
    {
    }
}
