/*
 * Gives the program one static repository per master-data table, all reading one local SQLite file
 * through a single shared query executor. The file path is built from the master_token value in
 * PlayerPrefs. Each repository is given its table name, the column whose value keys its cache, and
 * a cache policy. With CacheAllFirst a miss calls CacheAll and looks again; with CacheOnDemand
 * only the missing key is queried and its rows are kept; with NoCache each call queries and keeps
 * nothing. ClearCacheAll points the shared executor at the current token's file and empties the
 * listed caches, so later lookups refill from that file.
 */
using UnityEngine;
using System;
using Quaritro.Card;
using Quaritro.CharaDressUp.Background;
using Quaritro.Chara;
using Quaritro.Shop;
using Ayaoi.Model;

namespace Quaritro.Model
{
    /// <summary>
    /// Holds only static state, so every repository and its cached rows live for the whole process
    /// and are shared by all callers.
    /// </summary>
    public static class MasterDataRepository
    {

        /// <summary>
        /// Swaps the data source and drops cached rows in one step. The database is replaced before
        /// any cache is cleared, so a lookup made after this call can only refill from the new
        /// file. The repositories built with NoCache (background, costume, voice, loginBonusItem)
        /// are not in this list.
        /// </summary>
        public static void ClearCacheAll()
        {
            // The path is rebuilt from PlayerPrefs, so a token saved after startup is picked up
            // here. SetDatabase changes the database inside the one executor every repository
            // holds, so no repository has to be recreated.
            queryExecutor.SetDatabase(new SqliteDatabase("data/sqlite/" + PlayerPrefs.GetString ("master_token", String.Empty)));
            // A cached repository left out of this list keeps whatever rows it already holds from
            // the previous file.
            story.ClearCache();
            story_route.ClearCache();
            story_stage.ClearCache();
            story_series.ClearCache();
            subStory.ClearCache();
            subStoryRoute.ClearCache();
            subStorySeries.ClearCache();
            item.ClearCache();
            card.ClearCache();
            cardRare.ClearCache();
            cardSkill.ClearCache();
            cardExp.ClearCache();
            cardLinkSkill.ClearCache();
            cardLinkSkillCondition.ClearCache();
            cardTree.ClearCache();
            cardTreePatternNodes.ClearCache();
            cardLayout.ClearCache();
            cardTreeBonusEachCard.ClearCache();
            cardSkillLevel.ClearCache();
            chara.ClearCache();
            charaDetail.ClearCache();
            battle.ClearCache();
            battleEnemy.ClearCache();
            quest.ClearCache();
            questMission.ClearCache();
            questMissionCompleteBonus.ClearCache();
            questMissionCondition.ClearCache();
            questMissionConditionDetail.ClearCache();
            questBuilding.ClearCache();
            area.ClearCache();
            areaStage.ClearCache();
            charaVoice.ClearCache();
            fes.ClearCache();
            revivalFes.ClearCache();
            clientVoice.ClearCache();
            bgm.ClearCache();
            exchangeShop.ClearCache();
            voiceMotion.ClearCache();
            mission.ClearCache();
            missionCondition.ClearCache();
            missionDetail.ClearCache();
            missionGroup.ClearCache();
            movie.ClearCache();
            illust.ClearCache();
            charaVoiceCondition.ClearCache();
            fesPointBonus.ClearCache();
            glory.ClearCache();
			deckSkill.ClearCache();
			towerLevelBonus.ClearCache ();
			cardParamDetail.ClearCache();
        }

        /// <summary>
        /// Must stay declared above every repository. C# runs static field initializers in textual
        /// order, so each repository below receives this already-built executor; if it were moved
        /// further down, the repositories above it would be given null.
        /// </summary>
        public static SQLiteQueryExecutor queryExecutor = new SQLiteQueryExecutor(new SqliteDatabase("data/sqlite/" + PlayerPrefs.GetString ("master_token", String.Empty)));
        /// <summary>
        /// The story tables are keyed by their own id columns and use CacheAllFirst. The first
        /// FindOne miss on one of them calls CacheAll for that table, and later lookups by id come
        /// from memory.
        /// </summary>
        public static SQLiteEntityTableRepository<int, MStory> story = new SQLiteEntityTableRepository<int, MStory>(queryExecutor, "m_story", "m_story_id", SQLiteRepositoryCacheType.CacheAllFirst);
        public static SQLiteEntityTableRepository<int, MStoryRoute> story_route = new SQLiteEntityTableRepository<int, MStoryRoute> (queryExecutor, "m_story_route", "m_story_route_id", SQLiteRepositoryCacheType.CacheAllFirst);
        public static SQLiteEntityTableRepository<int, MStoryStage> story_stage = new SQLiteEntityTableRepository<int, MStoryStage> (queryExecutor, "m_story_stage", "m_story_stage_id", SQLiteRepositoryCacheType.CacheAllFirst);
        public static SQLiteEntityTableRepository<int, MStorySeries> story_series = new SQLiteEntityTableRepository<int, MStorySeries> (queryExecutor, "m_story_series", "m_story_series_id", SQLiteRepositoryCacheType.CacheAllFirst);
        public static SQLiteEntityTableRepository<int, MSubStory> subStory = new SQLiteEntityTableRepository<int, MSubStory> (queryExecutor, "m_sub_story", "m_sub_story_id", SQLiteRepositoryCacheType.CacheAllFirst);
        public static SQLiteEntityTableRepository<int, MSubStoryRoute> subStoryRoute = new SQLiteEntityTableRepository<int, MSubStoryRoute> (queryExecutor, "m_sub_story_route", "m_sub_story_route_id", SQLiteRepositoryCacheType.CacheAllFirst);
        public static SQLiteEntityTableRepository<int, MSubStorySeries> subStorySeries = new SQLiteEntityTableRepository<int, MSubStorySeries> (queryExecutor, "m_sub_story_series", "m_sub_story_series_id", SQLiteRepositoryCacheType.CacheAllFirst);
        public static SQLiteEntityTableRepository<int, MItemData> item = new SQLiteEntityTableRepository<int, MItemData> (queryExecutor, "m_item", "m_item_id", SQLiteRepositoryCacheType.CacheAllFirst);
        public static SQLiteEntityTableRepository<int, MCard> card = new SQLiteEntityTableRepository<int, MCard> (queryExecutor, "m_card", "m_card_id", SQLiteRepositoryCacheType.CacheAllFirst);
        /// <summary>
        /// Keyed by the rare column with CardRarity as the ID type. RegisterCache unboxes the
        /// member it reads from each entity to CardRarity, so MCardRare's rare member must be
        /// exactly that enum type.
        /// </summary>
        public static SQLiteEntityTableRepository<CardRarity, MCardRare> cardRare = new SQLiteEntityTableRepository<CardRarity, MCardRare> (queryExecutor, "m_card_rare", "rare", SQLiteRepositoryCacheType.CacheAllFirst);
        public static SQLiteEntityTableRepository<int, MCardSkill> cardSkill = new SQLiteEntityTableRepository<int, MCardSkill> (queryExecutor, "m_card_skill", "m_card_skill_id", SQLiteRepositoryCacheType.CacheAllFirst);
        /// <summary>
        /// cardExp, cardTreePatternNodes, cardLayout and voiceMotion are many-row repositories.
        /// Their Find returns every row whose key column matches, not a single entity.
        /// </summary>
        public static SQLiteManyEntityTableRepository<int, MCardExp> cardExp = new SQLiteManyEntityTableRepository<int, MCardExp>(queryExecutor, "m_card_exp", "card_exp_id", SQLiteRepositoryCacheType.CacheAllFirst);
        public static SQLiteEntityTableRepository<int, MCardLinkSkill> cardLinkSkill = new SQLiteEntityTableRepository<int, MCardLinkSkill>(queryExecutor, "m_card_link_skill", "m_card_link_skill_id", SQLiteRepositoryCacheType.CacheAllFirst);
        /// <summary>
        /// Tables without a key column use SQLiteCacheAllEntityTableRepository, which is fixed to
        /// CacheAllFirst and whose finder is FindAll.
        /// </summary>
        public static SQLiteCacheAllEntityTableRepository<MCardLinkSkillCondition>  cardLinkSkillCondition  = new SQLiteCacheAllEntityTableRepository<MCardLinkSkillCondition> (queryExecutor, "m_card_link_skill_condition");
        public static SQLiteEntityTableRepository<int, MDeckSkill> deckSkill = new SQLiteEntityTableRepository<int, MDeckSkill>(queryExecutor, "m_deck_skill", "m_deck_skill_id", SQLiteRepositoryCacheType.CacheAllFirst);
        public static SQLiteEntityTableRepository<int, MCardTree> cardTree = new SQLiteEntityTableRepository<int, MCardTree>(queryExecutor, "m_card_tree", "m_card_tree_id", SQLiteRepositoryCacheType.CacheAllFirst);
        public static SQLiteManyEntityTableRepository<int, MCardTreePatternNode> cardTreePatternNodes = new SQLiteManyEntityTableRepository<int, MCardTreePatternNode>(queryExecutor, "m_card_tree_pattern_node", "m_card_tree_pattern_id", SQLiteRepositoryCacheType.CacheAllFirst);
        /// <summary>
        /// Layout rows are grouped under the m_card_id value they share, so one card id can return
        /// several MCardLayout rows.
        /// </summary>
        public static SQLiteManyEntityTableRepository<int, MCardLayout>  cardLayout  = new SQLiteManyEntityTableRepository<int, MCardLayout> (queryExecutor, "m_card_layout", "m_card_id", SQLiteRepositoryCacheType.CacheAllFirst);
        public static SQLiteCacheAllEntityTableRepository<MCardTreeBonusEachCard> cardTreeBonusEachCard = new SQLiteCacheAllEntityTableRepository<MCardTreeBonusEachCard> (queryExecutor, "m_card_tree_bonus_each_card");
        public static SQLiteCacheAllEntityTableRepository<MCardSkillLevel> cardSkillLevel = new SQLiteCacheAllEntityTableRepository<MCardSkillLevel> (queryExecutor, "m_card_skill_level");
        public static SQLiteCacheAllEntityTableRepository<MCardParamDetail> cardParamDetail = new SQLiteCacheAllEntityTableRepository<MCardParamDetail> (queryExecutor, "m_card_param_detail");
        public static SQLiteEntityTableRepository<int, MChara> chara = new SQLiteEntityTableRepository<int, MChara> (queryExecutor, "m_chara", "m_chara_id", SQLiteRepositoryCacheType.CacheAllFirst);
        /// <summary>
        /// Keyed by m_chara_id, the same column that keys chara. The same id therefore finds a
        /// character's MChara and its MCharaDetail in two separate repositories.
        /// </summary>
        public static SQLiteEntityTableRepository<int, MCharaDetail> charaDetail = new SQLiteEntityTableRepository<int, MCharaDetail>(queryExecutor, "m_chara_detail", "m_chara_id", SQLiteRepositoryCacheType.CacheAllFirst);
        public static SQLiteCacheAllEntityTableRepository<MBattle> battle = new SQLiteCacheAllEntityTableRepository<MBattle> (queryExecutor, "m_battle");
        public static SQLiteEntityTableRepository<int, MBattleEnemy> battleEnemy = new SQLiteEntityTableRepository<int, MBattleEnemy> (queryExecutor, "m_battle_enemy", "m_battle_enemy_id", SQLiteRepositoryCacheType.CacheAllFirst);
        public static SQLiteEntityTableRepository<int, MQuest> quest = new SQLiteEntityTableRepository<int, MQuest> (queryExecutor, "m_quest", "m_quest_id", SQLiteRepositoryCacheType.CacheAllFirst);
        public static SQLiteCacheAllEntityTableRepository<MQuestMission> questMission = new SQLiteCacheAllEntityTableRepository<MQuestMission> (queryExecutor, "m_quest_mission");
        /// <summary>
        /// Keyed by m_quest_id rather than a bonus id, so FindOne here looks up the bonus by quest.
        /// When the table is loaded, rows that share a quest id overwrite one another in the
        /// dictionary, and the last registered row wins.
        /// </summary>
        public static SQLiteEntityTableRepository<int, MQuestMissionCompleteBonus> questMissionCompleteBonus = new SQLiteEntityTableRepository<int, MQuestMissionCompleteBonus> (queryExecutor, "m_quest_mission_complete_bonus", "m_quest_id", SQLiteRepositoryCacheType.CacheAllFirst);
		public static SQLiteEntityTableRepository<int, MQuestMissionCondition> questMissionCondition = new SQLiteEntityTableRepository<int, MQuestMissionCondition> (queryExecutor, "m_quest_mission_condition", "m_quest_mission_condition_id", SQLiteRepositoryCacheType.CacheAllFirst);
        public static SQLiteCacheAllEntityTableRepository<MQuestMissionConditionDetail> questMissionConditionDetail = new SQLiteCacheAllEntityTableRepository<MQuestMissionConditionDetail> (queryExecutor, "m_quest_mission_condition_detail");
        public static SQLiteEntityTableRepository<int, MQuestBuilding> questBuilding = new SQLiteEntityTableRepository<int, MQuestBuilding> (queryExecutor, "m_quest_building", "m_quest_building_id", SQLiteRepositoryCacheType.CacheAllFirst);
        public static SQLiteCacheAllEntityTableRepository<MArea> area = new SQLiteCacheAllEntityTableRepository<MArea> (queryExecutor, "m_area");
        /// <summary>
        /// CacheOnDemand means FindOne queries only the requested id and keeps that row. FindAll
        /// still calls CacheAll for this policy, because only NoCache bypasses it.
        /// </summary>
        public static SQLiteEntityTableRepository<int, MAreaStage> areaStage = new SQLiteEntityTableRepository<int, MAreaStage> (queryExecutor, "m_area_stage", "m_area_stage_id", SQLiteRepositoryCacheType.CacheOnDemand);
        /// <summary>
        /// With NoCache, FindOne queries on every call and stores nothing, and FindAll reads the
        /// table directly. FindMany fills the dictionary only for the duration of one call and
        /// empties it before returning.
        /// </summary>
        public static SQLiteEntityTableRepository<int, MBackground> background = new SQLiteEntityTableRepository<int, MBackground>(queryExecutor, "m_background", "m_background_id", SQLiteRepositoryCacheType.NoCache);
        public static SQLiteEntityTableRepository<int, MCostume> costume = new SQLiteEntityTableRepository<int, MCostume>(queryExecutor, "m_costume", "m_costume_id", SQLiteRepositoryCacheType.NoCache);
        public static SQLiteEntityTableRepository<int, MVoice> voice = new SQLiteEntityTableRepository<int, MVoice>(queryExecutor, "m_voice", "m_voice_id", SQLiteRepositoryCacheType.NoCache);
        public static SQLiteCacheAllEntityTableRepository<MCharaVoice> charaVoice = new SQLiteCacheAllEntityTableRepository<MCharaVoice>(queryExecutor, "m_chara_voice");
        public static SQLiteEntityTableRepository<int, MLoginBonusItem> loginBonusItem = new SQLiteEntityTableRepository<int, MLoginBonusItem>(queryExecutor, "m_login_bonus_item", "m_login_bonus_item_id", SQLiteRepositoryCacheType.NoCache);
        public static SQLiteEntityTableRepository<int, MFes> fes = new SQLiteEntityTableRepository<int, MFes>(queryExecutor, "m_fes", "m_fes_id", SQLiteRepositoryCacheType.CacheOnDemand);
		public static SQLiteEntityTableRepository<int, MRevivalFes> revivalFes = new SQLiteEntityTableRepository<int, MRevivalFes>(queryExecutor, "m_revival_fes", "m_revival_fes_id", SQLiteRepositoryCacheType.CacheOnDemand);
        public static SQLiteCacheAllEntityTableRepository<MClientVoice> clientVoice = new SQLiteCacheAllEntityTableRepository<MClientVoice>(queryExecutor, "m_client_voice");
        public static SQLiteEntityTableRepository<int, MBgm> bgm = new SQLiteEntityTableRepository<int, MBgm>(queryExecutor, "m_bgm", "m_bgm_id", SQLiteRepositoryCacheType.CacheAllFirst);
        public static SQLiteEntityTableRepository<int, MExchangeShop> exchangeShop = new SQLiteEntityTableRepository<int, MExchangeShop>(queryExecutor, "m_exchange_shop", "m_exchange_shop_id", SQLiteRepositoryCacheType.CacheAllFirst);
        /// <summary>
        /// Many-row lookups by costume id are queried one id at a time. A costume id that returns
        /// no rows is not stored, so each repeated request for it queries the database again.
        /// </summary>
        public static SQLiteManyEntityTableRepository<int, MVoiceMotion> voiceMotion = new SQLiteManyEntityTableRepository<int, MVoiceMotion>(queryExecutor, "m_voice_motion", "m_costume_id", SQLiteRepositoryCacheType.CacheOnDemand);
        public static SQLiteEntityTableRepository<int, MMission> mission = new SQLiteEntityTableRepository<int, MMission>(queryExecutor, "m_mission", "m_mission_id", SQLiteRepositoryCacheType.CacheAllFirst);
        public static SQLiteEntityTableRepository<int, MMissionCondition> missionCondition = new SQLiteEntityTableRepository<int, MMissionCondition>(queryExecutor, "m_mission_condition", "m_mission_condition_id", SQLiteRepositoryCacheType.CacheAllFirst);
        public static SQLiteEntityTableRepository<int, MMissionDetail> missionDetail = new SQLiteEntityTableRepository<int, MMissionDetail>(queryExecutor, "m_mission_detail", "m_mission_detail_id", SQLiteRepositoryCacheType.CacheAllFirst);
		public static SQLiteEntityTableRepository<int, MMissionGroup> missionGroup = new SQLiteEntityTableRepository<int, MMissionGroup>(queryExecutor, "m_mission_group", "m_mission_group_id", SQLiteRepositoryCacheType.CacheAllFirst);
        public static SQLiteEntityTableRepository<int, MMovieDto> movie = new SQLiteEntityTableRepository<int, MMovieDto>(queryExecutor, "m_movie", "m_movie_id", SQLiteRepositoryCacheType.CacheAllFirst);
        public static SQLiteEntityTableRepository<int, MIllust> illust = new SQLiteEntityTableRepository<int, MIllust>(queryExecutor, "m_illust", "m_illust_id", SQLiteRepositoryCacheType.CacheOnDemand);
        public static SQLiteCacheAllEntityTableRepository<MCharaVoiceCondition> charaVoiceCondition = new SQLiteCacheAllEntityTableRepository<MCharaVoiceCondition>(queryExecutor, "m_chara_voice_condition");
        public static SQLiteEntityTableRepository<int, MFesPointBonus> fesPointBonus = new SQLiteEntityTableRepository<int, MFesPointBonus>(queryExecutor, "m_fes_point_bonus", "m_fes_point_bonus_id", SQLiteRepositoryCacheType.CacheOnDemand);
        public static SQLiteEntityTableRepository<int, MGlory> glory = new SQLiteEntityTableRepository<int, MGlory>(queryExecutor, "m_glory", "m_glory_id", SQLiteRepositoryCacheType.CacheOnDemand);
        public static SQLiteEntityTableRepository<int, MFesTowerLevelBonus> towerLevelBonus = new SQLiteEntityTableRepository<int, MFesTowerLevelBonus>(queryExecutor, "m_fes_tower_level_bonus", "m_fes_tower_level_bonus_id", SQLiteRepositoryCacheType.CacheOnDemand);
    }
}
