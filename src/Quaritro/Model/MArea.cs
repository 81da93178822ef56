/*
 * An area master row. Setting m_revival_fes_id looks up the revival fes and copies its original
 * fes id into m_fes_id. MFes then gives either a small revival MFes holding only that id, or a row
 * read through MFesGetDao, and caches it.
 */
using System;
using System.Linq;
using UnityEngine;
using Quaritro.Card;

namespace Quaritro.Model {
    public class MArea {
        private int _revivalFesId;
        private MFes _mFes;

        public int m_area_id { get; set; }
        public int m_fes_id { get; set; }
        /// <summary>
        /// Write-only. The copied fes id holds only if m_fes_id is not assigned after this setter
        /// runs. A missing revival row leaves m_fes_id unchanged.
        /// </summary>
        public int m_revival_fes_id {
            set {
                _revivalFesId = value;
                if (_revivalFesId > 0) {
                    var revivalFes = MasterDataRepository.revivalFes.FindOne(_revivalFesId);
                    if (revivalFes != null) {
                        m_fes_id = revivalFes.original_m_fes_id;
                    }
                }
            }
        }
        public AreaCategory area_category { get; set; }
        public int weekly_type { get; set; }
        public string area_name { get; set; }
        public int max_none_bonus_battle_count { get; set; }
        public int bonus_battle_appear_rate { get; set; }
        public int wave_encount_battle_rate { get; set; }
        public DateTime? start_date { get; set; }
        public DateTime? end_date { get; set; }

        public MFes MFes {
            get {
                if (_mFes == null) {
                    // For revival areas the MFes is built in memory with only the id and the
                    // revival flag set. It is not read from the database.
                    if (_revivalFesId > 0) {
                        _mFes = new MFes();
                        _mFes.m_fes_id = m_fes_id;
                        _mFes.isRevival = true;
                    } else {
                        var dao = new MFesGetDao();
                        dao.AddParameter(m_fes_id);

                        // When m_fes_id is 0 or less nothing is read, so MFes stays null and this
                        // branch runs again on the next access.
                        if (m_fes_id > 0) {
                            _mFes = dao.Read<MFes>().FirstOrDefault();
                        }
                    }
                }

                return _mFes;
            }
        }
    }
}
