/*
 * Wraps a character id and resolves its name from master data only when chara_name is read.
 */
namespace Quaritro
{
    using Quaritro.Model;

    public class CharaDto
    {
        private MChara _MChara;

        public CharaDto(int charaId)
        {
            this.chara_id = charaId;
        }

        public int chara_id { get; set; }

        public string chara_name
        {
            get
            {
                return this.MChara.chara_name;
            }
        }

        /// <summary>
        /// Looks the row up by chara_id on the first read only; later reads return the cached row.
        /// </summary>
        private MChara MChara
        {
            get
            {
                if (this._MChara == null)
                {
                    this._MChara = MasterDataRepository.chara.FindOne(this.chara_id);
                }
                return this._MChara;
            }
        }
    }
}
