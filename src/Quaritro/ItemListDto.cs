/*
 * Holds two strings, gem and medal, as plain settable properties.
 */
namespace Quaritro
{
    /// <summary>
    /// dlap_gem_lice_v01参照
    /// </summary>
    public class ItemListDto
    {
        public string gem { get; set; }
        public string medal { get; set; }
    }
}
