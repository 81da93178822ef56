/*
 * One page of fes ranking users, plus a pager with the current page and whether a previous or next
 * page exists.
 */
using System.Collections.Generic;
using UnityEngine;
using Quaritro.Card;

namespace Quaritro.Model {
    public class FesRanking {
        public Pager pager { get; set; }
        public List<FesRankUser> fes_rank_list { get; set; }

        public class Pager {
            public int current { get; set; }
            public bool has_prev { get; set; }
            public bool has_next { get; set; }
        }
    }
}
