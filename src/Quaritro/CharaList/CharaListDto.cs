/*
 * Shape of the chara/list response: owned characters with their intimacy, plus the home character
 * id. Each Chara looks up its master detail only when MCharaDetail is first read.
 */
using System.Collections.Generic;
using Quaritro.Model;

namespace Quaritro.CharaList {
  public class CharaListDto : BaseDto {
    /// <summary>
    /// 所持キャラリスト
    /// </summary>
    public List<Chara> chara_list { get; private set; }
    /// <summary>
    /// ホーム設定状態
    /// </summary>
    public HomeStatus home_status { get; private set; }

    public class Chara {
      /// <summary>
      /// キャラID
      /// </summary>
      public int m_chara_id { get; private set; }
      /// <summary>
      /// 親密度
      /// </summary>
      public int intimacy { get; private set; }

      MCharaDetail _mCharaDetail;
      /// <summary>
      /// キャラ詳細情報
      /// </summary>
      public MCharaDetail MCharaDetail {
        get {
          // A null lookup result is not cached, so every later read repeats the lookup.
          if (_mCharaDetail == null) {
            _mCharaDetail = MasterDataRepository.charaDetail.FindOne(m_chara_id);
          }
          return _mCharaDetail;
        }
      }
    }

    public class HomeStatus {
      /// <summary>
      /// ホームキャラID
      /// </summary>
      public int home_m_chara_id { get; private set; }
    }
  }
}
