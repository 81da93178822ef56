/*
 * Numbered jewel effect sizes, from Small as 1 to Large as 3.
 */
namespace Quaritro.Quest.Main{
    public enum JewelEffectType{
        Small = 1,
        Middle = 2,
        Large = 3,
    }
}
