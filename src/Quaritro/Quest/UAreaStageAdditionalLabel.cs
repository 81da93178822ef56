/*
 * Two small response types: a stage label's image name, and a cost item extended with a link
 * scheme and balloon text for the header cells.
 */
namespace Quaritro.Quest
{
    public class UAreaStageAdditionalLabel
    {
        public string image_file_name { get; set; }
    }

    public class AreaCostData : Quaritro.Shop.CostItem
    {
        public string url_scheme    { get; set; }
        public string balloon_text  { get; set; }
    }
}
