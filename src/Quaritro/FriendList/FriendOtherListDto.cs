using System.Collections.Generic;
using System.Linq;
using Quaritro.Model;

namespace Quaritro.FriendList
{
    /// <summary>
    /// Response holding only suggested players; call SetRelations after parsing.
    /// </summary>
    public class FriendOtherListDto : BaseDto
    {
        public List<ListUserData> other_list { get; set; }

        /// <summary>
        /// Same rules as FriendListsDto.SetRelations: a missing list becomes empty, every entry is
        /// tagged None, and its cards get the entry's id as owner.
        /// </summary>
        public void SetRelations()
        {
            other_list = other_list != null ? other_list : new List<ListUserData>();
            other_list.ForEach(f => f.RelationWithLocalPlayer = ListUserData.Relation.None);

            other_list.ForEach(f =>
            {
                if (f.leader_card != null)
                {
                    f.leader_card.DlapUidOwner = f.dlap_uid;
                }

                f.other_decks.cooperator_list.Where(c => c != null).ToList().ForEach(c => c.DlapUidOwner = f.dlap_uid);
                f.other_decks.favorite_list.Where(c => c != null).ToList().ForEach(c => c.DlapUidOwner = f.dlap_uid);
            });
        }
    }
}
