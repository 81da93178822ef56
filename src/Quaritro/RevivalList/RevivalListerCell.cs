/*
 * Draws one revival entry in the list. It loads the original event's banner, opens the event
 * overview for the revival id when the banner is tapped, shows the new and clear badges, fills the
 * appeal bonus list and opens the point bonus popup on demand.
 */
using System.Collections;
using System.Collections.Generic;
using Quaritro.EventTop;
using Quaritro.Model;
using Quaritro.RevivalList;
using Quaritro.RevivalEvent;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.RevivalList {

    public class RevivalListerCell : ItemListerCell<RevivalListRevivalDataDto> {
        
        [SerializeField] Button _bannerButton;
        [SerializeField] RawImage _bannerImage;
        [SerializeField] RevivalAppealBonusListerView _appealBonusLister;
        [SerializeField] RevivalAppealBonusListerCell _appealBonusCell;
        [SerializeField] Button _bonusListButton;
        [SerializeField] RevivalPointBonusListPopup _bonusListPopup;
        [SerializeField] GameObject _newBadge;
        [SerializeField] GameObject _clearBadge;

        protected override IEnumerator DrawData(RevivalListRevivalDataDto revivalData) {

            //リバイバルを行ったイベントIDからバナーを読み込む
            TextureLoader.Default.LoadOrDownload("fes/" + revivalData.original_m_fes_id + "/banner.png", (texture) => {
                if (texture != null) {
                    _bannerImage.texture = texture;
                }
            });

            _bannerButton.onClick.AddSingleListener(() => {
                // Navigation passes m_revival_fes_id, not the original event id used for the
                // banner.
                SceneTransitionManager.GotoScene(SceneType.EventOverview, new EventOverviewSceneController.SceneParam {RevivalFesId = revivalData.m_revival_fes_id}, TransitionType.BgChange);
            });

            _newBadge.gameObject.SetActive(revivalData.is_new);
            _clearBadge.gameObject.SetActive(revivalData.is_clear);
            
            //獲得アピール数ボーナス
            _appealBonusLister.SetItemList(revivalData.appeal_bonus_list);
            
            //ポイントボーナス一覧ポップアップ
            _bonusListButton.onClick.AddSingleListener(() => {
                var popup = UpperViewManager.CreateAndShow(
                    _bonusListPopup,
                    UpperViewMode.Popup,
                    UpperViewLayer.Popup,
                    null
                );
                
                // The popup loads its own data. The coroutine runs on this cell, so Unity stops it
                // if the cell is destroyed or deactivated first.
                StartCoroutine(popup.Initialize(revivalData.m_revival_fes_id));
            });
            
            // Drawing finishes at once; the banner texture arrives later through the load
            // callback.
            yield break;
        }
    }
}
