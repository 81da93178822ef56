/*
 * A user entry as shown in user lists: profile fields, leader and other deck thumbnails, friend
 * request dates and flags. It also holds a relation to the local player set by the caller.
 * SecondsElapsed measures time since last login against the server's current time in the common
 * data.
 */
using Quaritro.Card.DeckEdit;
using System.Collections.Generic;
using System;
using UnityEngine;
using Quaritro.Card;

namespace Quaritro.Model {
    public class ListUserData {
        public int dlap_uid { get; set; }
        public string nickname { get; set; }
        public int rank { get; set; }
        public List<int> set_glory_list { get; set; }
        public DateTime? last_login_date { get; set; }
        public ThumbCardData leader_card { get; set; }
        public OtherDecks other_decks { get; set; }
        public DateTime? apply_date { get; set; }
        public DateTime? request_date { get; set; }
        public bool is_new { get; set; }
        public bool is_friend_max { get; set; }
        public bool is_requestable { get; set; }

        public Relation RelationWithLocalPlayer { get; set; }

        public int SecondsElapsed {
            get {
                // No login date counts as int.MaxValue seconds, the largest possible gap.
                if (last_login_date == null) return int.MaxValue;
                var date = SingletonBehaviour<ContentsDataManager>.Instance.commonData.now_date - last_login_date.Value;
                // A now_date of 10:00:00 and a last login of 09:58:30 give 90. The cast drops
                // fractional seconds.
                return (int)date.TotalSeconds;
            }
        }

        public class OtherDecks {
            public List<ThumbCardData> cooperator_list { get; set; }
            public List<ThumbCardData> favorite_list { get; set; }
        }

        public enum Relation {
            None,
            Friend,
            Sent,
            Received,
        }
    }
}
