using Quaritro.Model;
using System.Collections.Generic;
using System.Linq;

namespace Quaritro.FriendList
{
    /// <summary>
    /// Server response holding the local player's friend lists, split by relation; call
    /// SetRelations after parsing and before reading Users or any list.
    /// </summary>
    public class FriendListsDto : BaseDto
    {
        public List<ListUserData> friend_list { get; set; }

        public List<ListUserData> apply_from_list { get; set; }

        public List<ListUserData> apply_to_list { get; set; }

        public List<ListUserData> other_list { get; set; }

        public FriendStatus friend_status { get; set; }

        /// <summary>
        /// Builds a new list on each read, in the order friends, received, sent, others; with 2
        /// friends and 1 received request, index 2 is the received one. Throws if a list is still
        /// null, so SetRelations must run first.
        /// </summary>
        public List<ListUserData> Users
        {
            get
            {
                var result = new List<ListUserData>();
                result.AddRange(friend_list);
                result.AddRange(apply_from_list);
                result.AddRange(apply_to_list);
                result.AddRange(other_list);
                return result;
            }
        }

        /// <summary>
        /// Missing lists become empty so later reads never see null, then each entry is tagged with
        /// its relation and its cards with their owner.
        /// </summary>
        public void SetRelations()
        {
            friend_list = friend_list != null ? friend_list : new List<ListUserData>();
            apply_from_list = apply_from_list != null ? apply_from_list : new List<ListUserData>();
            apply_to_list = apply_to_list != null ? apply_to_list : new List<ListUserData>();
            other_list = other_list != null ? other_list : new List<ListUserData>();

            friend_list.ForEach(f => f.RelationWithLocalPlayer = ListUserData.Relation.Friend);
            apply_from_list.ForEach(f => f.RelationWithLocalPlayer = ListUserData.Relation.Received);
            apply_to_list.ForEach(f => f.RelationWithLocalPlayer = ListUserData.Relation.Sent);
            other_list.ForEach(f => f.RelationWithLocalPlayer = ListUserData.Relation.None);

            // Cards carry the owner's id so a later detail request can name whose card it is. Null
            // cards are skipped, but other_decks and its two lists must be present.
            friend_list.ForEach(f =>
            {
                if (f.leader_card != null)
                {
                    f.leader_card.DlapUidOwner = f.dlap_uid;
                }

                f.other_decks.cooperator_list.Where(c => c != null).ToList().ForEach(c => c.DlapUidOwner = f.dlap_uid);
                f.other_decks.favorite_list.Where(c => c != null).ToList().ForEach(c => c.DlapUidOwner = f.dlap_uid);
            });

            apply_from_list.ForEach(f =>
            {
                if (f.leader_card != null)
                {
                    f.leader_card.DlapUidOwner = f.dlap_uid;
                }

                f.other_decks.cooperator_list.Where(c => c != null).ToList().ForEach(c => c.DlapUidOwner = f.dlap_uid);
                f.other_decks.favorite_list.Where(c => c != null).ToList().ForEach(c => c.DlapUidOwner = f.dlap_uid);
            });

            apply_to_list.ForEach(f =>
            {
                if (f.leader_card != null)
                {
                    f.leader_card.DlapUidOwner = f.dlap_uid;
                }

                f.other_decks.cooperator_list.Where(c => c != null).ToList().ForEach(c => c.DlapUidOwner = f.dlap_uid);
                f.other_decks.favorite_list.Where(c => c != null).ToList().ForEach(c => c.DlapUidOwner = f.dlap_uid);
            });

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

        /// <summary>
        /// Limits sent with the lists; max_friend_count is the friend cap.
        /// </summary>
        public class FriendStatus
        {
            public int max_friend_count { get; set; }
        }
    }
}
