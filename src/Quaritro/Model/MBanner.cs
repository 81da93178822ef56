/*
 * A banner master row: which of five layouts it belongs to, event and link type, the link target,
 * an image file, a priority and an optional start and end date.
 */
using System;
using UnityEngine;
using Quaritro.Card;

namespace Quaritro.Model {
    public class MBanner {
        public enum LayoutType {
            top,
            home,
            shop,
            menu,
            fes,
        }

        public int m_banner_id { get; set; }
        public LayoutType layout_type { get; set; }
        public string event_type { get; set; }
        public LinkType link_type { get; set; }
        public string link_url { get; set; }
        public string image_file_name { get; set; }
        public int priority { get; set; }
        public DateTime? start_date { get; set; }
        public DateTime? end_date { get; set; }
    }
}
