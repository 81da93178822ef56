/*
 * Runs the character dress-up scene with costume, background and BGM tabs. On entering, it
 * publishes itself as Main and loads the character's album data. It then sets up the home
 * character and back button, wires each tab and selects the requested one. Selecting a tab
 * rebuilds that tab's list from the album data and the ids currently in use. Cells call
 * SetHomeAndRefresh through Main to save a new home setting, which updates the local ids and
 * rebuilds the open tab's list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Quaritro.Album;
using Quaritro.CharaDetail;
using Quaritro.CharaDressUp.Background;
using Quaritro.CharaDressUp.BGM;
using Quaritro.CharaDressUp.Costume;
using Quaritro.Common;
using Quaritro.Home;
using UnityEngine;
using RALDATOR.UpperView;

namespace Quaritro.CharaDressUp
{
    /// <summary>
    /// キャラ着替え画面
    /// </summary>
    public class CharaDressUpController : SceneControllerBase
    {
        /// <summary>
        /// Set on entering and cleared on exit, so this is null outside the scene.
        /// </summary>
        public static CharaDressUpController Main { get; private set; }

        [SerializeField]
        private CostumeItemListerView _costumeItemLister;

        [SerializeField]
        private BackgroundItemListController _backgroundItemListController;

        [SerializeField]
        private BGMItemListController _bgmItemListController;

        [SerializeField]
        private List<CharaDressUpTab> _tabs;

        [Header("Objects")]
        private int _charaId;

        private AlbumListDto _dto;

        private CharaDetailDto _charaDetailDto;

        private TabType _currentTab;

        public override IEnumerator OnEnterScene()
        {
            Main = this;

            yield return base.OnEnterScene();

            CharaDressUpSceneParams p = (CharaDressUpSceneParams)SceneTransitionManager.currentSceneParam;

            if (p == null)
            {
                // The scene cannot run without the character id from the transition parameters.
                throw new Exception("Parameter Not Found");
            }

            _charaId = p.m_chara_id;

            bool succeeded = false;
            yield return new AlbumListApi(_charaId).ConnectAndWait<AlbumListDto>((suc, dto) =>
                                                                                  {
                                                                                      succeeded = suc;
                                                                                      _dto = dto;
                                                                                  });
            // On a failed request the coroutine stops here, leaving the tabs unwired and no tab
            // selected.
            if (!succeeded)
            {
                yield break;
            }

            // The album response is stored as the shared character detail and read back; the
            // detail is fetched again only if that read gives null.
            SingletonBehaviour<ContentsDataManager>.Instance.CharaDetailDto = _dto;

            _charaDetailDto = SingletonBehaviour<ContentsDataManager>.Instance.CharaDetailDto;
            if (_charaDetailDto == null)
            {
                yield return GetCharaDeteail();
            }

            yield return HomeCharacter.Instance.Initialize(_charaDetailDto.home_chara);

            NavigationController.Instance.SetBackButtonCallback(() => SceneTransitionManager.GotoBackScene(SceneType.CharaDetail, new CharaDetailSceneParams(_charaId), TransitionType.FadeBlack));

            foreach (TabType t in Enum.GetValues(typeof(TabType)))
            {
                // Tabs are indexed by TabType value, so _tabs must follow the enum order. Enum
                // values beyond the list length get no listener.
                if (_tabs.Count > (int)t)
                {
                    // The lambda captures this per-iteration copy, so each tab selects its own
                    // type.
                    TabType _t = t;
                    _tabs[(int)_t].AddListener(() => SelectTab(_t));
                }
            }

            SelectTab(p.tabType);
        }

        public override IEnumerator OnExitScene()
        {
            Main = null;

            yield break;
        }

        /// <summary>
        /// ホーム設定して更新
        /// </summary>
        public IEnumerator SetHomeAndRefresh(
                int? mCostumeId_ = null
              , int? mBackgroundId_ = null
              , int? mBgmId_ = null
        )
        {
            // Missing ids fall back to the ones in use, so the request always carries all three.
            // For example, passing only background 5 sends the current costume and BGM together
            // with background 5.
            int costume = mCostumeId_ ?? _dto.used.m_costume_id;
            int background = mBackgroundId_ ?? _dto.used.m_background_id;
            int bgm = mBgmId_ ?? _dto.used.m_bgm_id;

            DressEditApi api = new DressEditApi();
            api.PostParameter.Add("costume", $"[{_charaId},{costume}]");
            api.AddPostParameter(new kp<int, int>(background, bgm));

            bool succeeded = false;
            yield return api.ConnectAndWait<DressEditDto>((suc, dto) => succeeded = suc);
            if (!succeeded)
            {
                yield break;
            }

            // Local state changes only after the server accepts, and only for the ids that were
            // passed in.
            if (mBackgroundId_ != null)
            {
                int val = (int)mBackgroundId_;
                _dto.used.m_background_id = val;
                SingletonBehaviour<ContentsDataManager>.Instance.UserData.home_setting.m_background_id = val;
            }

            if (mBgmId_ != null)
            {
                int val = (int)mBgmId_;
                _dto.used.m_bgm_id = val;
                SingletonBehaviour<ContentsDataManager>.Instance.UserData.home_setting.m_bgm_id = val;
            }

            if (mCostumeId_ != null)
            {
                _dto.used.m_costume_id = (int)mCostumeId_;

                // A costume change reloads the character detail before the home character is
                // rebuilt with the new costume id.
                yield return GetCharaDeteail();

                var contentsDataCharaDetail = SingletonBehaviour<ContentsDataManager>.Instance.CharaDetailDto;
                contentsDataCharaDetail.home_chara.m_costume_id = _dto.used.m_costume_id;
                
                var hc = HomeCharacter.Instance;
                // Removes a played limited voice, matched by voice id, from the shared home voice
                // list.
                hc.OnPlayLimitedVoice = mVoiceId =>
                {
                    HomeCharaDto.HomeVoiceDto voice = contentsDataCharaDetail.home_chara.home_voice_list.First(hv => hv.m_voice_id == mVoiceId);
                    int idx = contentsDataCharaDetail.home_chara.home_voice_list.IndexOf(voice);
                    contentsDataCharaDetail.home_chara.home_voice_list.RemoveAt(idx);
                };
                
                // 衣装変更時にキャラ画像も変更する
                StartCoroutine(hc.Initialize(contentsDataCharaDetail.home_chara));
            }

            // Rebuilds the open tab's list so the new home setting is drawn. On the costume path
            // this runs while the character rebuild coroutine is still going.
            InitializeItemList(_currentTab);
        }

        /// <summary>
        /// 未取得アラートの表示
        /// </summary>
        /// <param name="cardData"></param>
        public static void ShowNoAcquireAlert(Quaritro.Model.MCard cardData)
        {
            var extText = ExternalTextController.Instance;

            //カードの取得状況で、表示を変える
            if (CardManager.UCardList.Any(c => c.m_card_id == cardData.m_card_id))
            {
                AlertManager.ShowYesNoAlert(extText.GetText("dressup_bgm_confirm_title"),
                        string.Format(extText.GetText("dressup_costume_confirm_body"), cardData.RarityCardNameAndCharaName),
                        extText.GetText("goto_card_list"),
                        extText.GetText("common_button_close"),
                        delegate(bool yes)
                        {
                            if (yes)
                            {
                                SceneTransitionManager.GotoScene(SceneType.CardList, null, TransitionType.BgChange);
                            }
                        });
            }
            else
            {
                AlertManager.ShowConfirmAlertClose(
                        extText.GetText("dressup_bgm_confirm_title")
                      , string.Format(extText.GetText("dressup_costume_confirm_body"), cardData.RarityCardNameAndCharaName)
                      , null
                );
            }
        }

        #region Tab

        private void SelectTab(TabType type = TabType.Costume)
        {
            // Choosing the tab that is already active does nothing, so its list is not rebuilt.
            if (_tabs[(int)type].Active)
            {
                return;
            }

            _currentTab = type;

            // All tabs are turned off before the chosen one is turned on, so exactly one ends up
            // active.
            _tabs.ForEach(t => t.Active = false);
            _tabs[(int)type].Active = true;

            NavigationController.Instance.SetTitle(EnumUtil.GetDescription(type));

            InitializeItemList(type);
        }

        #endregion

        #region List

        private void InitializeItemList(TabType type)
        {
            switch (type)
            {
                case TabType.Costume:
                    InitializeCostumeList();
                    break;

                case TabType.BackGround:
                    InitializeBackgroundList();
                    break;

                case TabType.Bgm:
                    InitializeBGMList();
                    break;

                default:
                    // Any TabType without a list stops here with an exception.
                    throw new InvalidEnumArgumentException();
            }
        }

        /// <summary>
        /// 衣装一覧の初期化
        /// </summary>
        private void InitializeCostumeList()
        {
            var costumes = _dto.album.chara_album.dress.GetCharaCostumeList(_charaId);
            // Every costume's home mark is cleared, then the one matching the used costume id is
            // set. If none matches, all stay unmarked.
            costumes.ForEach(c => c.set_home = false);
            var itemInHome = costumes.FirstOrDefault(c => c.m_costume_id == _dto.used.m_costume_id);
            if (itemInHome != null)
            {
                itemInHome.set_home = true;
            }

            _costumeItemLister.Initialize(costumes);
        }

        /// <summary>
        /// 背景画像一覧の初期化
        /// </summary>
        private void InitializeBackgroundList()
        {
            // The list is built from the album data and the used background id, then loaded as a
            // coroutine on this scene controller.
            var backgrouds = _dto.album.common_album.dress.GetBackgroundGroupListJoinedUserData(_dto.used.m_background_id);
            StartCoroutine(_backgroundItemListController.Initialize(backgrouds));
        }

        private void InitializeBGMList()
        {
            List<BGMItemCell.BGMDto> bgmList = _dto.album.common_album.dress.GetBGMDataJoinedUserData(_dto.used.m_bgm_id);
            StartCoroutine(_bgmItemListController.Initialize(bgmList));
        }

        #endregion

        #region Server access

        private IEnumerator GetCharaDeteail()
        {
            bool succeeded = false;
            // The detail is stored in the field on any response, and in the shared manager only on
            // success.
            yield return new AlbumListApi(_charaId).ConnectAndWait<AlbumListDto>((suc, dto) =>
                                                                                 {
                                                                                     succeeded = suc;
                                                                                     _charaDetailDto = dto;
                                                                                 });
            if (!succeeded)
            {
                yield break;
            }

            SingletonBehaviour<ContentsDataManager>.Instance.CharaDetailDto = _charaDetailDto;
        }

        #endregion
    }
}
