/*
 * Holds the quest info response that the deck select screen reads: the player's decks, quest play
 * info and support item info. A null support_item_info turns support item slots off there.
 * ExpInfoDto carries four integer values for experience before and after a change.
 */
using System;
using Quaritro.Card;
using Quaritro.Card.DeckEdit.QuestDeckEdit;
using Quaritro.Common;
using Quaritro.Quest;

[Serializable]
[PreserveKeywords]
public class QuestInfoDto
{
    /// <summary>
    /// 現在保持しているデッキリスト
    /// </summary>
    [PreserveKeywords]
    public QuestDeckListDto deck_info;

    /// <summary>
    /// クエスト情報
    /// </summary>
    [PreserveKeywords]
    public QuestPlayInfo quest_info;

    /// <summary>
    /// 補助アイテム情報
    /// </summary>
    [PreserveKeywords]
    public SupportItemInfoDto support_item_info;
}

public class ExpInfoDto
{
    public int before { get; set; }
    public int add { get; set; }
    public int before_progress { get; set; }
    public int after_progress { get; set; }
}
