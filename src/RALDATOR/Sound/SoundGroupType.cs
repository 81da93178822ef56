/*
 * Sound groups Master, BGM, SE and Voice, implicitly numbered 0 to 3.
 */
namespace RALDATOR.Sound
{
    /// <summary>
    /// サウンドグループタイプ
    /// </summary>
    public enum SoundGroupType
    {
        Master,
        BGM,
        SE,
        Voice,
    }
}
