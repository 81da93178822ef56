/*
 * Drop kinds numbered 0 to 4: the colours red, green and blue, then events and none.
 */
namespace Quaritro.Quest
{

    public enum DropType
    {
        /// <summary>red</summary>
        red = 0,
        /// <summary>green</summary>
        green = 1,
        /// <summary>blue</summary>
        blue = 2,
        /// <summary>events</summary>
        events = 3,
        /// <summary>none</summary>
        none = 4,
    }
}
