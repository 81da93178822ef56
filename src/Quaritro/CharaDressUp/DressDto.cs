/*
 * Builds the costume list for one character by combining owned costumes from the API with master
 * data. The master rows for charaId decide which entries are shown and in what order. Each row is
 * marked acquired, and takes its read_flag, only when its id appears in costume. API costumes with
 * no master row are left out.
 */
using System.Collections.Generic;
using System.Linq;
using Quaritro.Chara;
using Quaritro.CharaDressUp.Costume;

namespace Quaritro.CharaDressUp {
  public class DressDto {
    public List<CostumeItemCell.CostumeDto> costume { get; set; }

    public List<CostumeItemCell.CostumeDto> GetCharaCostumeList(int charaId) {
      
        // apiから取れる情報だけだと描画用のデータとして足りないので、足りない情報をセット
        costume.ForEach(c => {
          // Mutates the API entries in place. The returned list holds the master rows, not these
          // objects.
          c.isAcquired = true;
          c.m_chara_id = charaId;
        });
      
      MCharaCostumeGetByCharaIdDao dao = new MCharaCostumeGetByCharaIdDao();
      dao.AddParameter(charaId);
      IList<CostumeItemCell.CostumeDto> mCharaCostumeDtos =  dao.Read<CostumeItemCell.CostumeDto>();
      //新コスチューム情報がなくとも得られる情報です。
      //衣装変更情報の為に呼ぶ必要あり
      List<CostumeItemCell.CostumeDto> charaCostumeList = new List<CostumeItemCell.CostumeDto>();
      foreach (CostumeItemCell.CostumeDto mc in mCharaCostumeDtos) {
        if (costume.Where(c => c.m_costume_id == mc.m_costume_id).Any()) {
          // If the API list repeats an id, the first match supplies read_flag.
          var target = costume.Where(c => c.m_costume_id == mc.m_costume_id).First();
          mc.isAcquired = true;
          mc.read_flag =   target.read_flag;
        } else {
          mc.isAcquired = false;
          mc.read_flag = false;
        }
        charaCostumeList.Add(mc);
      }
      return charaCostumeList;
    }
  }
}
