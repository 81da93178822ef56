// The host's scene table: a scene is the controller class it holds (null: a scene of art alone).
// TitleList has no controller in the code, so it is not here.
using System;
using System.Collections.Generic;

namespace Player
{
    public static class SceneTable
    {
        // The sprites of a scene's art that the code finds by name: the scenes with a dressed background
        // hold the "Background" sprite that SceneControllerBase looks up.
        public static readonly Dictionary<string, string[]> Sprites = new Dictionary<string, string[]>
        {
            { "Home", new[] { "Background" } },
            { "CharaDetail", new[] { "Background" } },
            { "CharaDressUp", new[] { "Background" } },
        };

        // The objects of a scene's art that the code reaches through their own Instance rather than a field.
        public static readonly Dictionary<string, Type[]> Objects = new Dictionary<string, Type[]>
        {
            { "Home", new[] { typeof(Quaritro.Home.HomeCharacter) } },
        };

        // The arrays a scene or its prefabs hold that the code indexes, "Class._field" -> as many blank entries as the code can index.
        public static readonly Dictionary<string, Dictionary<string, int>> Arrays = new Dictionary<string, Dictionary<string, int>>
        {
            // BigThumbnailItemController.DrawData: cardImage.texture = defaultImages[(int)data.default_image_type] (a DefaultThumbnailType).
            { "CardList", new Dictionary<string, int> { { "BigThumbnailItemController.defaultImages", 3 } } },
        };

        // Where a scene or prefab puts an object the code reaches by its parent, "Class._field" -> the class's field whose object holds it,
        // "" for a holder of its own (a row of marks, a badge's frame), or "." for the class's own object (a component of it).
        public static readonly Dictionary<string, Dictionary<string, string>> Parents = new Dictionary<string, Dictionary<string, string>>
        {
            // CharaMenuController.OnEnterScene: _root.SetActive(_isEnableEvolve); _rootOld.SetActive(!_isEnableEvolve) show one layout of buttons.
            { "CharaMenu", new Dictionary<string, string>
                {
                    { "CharaMenuController.DeckEditButton", "_root" }, { "CharaMenuController.TrainingBoardButton", "_root" },
                    { "CharaMenuController.LimitBreakButton", "_root" }, { "CharaMenuController.EvolveButton", "_root" },
                    { "CharaMenuController.CardListButton", "_root" }, { "CharaMenuController.pbDiscard", "_root" }, { "CharaMenuController.pbLevelUp", "_root" },
                    { "CharaMenuController._DeckEditButton", "_rootOld" }, { "CharaMenuController._TrainingBoardButton", "_rootOld" },
                    { "CharaMenuController._LimitBreakButton", "_rootOld" }, { "CharaMenuController._CardListButton", "_rootOld" },
                    { "CharaMenuController._pbDiscard", "_rootOld" }, { "CharaMenuController._pbLevelUp", "_rootOld" },
                }
            },
            { "CardList", new Dictionary<string, string>
                {
                    // BigThumbnailItemController.DrawData: awakeMark.transform.parent holds only the marks (the others are destroyed),
                    // levelLabel.transform.parent is the level's badge; DrawSelection: selectCount.transform.parent is the count's badge.
                    { "BigThumbnailItemController.awakeMark", "" }, { "BigThumbnailItemController.levelLabel", "" },
                    { "BigThumbnailItemController.selectCount", "" },
                    // SortConditionCell.Refresh: lbToggleOn.transform.parent and lbToggleOff.transform.parent are the toggle's on and off looks.
                    { "SortConditionCell.lbToggleOn", "" }, { "SortConditionCell.lbToggleOff", "" },
                    // CardDetailLevelUpPopup.CoExecuteLevelUp: _animator.enabled = true plays the popup's own clip, whose end event reaches its AnimationEventCommon.
                    { "CardDetailLevelUpPopup._animator", "." },
                }
            },
        };

        // The components a scene or prefab holds beside the one a field names, "Class._field" -> types, or on the class's own object, "Class" -> types.
        public static readonly Dictionary<string, Dictionary<string, Type[]>> Components = new Dictionary<string, Dictionary<string, Type[]>>
        {
            { "CardList", new Dictionary<string, Type[]>
                {
                    // CardDetailController.Refresh: pbLevelUp.GetComponentInChildren<Text>().color (the button's label).
                    { "CardDetailController.pbLevelUp", new[] { typeof(UnityEngine.UI.Text) } },
                    // CardDetailController.Refresh: ImageSwitchButton.GetComponentInChildren<UIEffect>(), pbLockButtonImage/pbUnlockButtonIcon.GetComponent<UIEffect>().
                    { "CardDetailController.ImageSwitchButton", new[] { typeof(Coffee.UIExtensions.UIEffect) } },
                    { "CardDetailController.pbLockButtonImage", new[] { typeof(Coffee.UIExtensions.UIEffect) } },
                    { "CardDetailController.pbUnlockButtonIcon", new[] { typeof(Coffee.UIExtensions.UIEffect) } },
                    // CardDetailController's image taps: maskFade.GetComponent<Image>().raycastTarget.
                    { "CardDetailController.maskFade", new[] { typeof(UnityEngine.UI.Image) } },
                    // CardDetailLevelUpPopup.Init: gameObject.GetComponent<AnimationEventCommon>().endCallback.
                    { "CardDetailLevelUpPopup", new[] { typeof(AnimationEventCommon) } },
                }
            },
        };

        // The components a scene or prefab holds switched off, "Class._field", which the code switches on.
        public static readonly Dictionary<string, string[]> Disabled = new Dictionary<string, string[]>
        {
            // CardDetailLevelUpPopup.CoExecuteLevelUp: "Enabling the animator starts the level-up animation".
            { "CardList", new[] { "CardDetailLevelUpPopup._animator" } },
        };

        // The numbers and flags a scene sets on the component of a field, "Class._field._member" -> value.
        public static readonly Dictionary<string, Dictionary<string, object>> Values = new Dictionary<string, Dictionary<string, object>>
        {
            // ItemSelectorBase.OnClickItemCell: "選択可能数が0なら何もしない"; the discard list selects several cards at once.
            { "CardDiscard", new Dictionary<string, object> { { "CardDiscardController.vu4CardSelector._maxSelectableCount", 20 } } },
        };

        // The animation events a scene's clips fire and the code waits for: the clip (its trigger or state) -> the events it carries, sent when it ends.
        public static readonly Dictionary<string, Dictionary<string, string[]>> ClipEvents = new Dictionary<string, Dictionary<string, string[]>>
        {
        };

        public static readonly Dictionary<string, Type> Scenes = new Dictionary<string, Type>
        {
            { "Boot", typeof(Quaritro.Boot.BootSceneController) },
            { "Top", typeof(Quaritro.Top.TopSceneController) },
            { "NameSetting", typeof(Quaritro.NameSetting.NameSettingSceneController) },
            { "Home", typeof(Quaritro.Home.HomeController) },
            { "CardList", typeof(Quaritro.Card.CardList.CardListController) },
            { "CharaMenu", typeof(Quaritro.CharaMenu.CharaMenuController) },
            { "DeckMenu", typeof(Quaritro.Card.DeckMenu.DeckMenuController) },
            { "QuestDeckEdit", typeof(Quaritro.Card.DeckEdit.QuestDeckEdit.QuestDeckEditController) },
            { "BattleDeckEdit", typeof(Quaritro.Card.DeckEdit.BattleDeckEdit.BattleDeckEditController) },
            { "QuestAreaSelect", typeof(Quaritro.Quest.AreaSelect.QuestAreaSelectController) },
            { "QuestResultExp", typeof(Quaritro.Quest.Result.QuestResultController) },
            { "QuestDeckSelect", typeof(Quaritro.Quest.DeckSelect.QuestDeckSelectController) },
            { "QuestStageSelect", typeof(Quaritro.Quest.StageSelect.QuestStageSelectController) },
            { "QuestMain", typeof(Quaritro.Quest.Main.QuestPlayController) },
            { "CardTree", typeof(Quaritro.Card.Tree.CardTreeController) },
            { "TreeCardList", typeof(Quaritro.Card.Tree.TreeCardListController) },
            { "StorySelect", typeof(Quaritro.Story.StorySelectSceneController) },
            { "StoryPrepare", typeof(Quaritro.ScriptEngine.StoryPrepareSceneController) },
            { "GachaTop", typeof(Quaritro.Card.Gacha.GachaTopController) },
            { "GachaPlay", typeof(Quaritro.Card.Gacha.GachaPlayController) },
            { "GachaResult", typeof(Quaritro.Card.Gacha.GachaResultController) },
            { "BattleFriendSelect", typeof(Quaritro.BattleFriendSelect.BattleFriendSelectController) },
            { "BattleDeckSelect", typeof(Quaritro.Battle.BattleDeckSelectController) },
            { "BattleResult", typeof(Quaritro.Battle.Result.BattleResultController) },
            { "BattlePlay", typeof(Quaritro.Battle.Play.BattlePlayController) },
            { "AwakeCardList", typeof(Quaritro.Awake.AwakeCardListController) },
            { "AwakeDetail", typeof(Quaritro.Awake.AwakeDetailController) },
            { "MenuTop", typeof(Quaritro.Menu.MenuTopController) },
            { "ItemList", typeof(Quaritro.ItemList.ItemListController) },
            { "FavoriteDeckEdit", typeof(Quaritro.Card.DeckEdit.FavoriteDeckEdit.FavoriteDeckEditController) },
            { "FavoriteDeckZoom", typeof(Quaritro.Card.DeckEdit.FavoriteDeckEdit.FavoriteDeckZoomController) },
            { "PresentList", typeof(Quaritro.Present.PresentListController) },
            { "PresentHistory", typeof(Quaritro.Present.PresentHistoryController) },
            { "ShopList", typeof(Quaritro.Shop.ShopListController) },
            { "AlbumVoice", typeof(Quaritro.Album.Voice.AlbumVoiceListController) },
            { "AlbumIllust", typeof(Quaritro.Album.Illust.AlbumIllustListController) },
            { "CharaList", typeof(Quaritro.CharaList.CharaListController) },
            { "CharaDetail", typeof(Quaritro.CharaDetail.CharaDetailController) },
            { "AlbumCard", typeof(Quaritro.Album.Card.AlbumCardListController) },
            { "CardDiscard", typeof(Quaritro.CardDiscard.CardDiscardController) },
            { "FriendList", typeof(Quaritro.FriendList.FriendListController) },
            { "CharaDressUp", typeof(Quaritro.CharaDressUp.CharaDressUpController) },
            { "MilkHall", typeof(Quaritro.MilkHall.MilkHallSceneController) },
            { "UserDetail", typeof(Quaritro.Menu.UserDetailSceneController) },
            { "MissionList", typeof(Quaritro.MissionList.MissionListSceneController) },
            { "AlbumMovie", typeof(Quaritro.Album.Movie.AlbumMovieSceneController) },
            { "LoginBonus", typeof(Quaritro.Home.LoginBonusSceneController) },
            { "EventTop", typeof(Quaritro.EventTop.EventTopSceneController) },
            { "EventRanking", typeof(Quaritro.EventRanking.EventRankingSceneController) },
            { "EventOverview", typeof(Quaritro.EventTop.EventOverviewSceneController) },
            { "EventBattlePlay", typeof(Quaritro.Battle.Play.BattlePlayController) },
            { "DataTransfer", typeof(Quaritro.Menu.DataTransfer.DataTransferController) },
            { "Maintenance", typeof(Quaritro.MaintenanceSceneController) },
            { "LevelUpCardList", typeof(Quaritro.Card.Tree.LevelUpCardListController) },
            { "ForceUpdate", typeof(Quaritro.ForceUpdateSceneController) },
            { "TowerEventTop", typeof(Quaritro.TowerEvent.TowerEventTopSceneController) },
            { "TowerEventBattleDeckSelect", typeof(Quaritro.Battle.BattleDeckSelectController) },
            { "TowerEventBattlePlay", typeof(Quaritro.Battle.Play.BattlePlayController) },
            { "RevivalList", typeof(Quaritro.RevivalList.RevivalListController) },
            { "EvolveCardList", typeof(Quaritro.Evolve.EvolveCardListController) },
            { "EvolveDetail", typeof(Quaritro.Evolve.EvolveDetailController) },
            { "EvolvePlay", typeof(Quaritro.Evolve.EvolvePlayController) },
            { "SampleTop", typeof(CyviRen.Top.SampleTopController) },
            { "Sample1_SceneHandler", typeof(CyviRen.Sample1.Sample1Controller) },
            { "Sample2_Popup", typeof(CyviRen.Sample2.Sample2Controller) },
            { "Sample3_Alert", typeof(CyviRen.Sample3.Sample3Controller) },
            { "Sample4_Loading", typeof(CyviRen.Sample4.Sample4Controller) },
            { "Sample5_Tutorial", typeof(CyviRen.Sample5.Sample5Controller) },
            { "Sample6_Toast", typeof(CyviRen.Sample6.Sample6Controller) },
            { "Sample7_Input", typeof(CyviRen.Sample7.Sample7Controller) },
            { "Sample8_Text", typeof(CyviRen.Sample8.Sample8Controller) },
            { "Sample9_ScrollRectEx", typeof(CyviRen.Sample9.Sample9Controller) },
            { "Sample10_TransitionUIAnimation", typeof(CyviRen.Sample10.Sample10Controller) },
            { "Sample11_MultiScene_1", typeof(CyviRen.Sample11.Sample11Controller_1) },
            { "Sample11_MultiScene_2", typeof(CyviRen.Sample11.Sample11Controller_2) },
            { "Sample12_ResourceLoader", typeof(CyviRen.Sample12.Sample12Controller) },
            { "Sample13_Gauge", typeof(CyviRen.Sample13.Sample13Controller) },
            { "Sample14_ItemLister", typeof(CyviRen.Sample14.Sample14Controller) },
            { "Sample15_ItemSelector", typeof(CyviRen.Sample15.Sample15Controller) },
            { "Sample16_CardSelector", typeof(CyviRen.Sample16.Sample16Controller) },
            { "Sample17_Carousel", typeof(CyviRen.Sample17.Sample17Controller) },
            { "Sample18_FlickBanner", typeof(CyviRen.Sample18.Sample18Controller) },
            { "Sample19_CustomCarousel", typeof(CyviRen.Sample19.Sample19Controller) },
            { "Sample20_SoundPlayer", typeof(CyviRen.Sample20.Sample20Controller) },
            { "Sample21_InputComponents", typeof(CyviRen.Sample21.Sample21Controller) },
            { "Sample_Additive_CommonBg", null },
            { "StoryPlay", typeof(Quaritro.StoryPlay.StoryController) },
        };
    }
}
