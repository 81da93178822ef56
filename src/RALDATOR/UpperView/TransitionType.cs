/*
 * Scene transition styles, with explicit values from None (0) to FadeWhite (6).
 */
namespace RALDATOR.UpperView
{
    public enum TransitionType
    {
        None = 0,
        BgChange = 1,

        FadeBlack = 2,
        FastFade = 3,
        Tips = 4,
        NoTransition = 5,

        FadeWhite = 6,
    }
}
