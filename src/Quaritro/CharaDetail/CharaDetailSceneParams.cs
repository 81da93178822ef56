/*
 * Carries the id of the character that the detail scene shows on entry; GetAndRefresh reads it.
 */
using Quaritro.Common;

namespace Quaritro.CharaDetail {
    public class CharaDetailSceneParams {
        public int m_chara_id { get; private set; }

        public CharaDetailSceneParams(int m_chara_id_) {
            this.m_chara_id = m_chara_id_;
        }
    }
}
