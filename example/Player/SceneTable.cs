// The host's scene table: a scene is the controller class it holds (null: a scene of art alone).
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
            // EventTopSceneController.OnEnterScene: DownloadAndSetBackground(..., FindObjectsOfType<SpriteRenderer>().First(sr => sr.gameObject.name == "Background")).
            { "EventTop", new[] { "Background" } },
            // TowerEventTopSceneController.OnEnterScene: FindObjectsOfType<SpriteRenderer>().First(x => x.gameObject.name.Equals("Background")).
            { "TowerEventTop", new[] { "Background" } },
        };

        // The objects of a scene's art that the code reaches through their own Instance rather than a field, or that no field holds and that
        // run by themselves beside the scene's root (one whose RequireComponent would change the root: its CanvasGroup).
        public static readonly Dictionary<string, Type[]> Objects = new Dictionary<string, Type[]>
        {
            { "Home", new[] { typeof(Quaritro.Home.HomeCharacter) } },
            // CharaDetailController.GetAndRefresh and CharaDressUpController.OnEnterScene: HomeCharacter.Instance.Initialize(...) shows the character.
            { "CharaDetail", new[] { typeof(Quaritro.Home.HomeCharacter) } },
            { "CharaDressUp", new[] { typeof(Quaritro.Home.HomeCharacter) } },
            // AlbumVoiceListController.OnEnterScene: HomeCharacter.Instance.Initialize(...); AlbumVoiceItemController's voice button: HomeCharacter.Instance.PlayAction(data).
            { "AlbumVoice", new[] { typeof(Quaritro.Home.HomeCharacter) } },
            // ShowDuringScroll.Awake: fades its own CanvasGroup in and out with its _scrollRect's drags and scrolls (the sample's scroll view).
            { "Sample9_ScrollRectEx", new[] { typeof(CyviRen.Sample9.ShowDuringScroll) } },
        };

        // The arrays (or lists) a scene or its prefabs hold that the code indexes, "Class._field" -> as many blank entries as the code can index
        // (entries of a plain serializable class are filled as its fields would be).
        public static readonly Dictionary<string, Dictionary<string, int>> Arrays = new Dictionary<string, Dictionary<string, int>>
        {
            // BigThumbnailItemController.DrawData: defaultImages[(int)data.default_image_type], one a DefaultThumbnailType (3);
            // on every scene with big thumbnails (GachaResult, the card lists, the deck screens).
            { "CardList", new Dictionary<string, int> { { "BigThumbnailItemController.defaultImages", 3 } } },
            // TowerEventRankingDeckPopupController.DrawData: _cardGridList[0..2], one a squad (main, sub1, sub2).
            { "EventRanking", new Dictionary<string, int> { { "TowerEventRankingDeckPopupController._cardGridList", 3 } } },
            { "GachaPlay", new Dictionary<string, int>
                {
                    { "GachaEffectController._ripples", 10 },                // SetColor: _ripples[i], one a drawn card (ten at most)
                    { "CharaDetailView._charaNameHeadPosition", 10 },        // SetCardData: [nameLength - 1], names of up to ten characters (the master's hold seven)
                    { "CharaDetailView._charaSprites", 1 },                  // SetCardData waits for one of them to load its card
                    // The ten-draw's downloads show the full-screen loading view: ApplyCharaInfo: _name[_index] / _charaImageList[_index], _index < CHARA_MAX (16)
                    { "FullScreenLoadingResourceView._name", 16 },
                    { "FullScreenLoadingResourceView._charaImageList", 16 },
                } },
            // EventOverviewSceneController.OnEnterScene: _rewardCard[i], one an appeal card (the server stand-in's event has two).
            { "EventOverview", new Dictionary<string, int> { { "EventOverviewSceneController._rewardCard", 2 } } },
            { "CardTree", new Dictionary<string, int>
                {
                    // NodeDetailController.SetStoneData: the stone icon at index (stone colour 1-4) - 1, per size.
                    { "NodeDetailController.LargeStoneIconList", 4 },
                    { "NodeDetailController.MiddleStoneIconList", 4 },
                    { "NodeDetailController.SmallStoneIconList", 4 },
                    // NodeOpenEffectController.Initialize: _attributeTexture[cardType][0] and [1].
                    { "NodeOpenEffectController._powerTexture", 2 },
                    { "NodeOpenEffectController._speedTexture", 2 },
                    { "NodeOpenEffectController._techniqueTexture", 2 },
                } },
            { "BattleDeckEdit", new Dictionary<string, int>
                {
                    // SmallThumbnailItemController.DrawData: defaultImages[(int)data.default_image_type], one a DefaultThumbnailType.
                    { "SmallThumbnailItemController.defaultImages", 3 },
                } },
            // OptionTabController.Start: tabs[0], [1] and [2], one a tab of the option popup (sound, download, other).
            { "MenuTop", new Dictionary<string, int> { { "OptionTabController.tabs", 3 } } },
            // CharaDetailController.Refresh: _commentButtons[0], [1] and [2], one an intro comment.
            { "CharaDetail", new Dictionary<string, int> { { "CharaDetailController._commentButtons", 3 } } },
            // CharaDressUpController.OnEnterScene / SelectTab: _tabs[(int)TabType], one a TabType (3).
            { "CharaDressUp", new Dictionary<string, int> { { "CharaDressUpController._tabs", 3 } } },
            { "MilkHall", new Dictionary<string, int>
                {
                    // SelectMemberView.Repaint: _groupViews[i] a group of the hakoniwa deck (the server's one); SelectMemberGroupView.SetData: _cells[i] a member (five).
                    { "SelectMemberView._groupViews", 1 },
                    { "SelectMemberGroupView._cells", 5 },
                    // MapController.currentMap2D / currentMapUI: _map2DList[(int)MapType] and _mapUIList[(int)MapType], one a MapType (2);
                    // CharaPositionDataHolder.CreateDefaultData: spots[0] and spots[1] of the maps' spots (Map2DController._spots, five a map).
                    { "MapController._map2DList", 2 },
                    { "MapController._mapUIList", 2 },
                    { "Map2DController._spots", 5 },
                    // MapUIController.SetData / SetFocus: the talk buttons, one a talk position of the spots (the pair's, the specific one's).
                    { "MapUIController._talkInfos", 2 },
                } },
            // QuestStageTabCellController.Awake / Initialize: [0] the selected tab's look, [1] the unselected one's, in each list.
            { "QuestStageSelect", new Dictionary<string, int> { { "QuestStageTabCellController.LabelList", 2 }, { "QuestStageTabCellController.ClearIcon", 2 },
                { "QuestStageTabCellController.CompleteIcon", 2 }, { "QuestStageTabCellController.MissionInfo", 2 }, { "QuestStageTabCellController.StageName", 2 },
                { "QuestStageTabCellController.MissionOff", 2 }, { "QuestStageTabCellController.MissionOn", 2 }, { "QuestStageTabCellController.TalkOff", 2 },
                { "QuestStageTabCellController.TalkOn", 2 }, { "QuestStageTabCellController.ButtonImage", 2 }, { "QuestStageTabCellController.Unlock", 2 },
                { "QuestStageTabCellController.NoticeBadge", 2 },
                // QuestStartButtonBalloonController.SetInfo: _balloonSettings.FirstOrDefault(d => d.type == descriptionType), one setting a DescriptionType the server's quests give
                // (None: no item; Notice: a stage an item opens), their types in Values.
                { "QuestStartButtonBalloonController._balloonSettings", 2 } } },
            // QuestPlaySelectButtonController.Awake: _buttonSpriteList[0..3], one a DropType (red, blue, green, none);
            // FesEncountBattleController.Awake: _attributeIcons[0..2], one a CardType (red, blue, green).
            { "QuestMain", new Dictionary<string, int> { { "QuestPlaySelectButtonController._buttonSpriteList", 4 }, { "FesEncountBattleController._attributeIcons", 3 },
                // QuestPlayTutorialController.Awake: _tutorialImage[0] and [1], the slide and tap headers of the routine quest's tutorial.
                { "QuestPlayTutorialController._tutorialImage", 2 },
                // FesEncountBattleController.Awake: _strengthParts[0..3], one a BattleType (light, middle, strong, strongest).
                { "FesEncountBattleController._strengthParts", 4 },
                // QuestPlayController.Init / SetCharaInfo: _charaGroupList[i], one a choice of the wave (left, right).
                { "QuestPlayController._charaGroupList", 2 },
                // QuestPlayTalkGaugeController.Awake: _talkIconList[0..2] (the marks 10, 50, 100) and _talkGaugeImageList[0..2] (one to three marks).
                { "QuestPlayTalkGaugeController._talkIconList", 3 }, { "QuestPlayTalkGaugeController._talkGaugeImageList", 3 },
                // QuestPlayOptionMenuPopup.Init: _missionLabel[i] and _missionIcon[i], one a mission of the quest (three).
                { "QuestPlayOptionMenuPopup._missionLabel", 3 }, { "QuestPlayOptionMenuPopup._missionIcon", 3 } } },
            // ResultMissionController.Initialize / StartAnimation: DiamondList[i] and MissionClearEffectList[i], one a mission of the quest (three).
            { "QuestResultExp", new Dictionary<string, int> { { "ResultMissionController.DiamondList", 3 }, { "ResultMissionController.MissionClearEffectList", 3 } } },
            // StoryPartTabController.Initialize: a tab and a badge a StoryPartCategory (5), indexed by the category.
            // StoryCardSelectController.InitializeTabs / OnSelectTab: the other tab's small tabs, one a StoryOtherCategory (card, quest).
            { "StorySelect", new Dictionary<string, int> { { "StoryPartTabController._tabs", 5 }, { "StoryPartTabController._badges", 5 },
                { "StoryCardSelectController._tabs", 2 },
                // TutorialFocusView.SetMaskImage: _focusTextures[(int)shape], one a TutorialFocusShape (circle, rectangle); the tutorial's focus on every scene it guides.
                { "TutorialFocusView._focusTextures", 2 } } },
            { "BattleFriendSelect", new Dictionary<string, int>
                {
                    { "CooperatorListerCell.attrs2", 3 },                    // DrawData: attrs2[(int)enemyColor - 1], one a CardType (red, green, blue)
                    { "SmallThumbnailItemController.defaultImages", 3 },     // SmallThumbnailItemController.DrawData: defaultImages[(int)data.default_image_type]
                } },
            // TowerEventBattleDeckSelectViewController.AdjustMarginParamText: _paramTexts.Max(...), the parameter texts it lines up (the specify and boost ones).
            // BattleDeckSelectCommonController.Refresh / SetToggleEvent / SetDeckActive: _toggleList[i] and _deckList[i], one a squad (main, sub1, sub2).
            { "TowerEventBattleDeckSelect", new Dictionary<string, int> { { "TowerEventBattleDeckSelectViewController._paramTexts", 2 },
                { "BattleDeckSelectCommonController._toggleList", 3 }, { "BattleDeckSelectCommonController._deckList", 3 } } },
            { "BattleDeckSelect", new Dictionary<string, int>
                {
                    { "BattleDeckSelectController._toggleList", 3 },         // Refresh / SetToggleEvent: _toggleList[i], one a squad of the deck (main, sub1, sub2)
                    { "BattleDeckSelectSetController.DeckControllerList", 3 }, // Initialize: one BattleDeckController a squad, deck_list[index]
                    { "BattleDeckSelectController._deckList", 3 },           // SetDeckActive: _deckList[i], one a squad
                    // OnEnterScene (an event's battle, the tower's): goEnemyStrengthParts[0..2], one a BattleType shown (middle, strong, strongest).
                    { "BattleDeckSelectController.goEnemyStrengthParts", 3 },
                    // BattleDeckSelectSkillConfirmPopup.Init / Refresh: _tabs[(int)mainSub] and _badges[(int)mainSub], one a MainSub (main, sub1, sub2);
                    // the skill check popup of the deck selects and the deck edit's link skill popup.
                    { "BattleDeckSelectSkillConfirmPopup._tabs", 3 }, { "BattleDeckSelectSkillConfirmPopup._badges", 3 },
                } },
            { "BattlePlay", new Dictionary<string, int>
                {
                    // BattlePlayEffectController.Init: _leaderSprite[0] / _friendSprite[0] are laid out as the leader's and the helper's pictures.
                    { "BattlePlayEffectController._leaderSprite", 1 }, { "BattlePlayEffectController._friendSprite", 1 },
                    // Init: _charaSprite[i], _charaFinishSprite[i], _cutinCharaRoot[i], _cutinAnimatorController[i], one a card of the main squad (five).
                    { "BattlePlayEffectController._charaSprite", 5 }, { "BattlePlayEffectController._charaFinishSprite", 5 },
                    { "BattlePlayEffectController._cutinCharaRoot", 5 }, { "BattlePlayEffectController._cutinAnimatorController", 5 },
                    // Init: _cutinCharaPrefab[m_chara_id - 1], one a character (the server's go up to 72).
                    { "BattlePlayEffectController._cutinCharaPrefab", 72 },
                    // Init: _linkSkillList[i] (its iconSprite[j], one a character of the skill) and _linkSkillRootPosition[count - 1],
                    // one a skill of the main squad: its deck skill and its link skills (the server's squads bring two at most).
                    { "BattlePlayEffectController._linkSkillList", 2 }, { "LinkSkillObject.iconSprite", 2 },
                    { "BattlePlayEffectController._linkSkillRootPosition", 2 },
                    // BattlePlayTapButtonGroupController.Init: _buttonControllerList[Random.Range(0, Count)], the bonus round's five buttons.
                    { "BattlePlayTapButtonGroupController._buttonControllerList", 5 },
                    // BattlePlayTapButtonController.Initialize: _kanjiNumberList[_buttonNumber - 1], one a button number (1-5).
                    { "BattlePlayTapButtonController._kanjiNumberList", 5 },
                } },
            // ShopUseMedalTabController.Initialize: tabs[0..3], one a TabType (Card, Jewel, BGM, Voice);
            // ShopListController.OnEnterScene: the gem counters, one label each (_purchaseGemLabel: the paid gems, _freeGemLabel: all gems).
            // BigThumbnailItemController / SmallThumbnailItemController.DrawData: defaultImages[(int)data.default_image_type] (the card exchanges' thumbnails).
            { "ShopList", new Dictionary<string, int> { { "ShopUseMedalTabController.tabs", 4 }, { "ShopListController._purchaseGemLabel", 1 }, { "ShopListController._freeGemLabel", 1 },
                { "BigThumbnailItemController.defaultImages", 3 }, { "SmallThumbnailItemController.defaultImages", 3 } } },
            // ItemListTabController.Start / SelectTab: tabs[0..2], the recovery, growth and others tabs.
            { "ItemList", new Dictionary<string, int> { { "ItemListTabController.tabs", 3 } } },
            // SmallThumbnailItemController.DrawData: defaultImages[(int)data.default_image_type], a present card's thumbnail (PresentItemCell, PresentHistoryCell, ReceivePopup).
            { "PresentList", new Dictionary<string, int> { { "SmallThumbnailItemController.defaultImages", 3 } } },
            { "PresentHistory", new Dictionary<string, int> { { "SmallThumbnailItemController.defaultImages", 3 } } },
            // TransitionUIController.Awake: each of _transitionUIGroupObjects' ITransitionUIGroup shows and hides with the transition (the sample's one group).
            { "Sample10_TransitionUIAnimation", new Dictionary<string, int> { { "TransitionUIController._transitionUIGroupObjects", 1 } } },
            // Sample13Controller.SetCharaData: _levelUpViews[i], one a character of _charaDataJson (Values below: two).
            { "Sample13_Gauge", new Dictionary<string, int> { { "Sample13Controller._levelUpViews", 2 } } },
            // CharaSelectorCell.DrawData: _charaTextures[data.chara_id - 1], one a chara_id (Sample16Controller.OnEnterScene: 1 to 5).
            { "Sample16_CardSelector", new Dictionary<string, int> { { "CharaSelectorCell._charaTextures", 5 } } },
            // Sample17Controller.OnEnterScene: _carousel.ScrollTo(2, true), "the carousel needs at least 3 items": its own (CarouselBase.Init: SetItemList(_initialItems)).
            { "Sample17_Carousel", new Dictionary<string, int> { { "Sample17Controller._carousel._initialItems", 3 } } },
            // ScrollBannerCell.DrawData: _bannerTextures[data.image_id - 1], "_bannerTextures must hold at least 5 textures".
            { "Sample18_FlickBanner", new Dictionary<string, int> { { "ScrollBannerCell._bannerTextures", 5 } } },
            // ExpandCarousel.ExecScrollTo enlarges the centred one of the scene's carousel's own items (Holds below), the centre and its two neighbours.
            { "Sample19_CustomCarousel", new Dictionary<string, int> { { "Sample19_CustomCarousel._initialItems", 3 } } },
            // NumericStepper.Awake: each _buttonInfoList entry's button adds its gain (Values below): the stepper's plus and minus buttons.
            { "Sample21_InputComponents", new Dictionary<string, int> { { "Sample21Controller._stepper._buttonInfoList", 2 } } },
        };

        // The objects of a scene that sit in a blank object of their own ("Class._field"): the code shows or hides them through
        // their parent, or adds copies of them there (Instantiate(x, x.transform.parent)) and clears it of all but them.
        public static readonly Dictionary<string, string[]> Nested = new Dictionary<string, string[]>
        {
            // GachaTopController.Refresh: GemPay / GemFree / lbPoint .transform.parent.gameObject.SetActive(...)
            { "GachaTop", new[] { "GachaTopController.GemPay", "GachaTopController.GemFree", "GachaTopController.lbPoint" } },
            // BigThumbnailItemController.DrawData / DrawSelection: levelLabel / awakeMark / selectCount .transform.parent.gameObject.SetActive(...);
            // DrawData also clears awakeMark's parent of all but it, then adds a copy a limit break. On every scene with big thumbnails.
            // SortConditionCell.Refresh: lbToggleOn.transform.parent and lbToggleOff.transform.parent are the toggle's on and off looks.
            { "CardList", new[] { "BigThumbnailItemController.levelLabel", "BigThumbnailItemController.awakeMark", "BigThumbnailItemController.selectCount",
                "SortConditionCell.lbToggleOn", "SortConditionCell.lbToggleOff" } },
            // AwakeDetailController.GetAndRefresh: clears AfterBell's parent of all but it on a change of selection; both bells,
            // and those of its AwakeResultPopup (SetData), get a copy a limit break beside them.
            { "AwakeDetail", new[] { "AwakeDetailController.BeforeBell", "AwakeDetailController.AfterBell", "AwakeResultPopup.BeforeBell", "AwakeResultPopup.AfterBell" } },
            // AreaController.DrawData: LpCost.transform.parent and _weekLabel.transform.parent are the cost and day rows it shows or hides.
            { "QuestAreaSelect", new[] { "AreaController.LpCost", "AreaController._weekLabel" } },
            // QuestDeckSelectCardItemContoller.Initialize: lbKizunaRank.transform.parent.parent is the bond panel (TrustObj, Parents below), shown for a filled slot;
            // BigThumbnailItemController.DrawData: levelLabel / awakeMark / selectCount .transform.parent, as on CardList.
            { "QuestDeckSelect", new[] { "QuestDeckSelectCardItemContoller.lbKizunaRank", "BigThumbnailItemController.levelLabel", "BigThumbnailItemController.awakeMark",
                "BigThumbnailItemController.selectCount" } },
            // QuestDeckEditCardController.DisplayUpdate: the bond label's parent is shown only for a filled slot.
            { "QuestDeckEdit", new[] { "QuestDeckEditCardController.lbKizunaRank" } },
            // SmallThumbnailItemController.DrawData: levelLabel / awakeMark .transform.parent, as for the big thumbnails.
            { "BattleDeckEdit", new[] { "SmallThumbnailItemController.levelLabel", "SmallThumbnailItemController.awakeMark" } },
            // ChapterSetCell.DrawData: clears AfterHalfChapterObject's parent of all but it, then adds a copy a second-half route there.
            // StorySelectSceneController.RefreshStoryKey: the key counter's parent is hidden on the tabs that use no key.
            { "StorySelect", new[] { "ChapterSetCell.AfterHalfChapterObject", "StorySelectSceneController._keyAmountText" } },
            // EventRankingBonusCell.DrawBonusIcons: clears _bonusIcon's parent of all but it, then adds a copy a ranking bonus there.
            { "EventRanking", new[] { "EventRankingBonusCell._bonusIcon" } },
            // SmallThumbnailItemController.DrawData: levelLabel / awakeMark .transform.parent, as for the big thumbnails (the helpers' cards).
            { "BattleFriendSelect", new[] { "SmallThumbnailItemController.levelLabel", "SmallThumbnailItemController.awakeMark" } },
            // ShopBuyItemsPopup.Refresh: imgItemIcon.transform.parent.gameObject.SetActive(...), the item icon's frame, hidden for a card;
            // SmallThumbnailItemController.DrawData: levelLabel / awakeMark .transform.parent, as for the big thumbnails (a card exchange's thumbnail).
            { "ShopList", new[] { "ShopBuyItemsPopup.imgItemIcon", "SmallThumbnailItemController.levelLabel", "SmallThumbnailItemController.awakeMark",
                "BigThumbnailItemController.levelLabel", "BigThumbnailItemController.awakeMark", "BigThumbnailItemController.selectCount" } },
        };

        // The components a scene's object ("Class._field", or the scene's name for its root) holds beside its field's own, which the code takes from it or its copies (GetComponent); its field's own type named: that object is filled as deep as a scene's own, where it lies deeper than the blanks reach.
        public static readonly Dictionary<string, Dictionary<string, Type[]>> Holds = new Dictionary<string, Dictionary<string, Type[]>>
        {
            { "GachaTop", new Dictionary<string, Type[]>
                {
                    { "GachaTicketButtonController.GachaButton", new[] { typeof(RALDATOR.UI.GraphicColorTransition) } },   // Initialize: GetComponent<GraphicColorTransition>()
                    { "GachaTicketConfirmPopup._ticketCostListerView", new[] { typeof(UnityEngine.UI.ScrollRect) } },        // SetData: GetComponent<ScrollRect>()
                    // PlayPointGachaTutorial: the draw button's transform.parent.GetComponent<HorizontalLayoutGroup>(); CarouselBase.SetFlickEvent: "FlickInput not found in item!"
                    { "GachaCellController", new[] { typeof(UnityEngine.UI.HorizontalLayoutGroup), typeof(RALDATOR.UI.FlickInput) } },
                } },
            { "GachaResult", new Dictionary<string, Type[]>
                {
                    { "GachaResultController.Card", new[] { typeof(Quaritro.Card.BigThumbnailItemController) } },                  // OnAppearScene: clone.GetComponent<BigThumbnailItemController>()
                    { "GachaResultController.GachaButtonSingle", new[] { typeof(RALDATOR.UI.GraphicColorTransition) } },     // SetGachaButton: GetComponent<GraphicColorTransition>()
                    { "GachaResultController.GachaButtonMultiple", new[] { typeof(RALDATOR.UI.GraphicColorTransition) } },
                    // PlayPointGachaTutorial: EndButton.transform.parent.GetComponent<HorizontalLayoutGroup>(), the scene's button row (the root, in the blank art).
                    { "GachaResult", new[] { typeof(UnityEngine.UI.HorizontalLayoutGroup) } },
                } },
            // BonusIcon.DrawData: _goItemIcon.GetComponent<Image>().enabled (EventTop's next bonus, EventRanking's bonus lists).
            { "EventTop", new Dictionary<string, Type[]> { { "BonusIcon._goItemIcon", new[] { typeof(UnityEngine.UI.Image) } } } },
            { "EventRanking", new Dictionary<string, Type[]>
                {
                    { "BonusIcon._goItemIcon", new[] { typeof(UnityEngine.UI.Image) } },
                    // EventRankingTab.Initialize: a tab's copy is a Toggle.
                    { "EventRankingTabController._tab", new[] { typeof(UnityEngine.UI.Toggle) } },
                    // EventPointBonusCell.DrawData: _goAchievedLabel.GetComponent<Image>().color.
                    { "EventPointBonusCell._goAchievedLabel", new[] { typeof(UnityEngine.UI.Image) } },
                    // EventRankingUserCell.DrawData: Instantiate(_cardThumbnail, transform).GetComponent<SmallThumbnailItemController>() and its GetComponent<CommonButtonAction>().
                    { "EventRankingUserCell._cardThumbnail", new[] { typeof(Quaritro.Card.SmallThumbnailItemController), typeof(RALDATOR.UI.CommonButtonAction) } },
                } },
            // EventOverviewSceneController.OnEnterScene: Instantiate(_specifyCard, _cardLayout).GetComponent<SmallThumbnailItemController>().
            { "EventOverview", new Dictionary<string, Type[]> { { "EventOverviewSceneController._specifyCard", new[] { typeof(Quaritro.Card.SmallThumbnailItemController) } } } },
            { "CardTree", new Dictionary<string, Type[]>
                {
                    // CardTreeController.DrawTree: Instantiate(NodeIcon, ...).GetComponent<NodeController>().
                    { "CardTreeController.NodeIcon", new[] { typeof(Quaritro.Card.Tree.NodeController) } },
                    // NodeOpenEffectController.Play and Anim_End: _NodeOpenSpecialEffectRoot.GetComponent<GraphicCollider>().
                    { "NodeOpenEffectController._NodeOpenSpecialEffectRoot", new[] { typeof(RALDATOR.UI.GraphicCollider) } },
                    // CardTreeController.PlayCardTreeTutorial: GetComponentInChildren<ScrollRectEx>().enabled = false, the board's scroll.
                    { "CardTreeController.Scroll", new[] { typeof(RALDATOR.UI.ScrollRectEx) } },
                } },
            { "QuestDeckEdit", new Dictionary<string, Type[]>
                {
                    // The scene's canvas: QuestDeckEditCardController.OnTapCard turns its GraphicRaycaster off while the picker opens.
                    { "QuestDeckEdit", new[] { typeof(UnityEngine.UI.GraphicRaycaster) } },
                    // QuestDeckEditTabController.Initialize: a tab's copy is a Toggle.
                    { "QuestDeckEditTabController.TabObject", new[] { typeof(UnityEngine.UI.Toggle) } },
                    // QuestDeckController.CreateCardObject: a slot's copy holds its QuestDeckEditCardController.
                    { "QuestDeckController.CardObject", new[] { typeof(Quaritro.Card.DeckEdit.QuestDeckEdit.QuestDeckEditCardController) } },
                    // QuestDeckEditCardController.DisplayUpdate: the thumbnail's copy holds its BigThumbnailItemController.
                    { "QuestDeckEditCardController._thumbnail", new[] { typeof(Quaritro.Card.BigThumbnailItemController) } },
                } },
            { "BattleDeckEdit", new Dictionary<string, Type[]>
                {
                    // BattleDeckEditTabController.Initialize: a tab's copy is a Toggle.
                    { "BattleDeckEditTabController.TabObject", new[] { typeof(UnityEngine.UI.Toggle) } },
                    // The tabs' ToggleGroup (ToggleGroups below), on the tab controller's object; its allowSwitchOff in Values.
                    { "BattleDeckEditController.TabController", new[] { typeof(UnityEngine.UI.ToggleGroup) } },
                    // BattleDeckSetController.Initialize: a squad's copy holds its BattleDeckController.
                    { "BattleDeckSetController.DeckObject", new[] { typeof(Quaritro.Card.DeckEdit.BattleDeckEdit.BattleDeckController) } },
                    // BattleDeckController.CreateCardObject: a slot's copy holds its SmallThumbnailItemController.
                    { "BattleDeckController.CardObject", new[] { typeof(Quaritro.Card.SmallThumbnailItemController) } },
                } },
            { "FavoriteDeckEdit", new Dictionary<string, Type[]>
                {
                    // FavoriteDeckEditController.OnEnterScene: a slot's copy holds its BigThumbnailItemController.
                    { "FavoriteDeckEditController.FavoriteCardObject", new[] { typeof(Quaritro.Card.BigThumbnailItemController) } },
                } },
            { "FavoriteDeckZoom", new Dictionary<string, Type[]>
                {
                    // The scene's canvas: FavoriteDeckZoomController's double tap turns its GraphicRaycaster off during the fade.
                    { "FavoriteDeckZoom", new[] { typeof(UnityEngine.UI.GraphicRaycaster) } },
                    // FavoriteDeckZoomController.OnEnterScene: a card's copy holds its CardImageController.
                    { "FavoriteDeckZoomController.CardObject", new[] { typeof(Quaritro.Card.CardImageController) } },
                } },
            { "QuestAreaSelect", new Dictionary<string, Type[]>
                {
                    // QuestAreaSelectController's tab callbacks: ListController.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0.
                    { "QuestAreaSelectController.ListController", new[] { typeof(UnityEngine.UI.ScrollRect) } },
                } },
            { "QuestStageSelect", new Dictionary<string, Type[]>
                {
                    // QuestStageSelectTabController.Initialize: a tab's copy holds its QuestStageTabCellController and Toggle.
                    { "QuestStageSelectTabController.TabObject", new[] { typeof(Quaritro.Quest.StageSelect.QuestStageTabCellController), typeof(UnityEngine.UI.Toggle) } },
                    // QuestStageSelectController.Refresh: StageLister.GetComponent<CanvasGroup>() hides the stages in battle mode.
                    { "QuestStageSelectController.StageLister", new[] { typeof(UnityEngine.CanvasGroup) } },
                    // CarouselBase.SetFlickEvent: "FlickInput not found in item!", on each stage's cell of the stage lister's carousel.
                    { "QuestStageController", new[] { typeof(RALDATOR.UI.FlickInput) } },
                    // That carousel is the controller's QuestStageCarousel (Shared below): its SetOnFlick and ScrollTo (QuestStageSelectController.cs:149, 362).
                    { "QuestStageSelectController.StageLister._carousel", new[] { typeof(Quaritro.Quest.StageSelect.QuestStageCarousel) } },
                } },
            { "QuestDeckSelect", new Dictionary<string, Type[]>
                {
                    // QuestDeckSelectCardItemContoller.Initialize: Instantiate(cardThumbnail, transform).GetComponent<BigThumbnailItemController>().
                    { "QuestDeckSelectCardItemContoller.cardThumbnail", new[] { typeof(Quaritro.Card.BigThumbnailItemController) } },
                    // QuestDeckSelectController.DisplayMissionData: a mission label's copy GetComponent<Text>().
                    { "QuestDeckSelectController.MissionLabel", new[] { typeof(UnityEngine.UI.Text) } },
                    // CarouselBase.SetFlickEvent: "FlickInput not found in item!", on each deck's cell of the deck lister's carousel.
                    { "QuestDeckCellController", new[] { typeof(RALDATOR.UI.FlickInput) } },
                } },
            { "QuestMain", new Dictionary<string, Type[]>
                {
                    // QuestPlayController.OnEnterScene: _startEffect.GetComponent<AnimationEventCommon>().endCallback, the wave's start effect;
                    // WaveProgress: _startEffect.SetActive(true) plays its animator's clip (ClipEvents below).
                    { "QuestPlayController._startEffect", new[] { typeof(AnimationEventCommon), typeof(UnityEngine.Animator) } },
                    // QuestPlayController.CheckTalkExp: _questPlayTalkStartEffect.SetActive(true), then its GetComponent<AnimationEventCommon>().endCallback starts the talk.
                    { "QuestPlayController._questPlayTalkStartEffect", new[] { typeof(AnimationEventCommon), typeof(UnityEngine.Animator) } },
                    // QuestJewelDropController.GetJewel: _jewelImage.GetComponent<WiggleEffect>().enabled = false before the jewel flies.
                    { "QuestJewelDropController._jewelImage", new[] { typeof(Quaritro.WiggleEffect) } },
                    // QuestPlayController.SetCallback: _dragTarget.GetComponent<GraphicCollider>().AddEventListener(EndDrag, ...).
                    { "QuestPlayController._dragTarget", new[] { typeof(RALDATOR.UI.GraphicCollider) } },
                } },
            { "QuestResultExp", new Dictionary<string, Type[]>
                {
                    // QuestResultExpController.DisplayCardData / DisplayCharaData: a row's copy holds its MemberRankController (a card) or
                    // MemberKizunaRankController (a bond) and the CanvasGroup it fades in.
                    { "QuestResultExpController.MemberObject", new[] { typeof(Quaritro.Quest.Result.MemberRankController), typeof(UnityEngine.CanvasGroup) } },
                    { "QuestResultExpController._ptKizunaGauge", new[] { typeof(Quaritro.Quest.Result.MemberKizunaRankController), typeof(UnityEngine.CanvasGroup) } },
                    // ResultBonusListController.Initialize: a reward's copy of BonusObject GetComponent's its ResultBonusController (QuestResultExp, BattleResult).
                    { "ResultBonusListController.BonusObject", new[] { typeof(Quaritro.ResultBonusController) } },
                    // QuestResultRewardController.OnTap: its tap prompt's screen is a button (Clicks below).
                    { "QuestResultRewardController.TapImage", new[] { typeof(UnityEngine.UI.Button) } },
                } },
            { "Home", new Dictionary<string, Type[]>
                {
                    // GaugeLoop.gauge: GetComponent<IGauge>() (its RequireComponent); the bond popup's LevelUpGaugeView (HomeCharacter.OnClickImp).
                    { "LevelUpGaugeView._expGauge", new[] { typeof(RALDATOR.UI.FilledGauge) } },
                    // CarouselBase.SetFlickEvent: "FlickInput not found in item!", on each banner's cell (BannerViewMain, BannerViewSub).
                    { "FlickBannerCell", new[] { typeof(RALDATOR.UI.FlickInput) } },
                } },
            { "MenuTop", new Dictionary<string, Type[]>
                {
                    // The option popup's tabs (OptionTabController.Start) sit in the popup.
                    { "OptionPopupController", new[] { typeof(Quaritro.Menu.OptionTabController) } },
                    // VolumeController.Awake loads each slider from SoundManager and saves its changes (the popup's labels and mute buttons read the sliders).
                    { "OptionPopupController._bgmSlider", new[] { typeof(Quaritro.Menu.VolumeController) } },
                    { "OptionPopupController._seSlider", new[] { typeof(Quaritro.Menu.VolumeController) } },
                    { "OptionPopupController._voiceSlider", new[] { typeof(Quaritro.Menu.VolumeController) } },
                } },
            { "CharaDressUp", new Dictionary<string, Type[]>
                {
                    // CostumeItemCell.DrawData: _lockIconGO.GetComponent<Image>().color, the lock icon of a costume not held.
                    { "CostumeItemCell._lockIconGO", new[] { typeof(UnityEngine.UI.Image) } },
                } },
            { "CardList", new Dictionary<string, Type[]>
                {
                    // GaugeBase.Init / SetValue: UpdateGauge(_currentGauge, ...) (FilledGauge.cs:17), the card image's limit break gauge with its images,
                    // however deep the card image lies (a card detail's level-up popup); on every scene with card images.
                    { "CardImageController._limitBreakGauge", new[] { typeof(RALDATOR.UI.FilledGauge) } },
                    // CardDetailController.Refresh: pbLevelUp.GetComponentInChildren<Text>().color (the button's label).
                    { "CardDetailController.pbLevelUp", new[] { typeof(UnityEngine.UI.Text) } },
                    // CardDetailController.Refresh: ImageSwitchButton.GetComponentInChildren<UIEffect>(), pbLockButtonImage/pbUnlockButtonIcon.GetComponent<UIEffect>().
                    { "CardDetailController.ImageSwitchButton", new[] { typeof(Coffee.UIExtensions.UIEffect) } },
                    { "CardDetailController.pbLockButtonImage", new[] { typeof(Coffee.UIExtensions.UIEffect) } },
                    { "CardDetailController.pbUnlockButtonIcon", new[] { typeof(Coffee.UIExtensions.UIEffect) } },
                    // CardDetailController's image taps: maskFade.GetComponent<Image>().raycastTarget.
                    { "CardDetailController.maskFade", new[] { typeof(UnityEngine.UI.Image) } },
                    // CardDetailLevelUpPopup.Init: gameObject.GetComponent<AnimationEventCommon>().endCallback (on the class's own object).
                    { "CardDetailLevelUpPopup", new[] { typeof(AnimationEventCommon) } },
                } },
            { "MilkHall", new Dictionary<string, Type[]>
                {
                    // SelectMemberCharaCell.SetData: _cardThumb.DrawData reads its images (cardImage, defaultImage), five levels under the scene.
                    { "SelectMemberCharaCell._cardThumb", new[] { typeof(Quaritro.Card.SmallThumbnailItemController) } },
                    // SelectCardPopup.Awake / SetData: _selector's list (RecycleGridScroll.Init reads its _itemPrototype), deeper than the blanks reach.
                    { "SelectCardPopup._selector", new[] { typeof(Quaritro.MilkHall.CardSelector) } },
                    // RankRewardListCell: Instantiate(_itemPrototype, ...).SetData writes its texts, deeper than the blanks reach.
                    { "RankRewardListCell._itemPrototype", new[] { typeof(Quaritro.MilkHall.RankRewardIcon) } },
                } },
            // NavigationController.SetCharaName: _charaName.GetComponentInChildren<Text>() while it is hidden (the albums' header: the character's name).
            { "AlbumIllust", new Dictionary<string, Type[]> { { "NavigationController._charaName", new[] { typeof(UnityEngine.UI.Text) } } } },
            // AlbumVoiceItemController.DrawData: _voiceButton.GetComponent<Image>() (greyed when the voice can't play) and GetComponent<CommonButtonAction>() (its sound).
            { "AlbumVoice", new Dictionary<string, Type[]> { { "AlbumVoiceItemController._voiceButton", new[] { typeof(UnityEngine.UI.Image), typeof(RALDATOR.UI.CommonButtonAction) } } } },
            { "StorySelect", new Dictionary<string, Type[]>
                {
                    // StoryButtonController: a locked story's popups (prefabs) lie deeper than the blanks reach on the character tab (their Awake and Initialize read their parts).
                    { "StoryButtonController._otherReleaseConditionPopup", new[] { typeof(Quaritro.Story.Card.StoryOtherReleaseConditionPopup) } },
                    { "StoryButtonController._romanReleaseConditionPopup", new[] { typeof(Quaritro.Story.StorySecondReleaseConditonPopup) } },
                    // StoryButtonController.ShowPopup: a character story's key popups, whose Initialize reads their parts (StoryUseKeyConfirmPopup.cs:46, StoryReleaseConditionPopup.cs:25).
                    { "StoryButtonController._pfUseKeyPopup", new[] { typeof(Quaritro.Story.StoryUseKeyConfirmPopup) } },
                    { "StoryButtonController._pfKeyShortagePopup", new[] { typeof(Quaritro.Story.StoryReleaseConditionPopup) } },
                    // StorySelectSceneController.RefreshStoryPart / OnEnterScene: each tab's panel GetComponent's its StoryPartSelectControllerBase.
                    { "StorySelectSceneController._storyMain", new[] { typeof(Quaritro.Story.Main.StoryMainSelectController) } },
                    { "StorySelectSceneController._storyRoman", new[] { typeof(Quaritro.Story.Roman.StoryRomanSelectController) } },
                    { "StorySelectSceneController._storyCard", new[] { typeof(Quaritro.Story.Card.StoryCardSelectController) } },
                    { "StorySelectSceneController._storyEvent", new[] { typeof(Quaritro.Story.Events.StoryEventsSelectController) } },
                    { "StorySelectSceneController._storyCampaign", new[] { typeof(Quaritro.Story.Campaign.StoryCampaignSelectController) } },
                    // StoryMainSelectController.CoInitialize / OnSelectSeason / OnSelectChapter: the season, chapter and story panels' controllers.
                    { "StoryMainSelectController.SeasonSelect", new[] { typeof(Quaritro.Story.StorySeasonListController) } },
                    { "StoryMainSelectController.ChapterSelect", new[] { typeof(Quaritro.Story.Main.ChapterSelect.ChapterSelectController) } },
                    { "StoryMainSelectController.StorySelect", new[] { typeof(Quaritro.Story.Main.StorySelect.StoryRouteController) } },
                    // StorySeasonListController.Initialize: a season button's copy GetComponent's its StorySeasonController.
                    // StorySeasonController.Initialize: ButtonImage.transform.parent.GetComponent<Graphic>(), the image of the season's own button (Same below).
                    { "StorySeasonListController.SeasonBtn", new[] { typeof(Quaritro.Story.StorySeasonController), typeof(UnityEngine.UI.Image) } },
                    // ChapterController.Initialize: gameObject.GetComponent<Button>(), a chapter is its button.
                    { "ChapterController", new[] { typeof(UnityEngine.UI.Button) } },
                    // ChapterSetCell.DrawData: a second half's copy GetComponent's its ChapterController.
                    { "ChapterSetCell.AfterHalfChapterObject", new[] { typeof(Quaritro.Story.Main.ChapterSelect.ChapterController) } },
                } },
            { "RevivalList", new Dictionary<string, Type[]>
                {
                    // BonusIcon.displayItemIcon: _goItemIcon.GetComponent<Image>().enabled (the appeal bonuses' and the point bonus list's icons).
                    { "BonusIcon._goItemIcon", new[] { typeof(UnityEngine.UI.Image) } },
                    // RevivalPointBonusListPopup.Refresh: _pointBonusListController.SetItemListWithData (RecycleGridScroll.Init reads its _itemPrototype), deeper than the blanks reach.
                    { "RevivalPointBonusListPopup._pointBonusListController", new[] { typeof(Quaritro.EventRanking.EventPointBonusListController) } },
                    // RevivalAppealBonusListerCell.DrawData / EventPointBonusCell.DrawData: the bonus icon's parts (BonusIcon.DrawData), deeper than the blanks reach.
                    { "RevivalAppealBonusListerCell._BonusIcon", new[] { typeof(Quaritro.RevivalList.RevivalAppealBonusIcon) } },
                    { "EventPointBonusCell._bonusIcon", new[] { typeof(Quaritro.Common.BonusIcon) } },
                    // EventPointBonusCell.DrawData: _goAchievedLabel.GetComponent<Image>().color.
                    { "EventPointBonusCell._goAchievedLabel", new[] { typeof(UnityEngine.UI.Image) } },
                } },
            { "StoryPrepare", new Dictionary<string, Type[]>
                {
                    // StoryPrepareSceneController.Awake: _effectRoot.GetComponent<AnimationEventCommon>().endCallback starts the story
                    // when the title's clip (the mask's tap: FinishTrigger) ends.
                    { "StoryPrepareSceneController._effectRoot", new[] { typeof(AnimationEventCommon) } },
                } },
            { "BattleFriendSelect", new Dictionary<string, Type[]>
                {
                    // CooperatorListerCell.DrawData: the thumbnail's copy holds its SmallThumbnailItemController.
                    { "CooperatorListerCell.thumbnail", new[] { typeof(Quaritro.Card.SmallThumbnailItemController) } },
                } },
            // BattleDeckSelectCommonController.GetAndRefresh: _viewController (a BattleDeckSelectViewControllerBase) is the tower's view in its deck select.
            { "TowerEventBattleDeckSelect", new Dictionary<string, Type[]>
                {
                    { "BattleDeckSelectCommonController._viewController", new[] { typeof(Quaritro.Battle.TowerEventBattleDeckSelectViewController) } },
                    // TowerEventBattleDeckSelectViewController.SetBattleInfo: _successBalloon.GetComponent<Image>().color, the expectation's balloon.
                    { "TowerEventBattleDeckSelectViewController._successBalloon", new[] { typeof(UnityEngine.UI.Image) } },
                } },
            { "BattleDeckSelect", new Dictionary<string, Type[]>
                {
                    // BattleDeckController.CreateCardObject: a slot's copy holds its SmallThumbnailItemController.
                    { "BattleDeckController.CardObject", new[] { typeof(Quaritro.Card.SmallThumbnailItemController) } },
                    // BattleDeckSelectController.GetAndRefresh: the helper's thumbnail copy holds its SmallThumbnailItemController.
                    { "BattleDeckSelectController.cardThumbnail", new[] { typeof(Quaritro.Card.SmallThumbnailItemController) } },
                    // CardComboSkillPartsController.Init: charaThumbLister.SetItemList(charaIds), the skill's characters in a skill popup's cell (deeper than the blanks reach).
                    { "CardComboSkillPartsController.charaThumbLister", new[] { typeof(Quaritro.Battle.CharaThumbLister) } },
                } },
            { "BattlePlay", new Dictionary<string, Type[]>
                {
                    // BattlePlayEffectController.Init: a character's cut-in copy's GetComponent<Animator>() takes its controller.
                    { "BattlePlayEffectController._cutinCharaPrefab", new[] { typeof(UnityEngine.Animator) } },
                    // BattlePlayTapController.Init: gameObject.GetComponent<AnimationEventCommon>().endCallback ends the bonus round.
                    { "BattlePlayTapController", new[] { typeof(AnimationEventCommon) } },
                } },
            { "BattleResult", new Dictionary<string, Type[]>
                {
                    // BattleResultController.OnAppearScene: GetComponent<Animator>().SetTrigger("GoNext") on the scene's root.
                    // BattleResultGotoStageSelect (no field holds it) sits beside the controller, switched on by the root animation's last step (Steps below).
                    { "BattleResult", new[] { typeof(UnityEngine.Animator), typeof(Quaritro.Battle.Result.BattleResultGotoStageSelect) } },
                    // BattleResultExpController.OnScreenTap, BattleResultRewardController.OnTap: the tap screen is a button (Clicks below);
                    // BattleResultFesPointBonusController.OnTap: its panel's canvas likewise.
                    { "BattleResultExpController._tapScreen", new[] { typeof(UnityEngine.UI.Button) } },
                    { "BattleResultRewardController._tapScreen", new[] { typeof(UnityEngine.UI.Button) } },
                    { "BattleResultFesPointBonusController.canvasGroup", new[] { typeof(UnityEngine.UI.Button) } },
                } },
            { "ShopList", new Dictionary<string, Type[]>
                {
                    // ShopListTabController.Initialize: a tab's copy is a Toggle.
                    { "ShopListTabController.TabObject", new[] { typeof(UnityEngine.UI.Toggle) } },
                    // The gem tab's canvas holds ShopChargeGemController (nothing else names it): its Awake lists the gem packs (shop/list).
                    { "ShopListController._shopChargeGem", new[] { typeof(Quaritro.Shop.ShopChargeGem.ShopChargeGemController) } },
                    // ShopBuyItemsPopup.Refresh: Instantiate(cardThumb, cardGrid).DrawData reads its images, deeper than the blanks reach (a card exchange's popup).
                    { "ShopBuyItemsPopup.cardThumb", new[] { typeof(Quaritro.Card.SmallThumbnailItemController) } },
                    // ShopExchangeItemPopupController.Initialize: _itemLister.GetComponent<ScrollRect>() scrolls the item exchange's list to its top.
                    { "ShopExchangeItemPopupController._itemLister", new[] { typeof(UnityEngine.UI.ScrollRect) } },
                } },
            // The scene's tab bar: ItemListTabController (its tabs switch ItemListController.Refresh's category), beside the controller.
            { "ItemList", new Dictionary<string, Type[]> { { "ItemList", new[] { typeof(Quaritro.ItemList.ItemListTabController) } } } },
            // PresentItemCell.DrawData / PresentHistoryCell.DrawData: Instantiate(goCardThumb, transform).GetComponent<SmallThumbnailItemController>(), a card present's thumbnail.
            { "PresentList", new Dictionary<string, Type[]> { { "PresentItemCell.goCardThumb", new[] { typeof(Quaritro.Card.SmallThumbnailItemController) } } } },
            { "PresentHistory", new Dictionary<string, Type[]> { { "PresentHistoryCell.goCardThumb", new[] { typeof(Quaritro.Card.SmallThumbnailItemController) } } } },
            // The scene's tab group (nothing in the code names its object), whose tabs (Entries below) are the controller's.
            { "FriendList", new Dictionary<string, Type[]> { { "FriendList", new[] { typeof(Quaritro.FriendList.TabGroup) } } } },
            { "MissionList", new Dictionary<string, Type[]>
                {
                    // MissionListSceneController.DrawMissionList: a redraw of the same group fades lister.GetComponent<CanvasGroup>().
                    { "MissionListSceneController.lister", new[] { typeof(UnityEngine.CanvasGroup) } },
                    // TutorialPopupListerView.Update: _closeButton.GetComponent<CanvasGroup>().DOFade (the tutorial and battle guide popups).
                    { "TutorialPopupListerView._closeButton", new[] { typeof(UnityEngine.CanvasGroup) } },
                    // MissionListSceneController.ShowAniamtion: the last received cell's GetComponent<AnimationEventCommon>().endCallback.
                    { "MissionListerCell", new[] { typeof(AnimationEventCommon) } },
                    // MissionListerCell.ShowBattleIntroductionPopup: popup.tutorialPopupListerView.SetItemList(...), its carousel with its item container
                    // (CarouselBase.cs:81), however deep the cell's prefab lies.
                    { "MissionListerCell._pfBattleGuidePopup", new[] { typeof(Quaritro.Tutorial.TutorialPopup) } },
                } },
            // The pinch popup's content: DragAndPinchContent (no field names it) drags its _target within its _viewPort (Values below: the larger image).
            { "Sample7_Input", new Dictionary<string, Type[]> { { "Sample7Controller._pinchInputPopup", new[] { typeof(RALDATOR.UI.DragAndPinchContent) } } } },
            { "Sample10_TransitionUIAnimation", new Dictionary<string, Type[]>
                {
                    // The scene's TransitionUIController (no field holds it), found by SceneTransitionProcess.FindTransitionHandlers, beside the controller.
                    { "Sample10_TransitionUIAnimation", new[] { typeof(RALDATOR.UI.TransitionUIController) } },
                    // TransitionUIController.Awake: obj.GetComponents<Component>() that are ITransitionUIGroup.
                    { "TransitionUIController._transitionUIGroupObjects", new[] { typeof(RALDATOR.UI.MoveAndFadeUIGroup) } },
                } },
            { "Sample13_Gauge", new Dictionary<string, Type[]>
                {
                    // GaugeLoop.gauge: GetComponent<IGauge>() (its RequireComponent), each level-up view's experience gauge.
                    { "CharaLevelUpView._expGauge", new[] { typeof(RALDATOR.UI.FilledGauge) } },
                    // The scene's four gauges (no field holds them): GaugeSetController.Start moves them together, beside the controller.
                    { "Sample13_Gauge", new[] { typeof(CyviRen.Sample13.GaugeSetController) } },
                } },
            // CarouselBase.SetFlickEvent: "FlickInput not found in item!", on each of the carousel's items and each of the lister's cells.
            { "Sample17_Carousel", new Dictionary<string, Type[]> { { "Sample17Controller._carousel._initialItems", new[] { typeof(RALDATOR.UI.FlickInput) } },
                { "Sample17Controller._itemListerView._cellPrototype", new[] { typeof(RALDATOR.UI.FlickInput) } } } },
            // CarouselBase.SetFlickEvent on each banner cell's copy of the prototype.
            { "Sample18_FlickBanner", new Dictionary<string, Type[]> { { "ScrollBannerCell", new[] { typeof(RALDATOR.UI.FlickInput) } } } },
            { "Sample19_CustomCarousel", new Dictionary<string, Type[]>
                {
                    // The scene's ExpandCarousel (no field holds it), beside the controller; CarouselBase.SetFlickEvent on each of its items.
                    { "Sample19_CustomCarousel", new[] { typeof(CyviRen.Sample19.ExpandCarousel) } },
                    { "Sample19_CustomCarousel._initialItems", new[] { typeof(RALDATOR.UI.FlickInput) } },
                } },
            { "Sample20_SoundPlayer", new Dictionary<string, Type[]>
                {
                    // The scene's volume control (no field holds it): VolumeController.Awake binds its slider and mute toggle to its group (Values below).
                    { "Sample20_SoundPlayer", new[] { typeof(CyviRen.Sample20.VolumeController) } },
                    // Its _volumeSlider is a slider of its own, not on its own object as the option popup's (Same: VolumeController._volumeSlider).
                    { "Sample20_SoundPlayer._volumeSlider", new[] { typeof(UnityEngine.UI.Slider) } },
                } },
        };

        // The components of a scene object's children that the code finds among them (GetComponentsInChildren): "Class._field" -> one child each, in order.
        public static readonly Dictionary<string, Dictionary<string, Type[]>> ChildHolds = new Dictionary<string, Dictionary<string, Type[]>>
        {
            { "QuestDeckEdit", new Dictionary<string, Type[]>
                {
                    // QuestDeckEditTabController.Initialize: labelList[0] (tab off) and labelList[1] (tab on).
                    { "QuestDeckEditTabController.TabObject", new[] { typeof(UnityEngine.UI.Text), typeof(UnityEngine.UI.Text) } },
                    // QuestDeckController.Refresh: the auto button's label (GetComponentInChildren<Text>().color).
                    { "QuestDeckController.AutoDeckEditButton", new[] { typeof(UnityEngine.UI.Text) } },
                } },
            { "BattleDeckEdit", new Dictionary<string, Type[]>
                {
                    // BattleDeckEditTabController.Initialize: labelList[0] (tab off) and labelList[1] (tab on).
                    { "BattleDeckEditTabController.TabObject", new[] { typeof(UnityEngine.UI.Text), typeof(UnityEngine.UI.Text) } },
                } },
            { "StorySelect", new Dictionary<string, Type[]>
                {
                    // ChapterController.Initialize: BadgeGroup.GetComponentInChildren<Text>() shows the chapter's unread count.
                    { "ChapterController.BadgeGroup", new[] { typeof(UnityEngine.UI.Text) } },
                    // StoryCharaListController.SetItemList: a character button's label (GetComponentInChildren<Text>()) shows the name.
                    { "StoryCharaListController._charaButton", new[] { typeof(UnityEngine.UI.Text) } },
                } },
            { "MenuTop", new Dictionary<string, Type[]>
                {
                    // OptionPopupController.SetPushButtonAction: the push toggles' labels (GetComponentInChildren<Text>().color).
                    { "OptionPopupController._pushOn", new[] { typeof(UnityEngine.UI.Text) } },
                    { "OptionPopupController._pushOff", new[] { typeof(UnityEngine.UI.Text) } },
                } },
            // BattleDeckSelectCommonController.Refresh: a squad toggle's GetComponentsInChildren<Text>(true)[0] (off) and [1] (on).
            { "TowerEventBattleDeckSelect", new Dictionary<string, Type[]> { { "BattleDeckSelectCommonController._toggleList", new[] { typeof(UnityEngine.UI.Text), typeof(UnityEngine.UI.Text) } } } },
            { "BattleDeckSelect", new Dictionary<string, Type[]>
                {
                    // BattleDeckSelectController.Refresh: a squad toggle's GetComponentsInChildren<Text>(true)[0] (off) and [1] (on).
                    { "BattleDeckSelectController._toggleList", new[] { typeof(UnityEngine.UI.Text), typeof(UnityEngine.UI.Text) } },
                    // BattleDeckSelectSkillConfirmPopup.Refresh: badge.GetComponentInChildren<Text>(true).text, a tab's skill count.
                    { "BattleDeckSelectSkillConfirmPopup._badges", new[] { typeof(UnityEngine.UI.Text) } },
                } },
            { "ShopList", new Dictionary<string, Type[]>
                {
                    // ShopListTabController.Initialize: a tab's copy's GetComponentsInChildren<Text>()[0] (selected) and [1] (not selected).
                    { "ShopListTabController.TabObject", new[] { typeof(UnityEngine.UI.Text), typeof(UnityEngine.UI.Text) } },
                } },
        };

        // The fields that hold a prefab the code copies (CreateAndShow), though their names do not say so: "Class._field".
        public static readonly Dictionary<string, string[]> Prefabs = new Dictionary<string, string[]>
        {
            // StoryButtonController: a locked story's CreateAndShow(_otherReleaseConditionPopup) (the character and other stories' tabs).
            { "StorySelect", new[] { "StoryButtonController._otherReleaseConditionPopup" } },
            // QuestDeckController: the name popup; QuestDeckEditCardController.OnTapCard/OnLongTapCard: the card picker and the card detail.
            { "QuestDeckEdit", new[] { "QuestDeckController.pfDeckNameEditPopup", "QuestDeckEditCardController.MemberChangePopup", "QuestDeckEditCardController.DetailController" } },
            // BattleDeckEditController: the link skill popup; BattleDeckController.OnTapCard/OnLongTapCard: the card picker and the card detail.
            { "BattleDeckEdit", new[] { "BattleDeckEditController.pfLinkSkillConfirmPopup", "BattleDeckController.MemberChangePopup", "BattleDeckController.DetailController" } },
            // FavoriteDeckEditController.OnTapCard and the long taps: the card picker and the card detail.
            { "FavoriteDeckEdit", new[] { "FavoriteDeckEditController._memberChangePopup", "FavoriteDeckEditController._detailController" } },
            // HomeCharacter.OnClickImp: CreateAndShow(_kizunaRankUpPopup) after a bond rank-up (Home, CharaDetail, CharaDressUp).
            { "Home", new[] { "HomeCharacter._kizunaRankUpPopup" } },
            // CharaDetailController: pbCharaList's CreateAndShow(_charaSelectPopup), pbRewards' CreateAndShow(pfKizunaRankReleaseConditionPopup),
            // ShowTutorialPopupIfNeeded's CreateAndShow(pfTutorialPopup).
            { "CharaDetail", new[] { "CharaDetailController._charaSelectPopup", "CharaDetailController.pfKizunaRankReleaseConditionPopup", "CharaDetailController.pfTutorialPopup" } },
            // MissionListerCell.ShowBattleIntroductionPopup: CreateAndShow(_pfBattleGuidePopup), a beginner mission's guide (one a cell; as a scene
            // object its carousel woke with no item container, CarouselBase.cs:81).
            { "MissionList", new[] { "MissionListerCell._pfBattleGuidePopup" } },
            // HeaderController: CreateAndShow(_recoverCountConfirmPopup) / (_confirmItemUsePopup); MilkHallSceneController.CoShowTalkListPopup:
            // CreateAndShow(_talkListPopup) / (_charaSelectPopup).
            // RecoveryItemDialog.SetItemList: Instantiate(_contentPreafab), one an LP item held (the deck select's LP check).
            { "QuestDeckSelect", new[] { "RecoveryItemDialog._contentPreafab" } },
            { "MilkHall", new[] { "HeaderController._recoverCountConfirmPopup", "HeaderController._confirmItemUsePopup",
                "MilkHallSceneController._talkListPopup", "MilkHallSceneController._charaSelectPopup",
                // MilkHallItemUsePopup.InitializeDiaTab / InitializeItemTab: Instantiate(_contentPreafab, _contentParent), one a cost.
                "MilkHallItemUsePopup._contentPreafab",
                // SelectCardPopup's long tap: CreateAndShow(_detailController).
                "SelectCardPopup._detailController",
                // TalkController.CreateBalloon: Instantiate(prefab, _balloonContainer), one prefab a balloon side.
                "TalkController._balloonLeft", "TalkController._balloonRight", "TalkController._balloonCenter",
                "TalkController._balloonBottomLeft", "TalkController._balloonBottomRight", "TalkController._balloonBottomCenter" } },
            // AlbumVoiceItemController's voice button: CreateAndShow(pfKizunaRankReleaseConditionPopup) for a bond voice, CreateAndShow(_explanFullScreenPopup) for a full-screen one.
            { "AlbumVoice", new[] { "AlbumVoiceItemController.pfKizunaRankReleaseConditionPopup", "AlbumVoiceItemController._explanFullScreenPopup" } },
            // RecoveryItemDialog.SetItemList / SetItemMultiList: Instantiate(_contentPreafab).GetComponent<RecoveryItemDialogContent>(), one a row (ItemCell's recovery items).
            { "ItemList", new[] { "RecoveryItemDialog._contentPreafab" } },
            // MemberRankController.Initialize: Instantiate(thumbnail, transform).GetComponent<SmallThumbnailItemController>(), a card row's thumbnail.
            // ResultTalkExpController.Initialize: Instantiate(PartnerThumbnail, transform).GetComponent<SmallThumbnailItemController>(), the partner's;
            // QuestResultExpController: CreateAndShow(pfKizunaRankUpPopup) after a bond rank-up.
            // ResultMissionController.ShowAndWaitPopup / ResultTalkExpController.StartAnimation: CreateAndShow(AllClearPopup) / (pfAllClearPopup), the complete bonuses.
            { "QuestResultExp", new[] { "MemberRankController.thumbnail", "ResultTalkExpController.PartnerThumbnail", "QuestResultExpController.pfKizunaRankUpPopup",
                "ResultMissionController.AllClearPopup", "ResultTalkExpController.pfAllClearPopup" } },
            // RecoveryItemDialog.SetItemMultiList: Instantiate(_contentPreafab, _contentParent).GetComponent<RecoveryItemDialogContent>(), one a row (the BP recovery).
            // BattleDeckSelectController's _skillCheckButton and BattleDeckSelectCommonController's (the tower's): CreateAndShow(pfLinkSkillConfirmPopup).
            { "BattleDeckSelect", new[] { "RecoveryItemDialog._contentPreafab", "BattleDeckSelectController.pfLinkSkillConfirmPopup",
                "BattleDeckSelectCommonController.pfLinkSkillConfirmPopup" } },
            // FriendListController: pbSort's and pbIdSearch's CreateAndShow; UserListerCell.Refresh: the card detail, deck and confirm
            // popups' CreateAndShow, RefreshLeader's Instantiate(thumbnail).GetComponent<SmallThumbnailItemController>().
            { "FriendList", new[] { "FriendListController.pfSortConditionsPopup", "FriendListController.pfIdSearchPopup",
                "UserListerCell.pfCardDetailPopup", "UserListerCell.pfFriendListShowDeckPopup", "UserListerCell.pfFriendListConfirmPopup", "UserListerCell.thumbnail" } },
            // DataTransferController.CoGetAndRefresh: the buttons' CreateAndShow(_inputPopup) / (_settingPopup).
            { "DataTransfer", new[] { "DataTransferController._inputPopup", "DataTransferController._settingPopup" } },
            // ShopList: the history buttons' CreateAndShow(pfPopup / _historyPopup / _pfPopup), the birthday popup (ShopListController.OnEnterScene, LimitedItemCell),
            // the exchange cells' CreateAndShow(_exchangePopup / pfBuyItemsPopup / _cardPopup / pfCardDetailPopup / _limitPopup), the voice filter's CreateAndShow(_charaSelectPopup).
            { "ShopList", new[] { "ShopChargeGemController.pfPopup", "ShopExchangeGemController._historyPopup", "LimitedItemListerView._pfPopup",
                "ShopListController._shopBirthdayInputPopup", "LimitedItemCell._shopBirthdayInputPopup",
                "ShopExchangeItemCell._exchangePopup", "ShopExchangeItemCell._cardPopup", "ShopExchangeItemCell._limitPopup",
                "CardCell.pfBuyItemsPopup", "CardCell.pfCardDetailPopup", "ItemCell.pfBuyItemsPopup", "BgmCell.pfBuyItemsPopup", "ShopUseMedalController._charaSelectPopup" } },
            // FriendListConfirmItem.RefreshLeader: Instantiate(thumbnail, transform).GetComponent<SmallThumbnailItemController>(), the helper's leader in the friend request popup.
            { "BattleResult", new[] { "FriendListConfirmItem.thumbnail" } },
        };

        // The blank RectTransforms that lie along their parent's top edge from its top-left corner, as the scene lays them out: "Class._field".
        public static readonly Dictionary<string, string[]> TopLeft = new Dictionary<string, string[]>
        {
            // RecycleGridScroll.Update reads the content's position as the lines scrolled past; the deck screens' card picker
            // (DeckEditCardListController's DeckEditSelectorView) starts at its top (CoResetPosition: normalizedPosition (0, 1)).
            { "QuestDeckEdit", new[] { "ScrollRect.m_Content" } },
        };

        // The names a scene gives its fields' objects where the code finds them by that name (FindObjectsOfType, obj.name): "Class._field" -> name.
        public static readonly Dictionary<string, Dictionary<string, string>> Names = new Dictionary<string, Dictionary<string, string>>
        {
            // GachaTopController.PlayPointGachaTutorial: the active object named "OneButton" is the single draw's button it guides to (Same below), in the cell's layout group.
            { "GachaTop", new Dictionary<string, string> { { "GachaCellController.SingleButton", "OneButton" } } },
        };

        // Where a scene or prefab puts a field's object that the code reaches by another object, "Class._field" -> the class's field
        // whose object holds it.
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
                } },
            // QuestDeckSelectCardItemContoller.Initialize: the bond rank label sits in the bond panel, two levels up (Nested above).
            { "QuestDeckSelect", new Dictionary<string, string> { { "QuestDeckSelectCardItemContoller.lbKizunaRank", "TrustObj" } } },
            // EventOverviewSceneController.OnEnterScene: _revivalEventButtonGroup.SetActive(willBeRevived) shows the revive button only while play_popup_info is sent.
            { "EventOverview", new Dictionary<string, string> { { "EventOverviewSceneController._reviveButton", "_revivalEventButtonGroup" } } },
        };

        // The lists a scene fills with objects that other fields hold (a group's members): "Class._field" -> those fields, "Class._field" (the class
        // on the list's object or up its parents), whose objects' components of the list's type (each entry's, for a list field) are its entries, in order.
        public static readonly Dictionary<string, Dictionary<string, string[]>> Entries = new Dictionary<string, Dictionary<string, string[]>>
        {
            // TabGroup.Awake: tabs.ForEach(t => t.Init(this)); SelectTab(tabs[0]) (TabGroup.cs:15-16), the scene's four tabs (Holds above: the group on the root).
            { "FriendList", new Dictionary<string, string[]> { { "TabGroup.tabs", new[] { "FriendListController.tabFriends", "FriendListController.tabSent",
                "FriendListController.tabReceived", "FriendListController.tabSearch" } } } },
            // BattleDeckSelectSkillConfirmPopup.Refresh: _tabGroup.SelectTab(_tabs[(int)mainSubToShow]), the group of the popup's own tabs (Arrays above).
            { "BattleDeckSelect", new Dictionary<string, string[]> { { "BattleDeckSelectSkillConfirmPopup._tabGroup.tabs", new[] { "BattleDeckSelectSkillConfirmPopup._tabs" } } } },
        };

        // The numbers and flags a scene sets on the component of a field, "Class._field._member" -> value (also on the components Holds gives
        // that object), or on the class's own component, "Class._member" -> value; on each entry of an indexed array (Arrays), one value an entry;
        // null: a field the scene leaves empty (no blank is made for it).
        public static readonly Dictionary<string, Dictionary<string, object>> Values = new Dictionary<string, Dictionary<string, object>>
        {
            // QuestStartButtonBalloonController.SetInfo: the balloon settings' types (Arrays above), one a DescriptionType.
            { "QuestStageSelect", new Dictionary<string, object> { { "QuestStartButtonBalloonController._balloonSettings.type", new object[] { Quaritro.DescriptionType.None, Quaritro.DescriptionType.Notice } } } },
            // ItemSelectorBase.OnClickItemCell: "選択可能数が0なら何もしない"; the discard list selects several cards at once.
            { "CardDiscard", new Dictionary<string, object> { { "CardDiscardController.vu4CardSelector._maxSelectableCount", 20 } } },
            // BattleDeckEditTabController.SelectTab: "toggles.ForEach(t => t.isOn = false); toggles[tabIndex].isOn = true;", every tab off first.
            { "BattleDeckEdit", new Dictionary<string, object> { { "BattleDeckEditController.TabController.allowSwitchOff", true } } },
            // FilledGauge.UpdateGauge: "if (gaugeObj.type != Image.Type.Filled) return;" (FilledGauge.cs:17), a filled gauge's images are Filled
            // (the experience and limit break gauges); on every scene with gauges.
            { "CardList", new Dictionary<string, object> { { "FilledGauge._currentGauge.type", UnityEngine.UI.Image.Type.Filled },
                { "FilledGauge._upGauge.type", UnityEngine.UI.Image.Type.Filled }, { "FilledGauge._downGauge.type", UnityEngine.UI.Image.Type.Filled } } },
            // GachaResultDiscardPopup.Init lists the drawn cards to convert: as many as a draw gives (ten at most).
            { "GachaResult", new Dictionary<string, object> { { "GachaResultDiscardPopup.vu4CardSelector._maxSelectableCount", 10 } } },
            // AwakeCharaSelectorView.IsSelectable stops at the card's limit breaks: the most is the 4 limit breaks of a rarity (one material each).
            { "AwakeDetail", new Dictionary<string, object> { { "AwakeDetailController.Selector._maxSelectableCount", 4 },
                // AwakeResultPopup.SetData: string.Format(_beforeLevelText.text, data.levelBefore) and the after level's likewise (AwakeResultPopup.cs:67-68),
                // the scene's texts a format of the level.
                { "AwakeResultPopup._beforeLevelText.m_Text", "{0}" }, { "AwakeResultPopup._afterLevelText.m_Text", "{0}" } } },
            { "MenuTop", new Dictionary<string, object>
                {
                    // OptionPopupController's Awake, Cancel, Default and mute buttons: the sound group of each slider.
                    { "OptionPopupController._soundBGM", RALDATOR.Sound.SoundGroupType.BGM },
                    { "OptionPopupController._soundSE", RALDATOR.Sound.SoundGroupType.SE },
                    { "OptionPopupController._soundVOICE", RALDATOR.Sound.SoundGroupType.Voice },
                    // VolumeController.Awake: the group each slider's controller loads and saves.
                    { "OptionPopupController._bgmSlider._soundGroup", RALDATOR.Sound.SoundGroupType.BGM },
                    { "OptionPopupController._seSlider._soundGroup", RALDATOR.Sound.SoundGroupType.SE },
                    { "OptionPopupController._voiceSlider._soundGroup", RALDATOR.Sound.SoundGroupType.Voice },
                } },
            // QuestPlayController.WaveProgress: _startEffect.gameObject.SetActive(true) shows the start effect, held switched off until then.
            // CheckTalkExp: _questPlayTalkStartEffect.SetActive(true) shows the talk's start effect, held switched off until then.
            { "QuestMain", new Dictionary<string, object> { { "QuestPlayController._startEffect._activeSelf", false }, { "QuestPlayController._questPlayTalkStartEffect._activeSelf", false } } },
            // QuestResultExpController.DisplayCardData: _rankUpController.gameObject.SetActive(true) shows the rank-up effect, held switched off until then.
            { "QuestResultExp", new Dictionary<string, object> { { "QuestResultExpController._rankUpController._activeSelf", false } } },
            // RecoveryItemConfirmDialog.InitGauge: the before and after gauges show the values it sets (LpSpGaugeController.Update: "if (this.dontUpdate) return;"),
            // not the player's live LP or BP (the quest's and the battle's recovery dialogs).
            { "QuestDeckSelect", new Dictionary<string, object>
                {
                    { "RecoveryItemConfirmDialog._lpGaugeBefore.dontUpdate", true }, { "RecoveryItemConfirmDialog._lpGaugeAfter.dontUpdate", true },
                    { "RecoveryItemConfirmDialog._spGaugeBefore.dontUpdate", true }, { "RecoveryItemConfirmDialog._spGaugeAfter.dontUpdate", true },
                } },
            // BattleResultController.OnAppearScene: "Their OnEnable handlers read it, so this has to happen before the Animator trigger turns them on":
            // the panels are held off, and BattleResultGotoStageSelect (its OnEnable leaves the scene) disabled, until the root animation's steps.
            { "BattleResult", new Dictionary<string, object>
                {
                    { "BattleResultController.ExpResultController._activeSelf", false }, { "BattleResultController.ResultRewardController._activeSelf", false },
                    { "BattleResultController.fesPointBonusController._activeSelf", false }, { "BattleResultGotoStageSelect._enabled", false },
                } },
            // BattleDeckSelectCommonController.GetAndRefresh: "if (_cardThumbnail != null)", the helper's thumbnail; the tower's deck select holds none
            // (no helper there): its blank stands as an empty field (== null).
            { "TowerEventBattleDeckSelect", new Dictionary<string, object> { { "BattleDeckSelectCommonController._cardThumbnail._destroyed", true } } },
            // Tab._tabGroup: its group's Init(this) sets it (TabGroup.Awake); no blank group of its own, whose Awake would find no tabs (TabGroup.cs:16).
            { "FriendList", new Dictionary<string, object> { { "Tab._tabGroup", null } } },
            // BattleDeckController.Initialize: "if( pbLinkSkill != null )" and "if( badgeLinkSkillCount != null && lbLinkSkillCount != null )" (BattleDeckController.cs:170, 178):
            // the deck selects' squads (BattleDeckSelectSetController.DeckControllerList) hold none of the deck edit's link-skill parts (the scene's
            // controller holds its own badge and button), so they stay empty there, one an entry (the tower's deck select holds the same squads).
            { "BattleDeckSelect", new Dictionary<string, object> { { "BattleDeckSelectSetController.DeckControllerList.pbLinkSkill", new UnityEngine.UI.Button[3] },
                { "BattleDeckSelectSetController.DeckControllerList.badgeLinkSkillCount", new UnityEngine.GameObject[3] },
                { "BattleDeckSelectSetController.DeckControllerList.lbLinkSkillCount", new UnityEngine.UI.Text[3] } } },
            { "MilkHall", new Dictionary<string, object>
                {
                    // SelectMemberGroupView.charaIdList: each member cell stands for one character (its _charaId), one a cell.
                    { "SelectMemberGroupView._cells._charaId", new[] { 1, 2, 3, 4, 71 } },
                    // CharaPositionDataHolder.CreatePositionData: a map's spots by kind (a pair's two spots share a talk position; the
                    // specific spot names the characters it has motions for; the free spots take the rest), one a spot of each map.
                    { "Map2DController._spots._spotType", new[] { Quaritro.MilkHall.CharaSpotType.Pair, Quaritro.MilkHall.CharaSpotType.Pair,
                        Quaritro.MilkHall.CharaSpotType.Specific, Quaritro.MilkHall.CharaSpotType.Free, Quaritro.MilkHall.CharaSpotType.Free } },
                    { "Map2DController._spots._talkPositionId", new[] { 1, 1, 2, 3, 4 } },
                    { "Map2DController._spots._specificMotionCharaIds", new[] { new int[0], new int[0], new[] { 1, 2, 3 }, new int[0], new int[0] } },
                    // MapUIController.Awake: each talk button reports its talk position.
                    { "MapUIController._talkInfos.talkPositionId", new[] { 1, 2 } },
                } },
            // Sample2Controller.ShowSlideInPopup: "its slide-in look comes from the animation type set on it".
            { "Sample2_Popup", new Dictionary<string, object> { { "Sample2Controller._inScenePopup2._animationType", RALDATOR.UpperView.PopupBase.AnimationType.SlideFromBottom } } },
            // ShowDuringScroll: the scroll view whose drags and inertia it follows (ScrollRectEx.Update: onStartScroll / onEndScroll), its content longer than its view (the screen).
            { "Sample9_ScrollRectEx", new Dictionary<string, object> { { "ShowDuringScroll._scrollRect.m_Content.sizeDelta", new UnityEngine.Vector2(1080, 19200) } } },
            // DragAndPinchContent.ValidatePosition keeps _target within _viewPort (the screen): the pinch popup's image, larger than its view.
            { "Sample7_Input", new Dictionary<string, object> { { "Sample7Controller._pinchInputPopup._target.sizeDelta", new UnityEngine.Vector2(2160, 3840) } } },
            // TypewriterText.Awake: _textCache = targetText.text, the text the typewriter's Text holds.
            { "Sample8_Text", new Dictionary<string, object> { { "Sample8Controller._typewriterText.m_Text", "タイプライター" } } },
            // Sample13Controller.OnEnterScene: LitJson.JsonMapper.ToObject<CharaData[]>(_charaDataJson), the scene's TextArea: each character's levels before and after.
            { "Sample13_Gauge", new Dictionary<string, object> { { "Sample13Controller._charaDataJson", "[{\"max_level\":5,\"before_status\":{\"level\":1,\"exp_percent\":50},\"after_status\":{\"level\":3,\"exp_percent\":25}},"
                + "{\"max_level\":9,\"before_status\":{\"level\":4,\"exp_percent\":0},\"after_status\":{\"level\":5,\"exp_percent\":80}}]" } } },
            // Sample14Controller.OnEnterScene: _itemCount items, more than the screen shows.
            { "Sample14_ItemLister", new Dictionary<string, object> { { "Sample14Controller._itemCount", 30 } } },
            // Sample15Controller.OnEnterScene: _itemCount items; ItemSelectorBase.OnClickItemCell: "選択可能数が0なら何もしない": view 1 selects one, view 2 several.
            { "Sample15_ItemSelector", new Dictionary<string, object> { { "Sample15Controller._itemCount", 5 }, { "Sample15Controller._itemSelectorView1._maxSelectableCount", 1 },
                { "Sample15Controller._itemSelectorView2._maxSelectableCount", 3 } } },
            // Sample16Controller.OnEnterScene: the selection count "0/{_selector.maxSelectableCount}"; several cards are selected to discard.
            { "Sample16_CardSelector", new Dictionary<string, object> { { "Sample16Controller._selector._maxSelectableCount", 3 } } },
            // Sample17Controller.OnEnterScene: _itemCount items in the lister's carousel.
            { "Sample17_Carousel", new Dictionary<string, object> { { "Sample17Controller._itemCount", 5 } } },
            // VolumeController.Awake: the group the scene's volume control loads and saves (the sample plays BGM).
            { "Sample20_SoundPlayer", new Dictionary<string, object> { { "Sample20_SoundPlayer._soundGroup", RALDATOR.Sound.SoundGroupType.BGM } } },
            // NumericStepper.Awake: currentValue += buttonInfo.gain, one a button (plus, minus), named as the scene names them.
            { "Sample21_InputComponents", new Dictionary<string, object> { { "Sample21Controller._stepper._buttonInfoList.gain", new[] { 1, -1 } },
                { "Sample21Controller._stepper._buttonInfoList.button.name", new[] { "plusButton", "minusButton" } } } },
        };

        // The buttons whose OnClick the scene or prefab points at a method of the class (a persistent call the code never adds), "Class._field" -> that method.
        public static readonly Dictionary<string, Dictionary<string, string>> Clicks = new Dictionary<string, Dictionary<string, string>>
        {
            // RecoveryItemDialogContent.OnUseButton: the recovery dialog's row's use button opens the confirm dialog (ItemCell's recovery items).
            { "ItemList", new Dictionary<string, string> { { "RecoveryItemDialogContent._pbUse", "OnUseButton" } } },
            // QuestDeckSelectController.CoOnQuestButtonClick opens the LP recovery dialog when LP is short: its row's use button likewise.
            { "QuestDeckSelect", new Dictionary<string, string> { { "RecoveryItemDialogContent._pbUse", "OnUseButton" } } },
            // BattleDeckSelectController.OnStartButtonClick opens the BP recovery dialog when BP is short: its row's use button likewise.
            { "BattleDeckSelect", new Dictionary<string, string> { { "RecoveryItemDialogContent._pbUse", "OnUseButton" } } },
            // BattleResultExpController.OnScreenTap, BattleResultRewardController.OnTap and BattleResultFesPointBonusController.OnTap (private or
            // called by nothing in the code): each panel's tap moves it on, and its last one sets the root animation's GoNext.
            { "BattleResult", new Dictionary<string, string>
                {
                    { "BattleResultExpController._tapScreen", "OnScreenTap" }, { "BattleResultRewardController._tapScreen", "OnTap" },
                    { "BattleResultFesPointBonusController.canvasGroup", "OnTap" },
                } },
            // QuestResultRewardController.OnTap (called by nothing in the code): each tap skips the rewards' animation a step, the last goes on
            // (OnFinishResultReward: back to the stage select).
            { "QuestResultExp", new Dictionary<string, string> { { "QuestResultRewardController.TapImage", "OnTap" } } },
        };

        // The fields that hold a component on the class's own object, not one of a blank child of it: "Class._field".
        public static readonly Dictionary<string, string[]> Same = new Dictionary<string, string[]>
        {
            // VolumeController.Awake: _volumeSlider is the slider the controller sits on (the option popup's, Holds above).
            { "MenuTop", new[] { "VolumeController._volumeSlider" } },
            // StoryRouteController.PlayPrologueTutorial / StoryMainSelectController.PlayStoryTutorial wait on a story cell's GetComponent<Button>(),
            // StoryButtonController.Initialize listens on its SelectButton: one button, the cell's.
            // StorySeasonListController.Initialize: AkatsukiBtn is a season copy's GetComponent<Button>(), which StoryMainSelectController.PlayStoryTutorial
            // waits on; StorySeasonController.Initialize listens on its SeasonButton: one button, the season's (its image under Holds).
            { "StorySelect", new[] { "StoryButtonController.SelectButton", "StorySeasonController.SeasonButton" } },
            // GachaCellController.SetButtonActivate sets the draw object's GetComponent<Button>(), GachaButtonController listens on its GachaButton: one button;
            // GachaTopController.PlayPointGachaTutorial waits on it.
            { "GachaTop", new[] { "GachaButtonController.GachaButton" } },
            // CardTreeController.PlayCardTreeTutorial_NodeSelect waits on a node's GetComponent<Button>(), NodeController.DrawNode listens on its SelectButton: one button, the node's.
            { "CardTree", new[] { "NodeController.SelectButton" } },
            // BattleResultGotoStageSelect.OnEnable reads sceneController.SceneParam: the scene's controller, on the same root object (Holds above).
            { "BattleResult", new[] { "BattleResultGotoStageSelect.sceneController" } },
        };

        // What a scene's root animation switches on, in turn, one a time its clip (trigger) ends: scene -> clip -> "Class._field" (that field's
        // object, switched on) or "Class" (that component, enabled); each time, the first listed still off. None of the tables above keeps a
        // count of how often a clip has played, which a state machine stepping through its states on one trigger needs.
        // The code's sceneAnimator fields are that same root animator; here they are blank ones in the scene, whose trigger steps it as well.
        public static readonly Dictionary<string, Dictionary<string, string[]>> Steps = new Dictionary<string, Dictionary<string, string[]>>
        {
            // BattleResultController.OnAppearScene, BattleResultExpController.OnScreenTap, BattleResultRewardController.OnTap,
            // BattleResultFesPointBonusController.OnEnable/OnTap: SetTrigger("GoNext") shows the experience, the rewards, the event point bonus,
            // then BattleResultGotoStageSelect leaves for the stage select (or the event's top).
            { "BattleResult", new Dictionary<string, string[]>
                {
                    { "GoNext", new[] { "BattleResultController.ExpResultController", "BattleResultController.ResultRewardController",
                        "BattleResultController.fesPointBonusController", "BattleResultGotoStageSelect" } },
                } },
        };

        // The fields that hold the component of their type that another field's object holds among its children (one object the code
        // reaches both through that object's own component and directly): "Class._field" -> the class's field whose object holds it.
        public static readonly Dictionary<string, Dictionary<string, string>> Shared = new Dictionary<string, Dictionary<string, string>>
        {
            // StoryMainSelectController.PlayStoryTutorial: ChapterSetListerView.GetCenteredCell() and RouteListerView.GetCenteredCell() are the cells
            // that the chapter panel's ChapterSelectController and the story panel's StoryRouteController list (SetItemList).
            { "StorySelect", new Dictionary<string, string>
                {
                    { "StoryMainSelectController.ChapterSetListerView", "ChapterSelect" },
                    { "StoryMainSelectController.RouteListerView", "StorySelect" },
                } },
            // QuestStageSelectController.OnEnterScene: Carousel.SetOnFlick follows a flick of the stages StageLister lists; Refresh: Carousel.ScrollTo(...).
            { "QuestStageSelect", new Dictionary<string, string> { { "QuestStageSelectController.Carousel", "StageLister" } } },
        };

        // The toggles a scene puts in one ToggleGroup (one on at a time; a tap on the one on keeps it on): "Class._field" of the toggle, or of
        // the object holding it -> the class whose object holds the group; the fields naming one class share its group.
        public static readonly Dictionary<string, Dictionary<string, Type>> ToggleGroups = new Dictionary<string, Dictionary<string, Type>>
        {
            { "QuestAreaSelect", new Dictionary<string, Type>
                {
                    // QuestAreaDifficultyTabsController.Initialize copies _ptTab a difficulty (昼, 夕, 夜); QuestAreaDifficultyTabController.Initialize:
                    // _tgThis.isOn = difficulty == defaultActiveType, its listener's "if(isOn) onActivated(difficulty)" shows that difficulty's areas.
                    { "QuestAreaDifficultyTabController._tgThis", typeof(Quaritro.Quest.AreaSelect.QuestAreaDifficultyTabsController) },
                    // QuestAreaSelectTabGroupController.Initialize copies TabPrototype a category; QuestAreaSelectTabController.Initialize:
                    // _toggle.isOn = isInitArea, its listener's "if (isOn && callback != null) callback()" shows that category's areas.
                    { "QuestAreaSelectTabController._toggle", typeof(Quaritro.Quest.AreaSelect.QuestAreaSelectTabGroupController) },
                } },
            // ShopListTabController.Initialize copies TabObject (its Toggle, Holds above) a ShopDisplayType: toggle.isOn = buttonType == initialShopType,
            // its listener's "if (isOn && callback != null) callback(_displayType)" opens that tab.
            { "ShopList", new Dictionary<string, Type> { { "ShopListTabController.TabObject", typeof(Quaritro.Shop.ShopListTabController) } } },
            // QuestDeckEditTabController.Initialize copies TabObject (its Toggle, Holds above) a deck: toggle.isOn = deck_number == default_quest_deck_number,
            // its listener's "if (isOn && null != callback) callback(deckIndex)" shows that deck.
            { "QuestDeckEdit", new Dictionary<string, Type> { { "QuestDeckEditTabController.TabObject", typeof(Quaritro.Card.DeckEdit.QuestDeckEdit.QuestDeckEditTabController) } } },
            // QuestStageSelectTabController.Initialize copies TabObject a stage: toggleController.isOn = stageList[i] == SelectStage, its listener's
            // "if (isOn && callback != null) callback(...)" selects it; QuestStageSelectController.Refresh: BattleToggle.isOn = isBattle, its listener's
            // "if (!isOn) return;" selects the battle; ChangeSelectTab: "the toggle group is left to switch the others off".
            { "QuestStageSelect", new Dictionary<string, Type>
                {
                    { "QuestStageSelectTabController.TabObject", typeof(Quaritro.Quest.StageSelect.QuestStageSelectController) },
                    { "QuestStageSelectController.BattleToggle", typeof(Quaritro.Quest.StageSelect.QuestStageSelectController) },
                } },
            // EventRankingTabController.Initialize copies _tab a TabType; EventRankingTab.Active: _toggle.isOn = _active, "_toggle.interactable = !_active".
            { "EventRanking", new Dictionary<string, Type> { { "EventRankingTabController._tab", typeof(Quaritro.EventRanking.EventRankingTabController) } } },
            // BattleDeckEditTabController.Initialize copies TabObject a tab (力, 技, 速): toggle.isOn = isInit, its listener's "if (isOn)
            // onTabSelectionChanged(deckSetIndex)"; SelectTab turns every tab off first (the group allows it: Values above).
            { "BattleDeckEdit", new Dictionary<string, Type> { { "BattleDeckEditTabController.TabObject", typeof(Quaritro.Card.DeckEdit.BattleDeckEdit.BattleDeckEditTabController) } } },
            // OptionPopupController.LoadPushNotification / SavePushNotification: _pushOn.isOn = setting, _pushOff.isOn = !setting, saved as _pushOn.isOn.
            { "MenuTop", new Dictionary<string, Type>
                {
                    { "OptionPopupController._pushOn", typeof(Quaritro.Menu.OptionPopupController) },
                    { "OptionPopupController._pushOff", typeof(Quaritro.Menu.OptionPopupController) },
                } },
        };

        // The animation events a scene's clips fire and the code waits for: the clip (its trigger or state, or the bool or integer that starts it; an animator's default clip, played as its object is switched on, by the object's name) -> the events it carries, sent when it ends.
        public static readonly Dictionary<string, Dictionary<string, string[]>> ClipEvents = new Dictionary<string, Dictionary<string, string[]>>
        {
            { "GachaPlay", new Dictionary<string, string[]>
                {
                    { "isTap", new[] { "Anim_OnEndStart" } },                            // GachaEffectController.PlayStartAnimation: SetBool("isTap", true)
                    { "GetViewTrigger", new[] { "Anim_OnEndGetView" } },                 // GachaEffectController.PlayGetViewAnimation
                    { "CharaDetailTrigger", new[] { "Anim_OnEndCharaDetail" } },         // GachaEffectController.PlayCharaDetailAnimation
                    { "CharaDetailTransition", new[] { "Anim_OnEndDetailTransition" } }, // GachaEffectController.PlayDetailTransitionAnimation
                } },
            // QuestPlayController.WaveProgress: the start effect's clip, played as its object is switched on; its end (Anim_End) sets _isStartEffectEnd.
            // CheckTalkExp: the talk's start effect likewise; its Anim_End starts the talk (story/quest_start).
            { "QuestMain", new Dictionary<string, string[]> { { "startEffect", new string[0] }, { "questPlayTalkStartEffect", new string[0] },
                // QuestPlayBackGroundController.PlayGoLeft / PlayGoRight: SetInteger("Phase", Left or Right) plays the walk, whose clip calls
                // OnStartProgress, OnCharaAppear (the drops), OnCharaFade and OnFinished (the turn's end).
                { "Phase", new[] { "OnStartProgress", "OnCharaAppear", "OnCharaFade", "OnFinished" } },
                // QuestFeverEffectController.Play: SetTrigger("StartTrigger"), the fever's clip: Anim_GaugeActive, then Anim_OnEnd (ProcessWaveEnd waits for it).
                { "StartTrigger", new[] { "Anim_GaugeActive", "Anim_OnEnd" } },
                // QuestPlayLastTurnController.Play: SetInteger("LastBonusType", type), the last turn's clip; Anim_OnEnd goes on to the result.
                { "LastBonusType", new[] { "Anim_OnEnd" } } } },
            // RankUpEffectController.PlayStartAnimation: SetTrigger("StartTrigger"), the rank-up's clip, which ends in Anim_OnEnd (the effect hides itself).
            { "QuestResultExp", new Dictionary<string, string[]> { { "StartTrigger", new[] { "Anim_OnEnd" } } } },
            { "BattlePlay", new Dictionary<string, string[]>
                {
                    { "StartTrigger", new[] { "Anim_Battle_Finish" } },          // BattlePlayEffectController.PlayStartAnimation: the battle's clip ends in Anim_Battle_Finish
                    { "BattleFinishTrigger", new[] { "Anim_Battle_Finish" } },   // BattlePlayEffectController.SkipBattleFinish
                    { "BonusAppearTrigger", new[] { "Anim_AppearEnd" } },        // BattlePlayTapAnimationController.PlayBonusAppearAnimation
                    { "isTap", new[] { "Anim_StartEnd" } },                      // BattlePlayTapAnimationController.PlayBonusStartAnimation: SetBool("isTap", true)
                } },
            // The event's and the tower's battles: the same BattlePlayController scene as BattlePlay, its clips the same.
            { "EventBattlePlay", new Dictionary<string, string[]>
                {
                    { "StartTrigger", new[] { "Anim_Battle_Finish" } }, { "BattleFinishTrigger", new[] { "Anim_Battle_Finish" } },
                    { "BonusAppearTrigger", new[] { "Anim_AppearEnd" } }, { "isTap", new[] { "Anim_StartEnd" } },
                } },
            { "TowerEventBattlePlay", new Dictionary<string, string[]>
                {
                    { "StartTrigger", new[] { "Anim_Battle_Finish" } }, { "BattleFinishTrigger", new[] { "Anim_Battle_Finish" } },
                    { "BonusAppearTrigger", new[] { "Anim_AppearEnd" } }, { "isTap", new[] { "Anim_StartEnd" } },
                } },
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
            { "TitleList", typeof(Quaritro.TitleList.TitleListController) },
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
            // The tower's deck select holds the common controller with the tower's view (TowerEventBattleDeckSelectViewController, its sceneType TowerEventBattlePlay).
            { "TowerEventBattleDeckSelect", typeof(Quaritro.Battle.BattleDeckSelectCommonController) },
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
