/*
 * Holds item ids, a URL scheme and a button label.
 */
namespace Quaritro {
    public class SupportItem {
        public int[] item_id_list { get; set; }
        public string url_scheme { get; set; }
        public string button_text { get; set; }
    }
}
