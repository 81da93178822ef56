/*
 * Draws one character tile. It wires the detail button to open CharaDetail for that id, loads the
 * thumbnail asynchronously, and shows the full name and intimacy. It also shows the home marker
 * when the id matches the controller's HomeCharaId.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;

namespace Quaritro.CharaList {
  public class ItemCell : RALDATOR.UI.ItemListerCell<CharaListDto.Chara> {
    [SerializeField] Button pbCharaDetail;
    [SerializeField] RawImage imgCharaThumb;
    [SerializeField] Text lbName;
    [SerializeField] Text lbKizunaLevel;
    [SerializeField] GameObject goHomeChara;

    protected override IEnumerator DrawData(CharaListDto.Chara data) {
      // キャラ詳細に移動
      pbCharaDetail.onClick.AddListener(() => {
        SceneTransitionManager.GotoScene(SceneType.CharaDetail, new Quaritro.CharaDetail.CharaDetailSceneParams(data.m_chara_id), TransitionType.BgChange);
      });

      // キャラの標準サムネイル
      TextureLoader.CharaThumb.LoadOrDownload(new CharaLoadInfo(data.m_chara_id, CharaImageType.thumb_rectangle), (Texture2D texture) => {
        imgCharaThumb.texture = texture;
      });

      // 名称
      lbName.text = data.MCharaDetail.FullName;
      // 絆Lv
      lbKizunaLevel.text = data.intimacy.ToString();

      // ホームキャラ
      goHomeChara.SetActive(data.m_chara_id == FindObjectOfType<CharaListController>().HomeCharaId);

      yield break;
    }
  }
}
