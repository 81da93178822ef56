/*
 * Holds the quest deck list response: each deck with its slots, the default and active deck
 * numbers, and the characters' intimacy data.
 */
using System.Collections.Generic;

namespace Quaritro.Card.DeckEdit.QuestDeckEdit
{
    public class QuestDeckListDto : BaseDto
    {
        public string default_quest_deck_number { get; set; }
        public string active_quest_deck_number { get; set; }
        public List<QuestDeckDto> deck_list { get; set; }
        public List<CharaIntimacy> chara_intimacy_list { get; set; }

        public class CharaIntimacy
        {
            public int m_chara_id { get; set; }
            public Intimacy intimacy { get; set; }
            public IntimacyExp intimacy_exp { get; set; }

            public class Intimacy
            {
                public int current { get; set; }
                public int max { get; set; }
            }

            public class IntimacyExp
            {
                public int current { get; set; }
                public int progress { get; set; }
                public int max { get; set; }
            }
        }
    }

    public class QuestDeckDto
    {
        public string deck_number { get; set; }
        public string deck_name { get; set; }
        public string deck_category { get; set; }
        public List<CardSummaryDto> card_list { get; set; }
        /// <summary>
        /// QuestDeckEditController copies this in from chara_intimacy_list.
        /// </summary>
        public List<QuestDeckListDto.CharaIntimacy> CharaIntimacyList { get; set; }
        /// <summary>
        /// These flags are set on the client. MainFlag is set when deck_number equals
        /// default_quest_deck_number, and QuestPlayingFlag when it equals active_quest_deck_number.
        /// </summary>
        public bool MainFlag { get; set; }
        public bool QuestPlayingFlag { get; set; }
    }
}
