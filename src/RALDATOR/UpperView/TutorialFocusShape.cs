/*
 * Shape of the tutorial focus area: Circle (0) or Rectangle (1).
 */
namespace RALDATOR.UpperView
{
    public enum TutorialFocusShape
    {
        Circle, // 円
        Rectangle, // 四角
    }
}
