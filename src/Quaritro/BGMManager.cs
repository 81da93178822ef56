/*
 * Lazily created singleton that starts background music for the current scene. PlayBGM first
 * records the requested file name. When dressing is allowed and the current scene is in the fixed
 * list, it makes sure user data is loaded and swaps that name for the track chosen in the user's
 * home settings. It then registers a volume callback with the option popup and plays the track
 * through SoundManager.BGM. An empty name stops all BGM instead.
 */
using System.Collections;
using System.Collections.Generic;
using RALDATOR.Sound;
using RALDATOR.UpperView;

namespace Quaritro
{
    public class BGMManager
    {
        /// <summary>
        /// Scenes in which the user's chosen home BGM replaces the requested track. CanDressBGM
        /// checks membership against the current scene.
        /// </summary>
        private static readonly List<SceneType> _dressedBGMScenes = new List<SceneType>
        {
            SceneType.AlbumCard,
            SceneType.AlbumIllust,
            SceneType.AlbumVoice,
            SceneType.AwakeCardList,
            SceneType.AwakeDetail,
            SceneType.CardDiscard,
            SceneType.CardList,
            SceneType.CardTree,
            SceneType.CharaDetail,
            SceneType.CharaDressUp,
            SceneType.CharaList,
            SceneType.CharaMenu,
            SceneType.DeckMenu,
            SceneType.FavoriteDeckEdit,
            SceneType.FavoriteDeckZoom,
            SceneType.FriendList,
            SceneType.Home,
            SceneType.ItemList,
            SceneType.MenuTop,
            SceneType.PresentHistory,
            SceneType.PresentList,
            SceneType.ShopList,
            SceneType.StorySelect,
            SceneType.TitleList,
            SceneType.TreeCardList,
            SceneType.QuestAreaSelect,
            SceneType.QuestStageSelect,
            SceneType.GachaTop,
            SceneType.BattleDeckEdit,
            SceneType.QuestDeckEdit,
            SceneType.EventOverview,
            SceneType.EventRanking,
            SceneType.EventTop,
            SceneType.TowerEventTop
        };

        private string _bgmFileName;

        private static BGMManager _instance;

        public UnityEngine.AudioSource CurrentBGM { get { return _currentBGM; } }
        private UnityEngine.AudioSource _currentBGM;
        private const float DefaultBGMVolume = 0.3f;
        public string CurrentBGMFileName { get { return _bgmFileName; } }
        private BGMManager() { }

        public static BGMManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new BGMManager();
                    return _instance;
                }

                return _instance;
            }
        }

        public IEnumerator PlayBGM(string bgmFileName, bool applyDress = true)
        {
            _bgmFileName = bgmFileName;

            if (applyDress && CanDressBGM())
            {
                var isSuccess = false;
                yield return ContentsDataManager.Instance.RequestUserDataIfNull(suc => isSuccess = suc);
                if (!isSuccess)
                {
                    // If user data can't be loaded, nothing is played or stopped, so whatever
                    // music was running keeps running.
                    yield break;
                }

                var mBGMId = ContentsDataManager.Instance.UserData.home_setting.m_bgm_id;
                // The extension is stripped because SoundManager is given names without it.
                // Example: 'home01.mp3' becomes 'home01'.
                _bgmFileName = Model.MasterDataRepository.bgm.FindOne(mBGMId).bgm_file_name.Replace(".mp3", string.Empty);
            }

            if (!string.IsNullOrEmpty(_bgmFileName))
            {
                Menu.OptionPopupController opc = new Menu.OptionPopupController();
                // The volume is read before the callback is registered. The callback therefore
                // applies the value as it was at this moment, or 0.3 when it receives false.
                float bgmVolume = opc.SetBgmVolume();

                opc.UpdateBgmVolumeCallback(isYes => 
                {
                    if(isYes)
                    {
                        SoundManager.SetVolume(SoundGroupType.BGM, bgmVolume);
                    }
                    else
                    {
                        SoundManager.SetVolume(SoundGroupType.BGM, DefaultBGMVolume);
                    }
                });

                _currentBGM = SoundManager.BGM.Play(_bgmFileName, 0.2f, true);

            }
            else
            {
                SoundManager.BGM.StopAll(0.2f);
            }
        }

        /// <summary>
        /// シーン適用できるならtrueを返します
        /// </summary>
        public static bool CanDressBGM()
        {
            return _dressedBGMScenes.Contains(SceneTransitionManager.currentScene);
        }
    }
}
