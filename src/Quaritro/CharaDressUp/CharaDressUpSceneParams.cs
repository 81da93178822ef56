/*
 * Carries the character id and the tab to open into the dress-up scene; the tab defaults to
 * costume.
 */
namespace Quaritro.CharaDressUp
{
    /// <summary>
    /// シーン遷移用パラメータ
    /// </summary>
    public class CharaDressUpSceneParams
    {
        public CharaDressUpSceneParams(int mCharaId, TabType type = TabType.Costume)
        {
            m_chara_id = mCharaId;
            tabType = type;
        }

        public int m_chara_id { get; set; }

        public TabType tabType { get; private set; }
    }
}
