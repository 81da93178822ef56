using System;


namespace com.adjust.sdk
{
    // Summary:
    //     Different tags for the possible data formats
    //JSON Node Type
    public enum JSONBinaryTag
    {
        //Json Node Type

        Array = 1,
        /// <summary>
        /// Values start at 1, so 0 is not a valid tag.
        /// </summary>
        Class = 2,
        Value = 3,
        IntValue = 4,
        DoubleValue = 5,
        BoolValue = 6,
        FloatValue = 7,
    }
}
