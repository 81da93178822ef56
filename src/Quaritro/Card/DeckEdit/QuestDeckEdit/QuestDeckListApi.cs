/*
 * Requests the deck list. Each read of PostParameter sets deck_category to quest on the base
 * dictionary before returning it.
 */
using System.Collections.Generic;

namespace Quaritro.Card.DeckEdit.QuestDeckEdit
{
    public class QuestDeckListApi : AbstractApi
    {
        public override string ApiName => "deck/list";

        public override Dictionary<string, object> PostParameter
        {
            get
            {
                Dictionary<string, object> param = base.PostParameter;
                param["deck_category"] = DeckCategory.quest.ToString();
                return param;
            }
        }

    }
}
