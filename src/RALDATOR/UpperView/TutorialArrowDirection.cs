/*
 * Which way a tutorial arrow points: up, down, left or right.
 */
namespace RALDATOR.UpperView
{
    public enum TutorialArrowDirection
    {
        Up,
        Down,
        Left,
        Right,
    }
}
