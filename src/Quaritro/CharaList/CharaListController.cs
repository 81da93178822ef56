/*
 * Loads the owned characters when the scene is entered and lists them. After the base entry step
 * it waits for chara/list. On failure it stops, so the list stays empty and no back callback is
 * set. On success it stores the home character id, fills the list, and then wires the back button.
 */
using System.Collections;
using UnityEngine;
using RALDATOR.UpperView;
using RALDATOR.UI;
using RALDATOR.ResourceLoader;
using Quaritro.Model;
using Quaritro.Common;

namespace Quaritro.CharaList {
  public class CharaListController : SceneControllerBase {

    /// <summary>ホームキャラ ID</summary>
    public int HomeCharaId { get; private set; }

    [SerializeField] ItemListerView itemLister = null;

    public override IEnumerator OnEnterScene() {
      // SceneBase を進め、 Scene の状態にする
      yield return base.OnEnterScene();
      
      CharaListDto Dto = null;
        bool succeeded = false;
        yield return new CharaListApi().ConnectAndWait<CharaListDto>((bool suc, CharaListDto dto) => {
            succeeded = suc;
            Dto = dto;
        });
        if (!succeeded) {
            yield break;
        }
      // ホームキャラを取得
      HomeCharaId = Dto.home_status.home_m_chara_id;
      
      itemLister.SetItemList(Dto.chara_list);

      // 戻るタップ
      NavigationController.Instance.SetBackButtonCallback(() => {
        // ホーム画面から来た場合は直接飛ぶ
        if (SceneTransitionManager.prevScene == SceneType.MenuTop) {
          // Coming from MenuTop returns without a transition type. Any other origin fades to
          // black.
          SceneTransitionManager.BackScene();
        } else {
          SceneTransitionManager.BackScene(TransitionType.FadeBlack);
        }
      });
    }
  }
}
