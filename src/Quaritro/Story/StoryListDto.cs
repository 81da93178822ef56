/*
 * Holds the story-list response: StorySelectListDto keeps one DTO per tab (main, sub, other,
 * events, campaign), and each tab reports a badge count and whether its list has arrived.
 * Route-level DTOs derive from StoryRouteDtoBase. They flatten their episodes into StoryDtoBase
 * lists through GetStoryList and build the IStorySelectParam that StoryFinishApiFactory later
 * switches on. Episode DTOs keep mostly ids from the response and read title, name and script file
 * from MasterDataRepository, most of them caching the row after the first lookup. SetStoryList
 * merges a tab that was fetched later into the object already held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaritro.Common;
using Quaritro.Model;

namespace Quaritro.Story {
	/// <summary>
	/// ストーリー一覧のレスポンスクラス
	/// </summary>
	public class StoryListDto : BaseDto {
		public StorySelectListDto story { get; set; }
		public List<StoryPopupInfo> popup_info { get; set; }
	}

	/// <summary>
	/// ストーリー選択画面、全てのタブの情報を保持するDTO
	/// </summary>
	public class StorySelectListDto {
		public StoryPartMainDto main { get; set; }

		public StoryPartRomanDto sub { get; set; }

		public StoryPartOtherDto other { get; set; }

		public StoryPartEventsDto events { get; set; }

		public StoryCampaignCharaDto campaign { get; set; }

		/// <summary>
		/// バッジの未読件数リストを取得する
		/// </summary>
		/// <returns></returns>
		public Dictionary<StoryPartCategory, int> GetBadgeCountList() {
			// The capacity is the number of enum values. main, sub, other and events are read
			// without null checks, so they must be set. Only campaign is optional: when it is null
			// the dictionary has no campaign key, and indexing it would throw
			// KeyNotFoundException.
			var badgeDict = new Dictionary<StoryPartCategory, int>(Enum.GetValues(typeof(StoryPartCategory)).Length);
			badgeDict.Add(StoryPartCategory.main, main.badge_count);
			badgeDict.Add(StoryPartCategory.sub, sub.badge_count);
			badgeDict.Add(StoryPartCategory.other, other.badge_count);
			badgeDict.Add(StoryPartCategory.events, events.badge_count);
			if (campaign != null) badgeDict.Add(StoryPartCategory.campaign, campaign.badge_count);
			return badgeDict;
		}

		/// <summary>
		/// Enumとクラスを紐づけする
		/// </summary>
		/// <param name="part"></param>
		/// <returns></returns>
		public StoryPartDtoBase GetStoryPartDto(StoryPartCategory part) {
			// The tab DTO is returned as its base type. campaign can be null (GetBadgeCountList
			// allows for that), so the campaign case may return null.
			switch (part) {
				case StoryPartCategory.main:
					return main;
				
				case StoryPartCategory.sub:
					return sub;
				
				case StoryPartCategory.other:
					return other;
				
				case StoryPartCategory.events:
					return events;
				
				case StoryPartCategory.campaign:
					return campaign;

				default:
					throw new SystemException($"Invalid StoryPartCategory: {part}");
			}
		}

		/// <summary>
		/// ストーリー選択画面のリストがセットされているか
		/// </summary>
		/// <returns></returns>
		public bool IsSetStoryList(StoryPartCategory part) {
			switch (part) {
				case StoryPartCategory.main:
					// Each case calls into the tab DTO directly, so the chosen tab, including
					// campaign, must be non-null before this is asked.
					return main.IsSetStoryList();

				case StoryPartCategory.sub:
					return sub.IsSetStoryList();

				case StoryPartCategory.other:
					return other.IsSetStoryList();

				case StoryPartCategory.events:
					return events.IsSetStoryList();
				case StoryPartCategory.campaign:
					return campaign.IsSetStoryList();
				
				default:
					throw new SystemException($"Invalid StoryPartCategory: {part}");
			}
		}

		/// <summary>
		/// 他のタブで取得したストーリー情報を追加する
		/// </summary>
		/// <param name="story"></param>
		/// <param name="part"></param>
		public void SetStoryList(StorySelectListDto story, StoryPartCategory part) {
			// Only the one tab's reference is copied from the other response, so both objects then
			// share that tab DTO. Every other tab is left as it was.
			switch (part) {
				case StoryPartCategory.main:
					main = story.main;
					break;
				
				case StoryPartCategory.sub:
					sub = story.sub;
					break;
				
				case StoryPartCategory.other:
					other = story.other;
					break;
				
				case StoryPartCategory.events:
					events = story.events;
					break;

				case StoryPartCategory.campaign:
					campaign = story.campaign;
					break;
				
				default:
					throw new SystemException($"Invalid StoryPartCategory: {part}");
			}
		}
	}
	
	/// <summary>
	/// 各タブの基底クラスDTO
	/// </summary>
	public abstract class StoryPartDtoBase {
		/// <summary>
		/// Unread count shown on the tab's badge; GetBadgeCountList collects these per tab.
		/// </summary>
		public int badge_count { get; set; }

		/// <summary>
		/// Tells whether the tab's list has been received; subclasses test their list for null.
		/// </summary>
		public abstract bool IsSetStoryList();
	}

	/// <summary>
	/// メインストリリーのタブのDTO
	/// </summary>
	public class StoryPartMainDto : StoryPartDtoBase {
		public List<StorySeriesDto> series_list { get; set; }

		public override bool IsSetStoryList() {
			// An empty list still counts as set; only null means the tab has not been loaded yet.
			return !ReferenceEquals(series_list, null);
		}
	}

	/// <summary>
	/// メインストリーの章のDTO
	/// </summary>
	public class StorySeriesDto : IStorySeries {
		public int m_story_series_id { get; set; }
		public bool release_flag { get; set; }
		public string unrelease_message { get; set; }
		public int badge_count { get; set; }
		public List<StoryStageDto> stage_list { get; set; }
		/// <summary>
		/// Satisfies IStorySeries with the series id from the response.
		/// </summary>
		public int SeriesId => m_story_series_id;
	}

	/// <summary>
	/// メインストリーの節のDTO
	/// </summary>
	public class StoryStageDto {
		public int m_story_stage_id { get; set; }
		public bool release_flag { get; set; }
		public int badge_count { get; set; }
		public MStoryStage.StageType stage_type { get; set; }

		public List<StoryRouteMainDto> route_list { get; set; }
	}

	/// <summary>
	/// メインストーリーの後半/前半のDTO
	/// </summary>
	public class StoryRouteMainDto : StoryRouteDtoBase {
		/// <summary>
		/// The nullable backing fields let values sent in the response take priority. While they
		/// are null, the getters fall back to the route's master row.
		/// </summary>
		private int? _m_story_stage_id;
		private int? _m_chara_id;
		private string _chara_name;
        private CharaDto _route_chara;

        // sqliteから取得するデータ
        private MStoryRoute _SqliteRouteData;
		/// <summary>
		/// Master rows, each looked up on first use through the private properties below and then
		/// kept.
		/// </summary>
		private MStoryStage _SqliteStageData;
		private MStorySeries _SqliteSeriesData;

		// 解放条件に必要なデータ
		private MStoryRoute _conditionRouteData;
		/// <summary>
		/// Rows for the stage, series and route named as this route's release condition; also
		/// loaded on first use.
		/// </summary>
		private MStoryStage _conditionStageData;
		private MStorySeries _conditionSeriesData;

		public List<StoryDto> story_list { get; set; }
		public List<ReleaseConditon> release_condition { get;set; }
		public bool is_release_effect { get; set; }
		public string unrelease_message { get; set; }

		/// <summary>
		/// Derived through a chain: m_story_route_id gives the route row, that gives the stage id,
		/// the stage row gives the series id. m_story_route_id must therefore be set before this or
		/// the name and stage properties are read.
		/// </summary>
		public int m_story_series_id => SqliteStageData.m_story_series_id;

		public int m_story_stage_id {
			// For example, if the response set the stage id to 12, 12 is returned; if it never set
			// one, the route row's stage id is used.
			get => _m_story_stage_id ?? SqliteRouteData.m_story_stage_id;
			set => _m_story_stage_id = value;
		}
		public int m_story_route_id { get; set; }
		public string name => SqliteRouteData.name;

		public override int m_chara_id {
			get => _m_chara_id ?? SqliteRouteData.m_chara_id;
			set => _m_chara_id = value;
		}

		/// <summary>
		/// Resolution order: an explicitly set non-empty name, then the name of a CharaDto cached
		/// earlier, else a new CharaDto built from m_chara_id.
		/// </summary>
		public string chara_name {
			get {
				if (!string.IsNullOrEmpty(_chara_name)) return _chara_name;

				if (_route_chara != null && _route_chara.chara_name != null) {
					return _route_chara.chara_name;
				} else {
					_route_chara = new CharaDto(m_chara_id);
					return _route_chara.chara_name;
				}
			}
			set => _chara_name = value;
		}

		public int StageType => (int)SqliteStageData.stage_type;

		/// <summary>
		/// The stage that must be cleared first comes from this route's own stage row.
		/// ConditionStageData, ConditionSeriesId and ConditionSeriesData are all derived from it in
		/// turn.
		/// </summary>
		public int ConditionStageId => SqliteStageData.condition_stage_id;
		public int ConditionSeriesId => ConditionStageData.m_story_series_id;
		/// <summary>
		/// ConditionSeriesDataの章名を取得するプロパティ
		/// </summary>
		public string ConditionSeriesName => ConditionSeriesData.name;
		/// <summary>
		/// The required intimacy rank comes from the route master row, not from the response.
		/// </summary>
		public int ConditionIntimacyRank => SqliteRouteData.condition_intimacy;
		public int ConditionRouteId => ConditionRouteData.m_story_route_id;

		///<summary>
		///SqliteSeriesDataの章名を取得するプロパティ
		///</summary>
		public string SeriesName => SqliteSeriesData.name;

		/// ルートが開放待ちの場合にtrueを返すプロパティ
		public bool IsComingSoon => !release_flag && !string.IsNullOrEmpty(unrelease_message);

		/// <summary>
		/// Find returns the first stage-type condition. release_condition must hold one, otherwise
		/// Find yields null and reading is_clear throws NullReferenceException.
		/// </summary>
		public bool IsCompleteFirstHalf =>
			release_condition.Find((c) => c.type == ReleaseConditon.ReleaseConditonType.stage).is_clear;

		/// <summary>
		/// Same lookup for the intimacy condition, with the same requirement that such an entry
		/// exists.
		/// </summary>
		public bool IsEnoughIntimacyRank =>
			release_condition.Find((c) => c.type == ReleaseConditon.ReleaseConditonType.intimacy).is_clear;

		public override List<StoryDtoBase> GetStoryList() {
			// Builds a new list on each call, upcasting every episode to the base type.
			return story_list.Select((s) => (StoryDtoBase)s).ToList();
		}

		public override IStorySelectParam GetStorySelectParam() {
			// The series id is resolved through master data, while the stage and route ids come
			// from this DTO.
			return new Main.StorySelectParam(m_story_series_id, m_story_stage_id, m_story_route_id);
		}

		/// <summary>
		/// ルートを1周したかを取得する
		/// </summary>
		/// <returns></returns>
		public bool IsRouteComplete() {
			// All returns true for an empty list, so a route with no stories counts as complete.
			return story_list.All((dto) => dto.read_flag);
		}

		/// <summary>
		/// ルートのDB情報
		/// </summary>
		private MStoryRoute SqliteRouteData {
			get {
				// The row is cached only when FindOne returned non-null; a null result is looked
				// up again on the next read.
				if (_SqliteRouteData == null) _SqliteRouteData = MasterDataRepository.story_route.FindOne(m_story_route_id);
				return _SqliteRouteData;
			}
		}

		/// <summary>
		/// 節のDB情報
		/// </summary>
		private MStoryStage SqliteStageData {
			get {
				if (_SqliteStageData == null) _SqliteStageData = MasterDataRepository.story_stage.FindOne(m_story_stage_id);
				return _SqliteStageData;
			}
		}

		/// <summary>
		/// 章のDB情報
		/// </summary>
		private MStorySeries SqliteSeriesData {
			get {
				if (_SqliteSeriesData == null) _SqliteSeriesData = MasterDataRepository.story_series.FindOne(m_story_series_id);
				return _SqliteSeriesData;
			}
		}

		/// <summary>
		/// 条件に指定されているルートのDB情報
		/// </summary>
		private MStoryRoute ConditionRouteData {
			get {
				if (_conditionRouteData == null) {
					// Takes the first route in FindAll order whose stage equals the condition
					// stage. With no match the result is null, and ConditionRouteId then throws
					// NullReferenceException.
					_conditionRouteData = MasterDataRepository.story_route.FindAll().FirstOrDefault((d) => d.m_story_stage_id == ConditionStageId);
				}
				return _conditionRouteData;
			}
		}

		/// <summary>
		/// 条件に指定されている節のDB情報
		/// </summary>
		private MStoryStage ConditionStageData {
			get {
				if (_conditionStageData == null) _conditionStageData = MasterDataRepository.story_stage.FindOne(ConditionStageId);
				return _conditionStageData;
			}
		}

		/// <summary>
		/// 条件に指定されている章のDB情報
		/// </summary>
		private MStorySeries ConditionSeriesData {
			get {
				if (_conditionSeriesData == null) _conditionSeriesData = MasterDataRepository.story_series.FindOne(ConditionSeriesId);
				return _conditionSeriesData;
			}
		}

		/// <summary>
		/// One entry per release condition sent with the route: its kind and whether the player has
		/// met it.
		/// </summary>
		public class ReleaseConditon {
			public enum ReleaseConditonType {
				stage,
				intimacy
			}

			public ReleaseConditonType type { get; set; }
			public bool is_clear { get; set; }
		}
	}

	/// <summary>
	/// メインストリーの各話のDTO
	/// </summary>
	public class StoryDto : StoryDtoBase {
		private MStory _mStoryData;

		/// <summary>
		/// This property is not cached: every read of title, name or script_file_name runs a new
		/// FindOne.
		/// </summary>
		public MStory MStory => MasterDataRepository.story.FindOne(m_story_id);
		public override string title => MStory.title;
		public override string name => MStory.name;
		public override string script_file_name => MStory.script_file_name;
	}

	/// <summary>
	/// ロマンストーリータブのDTO
	/// </summary>
	public class StoryPartRomanDto : StoryPartDtoBase {
		/// <summary>
		/// List of characters with roman stories; null until this tab has been received.
		/// </summary>
		public List<StoryCharaRomanDto> story_chara_list { get; set; }

		public override bool IsSetStoryList() {
			return !ReferenceEquals(story_chara_list, null);
		}
	}

	/// <summary>
	/// ロマンストーリータブのキャラ単位の情報を保持するDTO
	/// </summary>
	public class StoryCharaRomanDto : StoryRouteDtoBase {
		public int m_sub_story_route_id { get; set; }
		public List<StoryRomanDto> story_list { get; set; }

		public override IStorySelectParam GetStorySelectParam() {
			// The parameter's tab defaults to sub, which StoryFinishApiFactory maps to
			// RomanStoryFinishApi.
			return new Roman.StorySelectParam(m_chara_id);
		}

		public override List<StoryDtoBase> GetStoryList() {
			return story_list.Select((s) => (StoryDtoBase)s).ToList();
		}
	}

	/// <summary>
	/// ロマンストーリータブの話単位の情報を保持するDTO
	/// </summary>
	public class StoryRomanDto : StoryDtoBase {
		/// <summary>
		/// Shared cache: whichever of title, name or script_file_name is read first loads the
		/// MSubStory row, and the other two reuse it.
		/// </summary>
		private MSubStory _mSubStoryData;

		public override string title {
			get {
				if (_mSubStoryData != null) return _mSubStoryData.title;
				// m_story_id is virtual, so StoryCardDto and StoryEventDto send this lookup to
				// their m_sub_story_id instead.
				_mSubStoryData = MasterDataRepository.subStory.FindOne(m_story_id);
				return _mSubStoryData.title;
			}
		}

		public override string name {
			get {
				if (_mSubStoryData != null) return _mSubStoryData.name;
				_mSubStoryData = MasterDataRepository.subStory.FindOne(m_story_id);
				return _mSubStoryData.name;
			}
		}

		public override string script_file_name {
			get {
				if (_mSubStoryData != null) return _mSubStoryData.script_file_name;
				_mSubStoryData = MasterDataRepository.subStory.FindOne(m_story_id);
				return _mSubStoryData.script_file_name;
			}
		}
	}
	
	/// <summary>
	/// ストーリーの話単位のDTOの基底クラス
	/// </summary>
	public abstract class StoryDtoBase {
		/// <summary>
		/// Virtual so that subclasses can map the episode id to a different response field.
		/// </summary>
		public virtual int m_story_id { get;set; }
		public bool full_voice_flag { get; set; }
		public bool release_flag { get; set; }
		public bool new_release_flag { get; set; }
		public bool prev_story_release_flag { get; set; }
		public bool read_flag { get; set; }
		public virtual string condition_description { get; set; }

		public abstract string title { get; }
		public abstract string name { get; }
		public abstract string script_file_name { get; }
	}

	/// <summary>
	/// 各タブのルート単位のDTOの基底クラス
	/// </summary>
	public abstract class StoryRouteDtoBase {
		public abstract List<StoryDtoBase> GetStoryList();
		public abstract IStorySelectParam GetStorySelectParam();

		public virtual int m_chara_id { get; set; }
		public bool is_release { get; set; }
		public bool release_flag { get; set; }
		public bool is_display_full_voice { get; set; }
		public ScrollContentPopupData condition_info { get; set; }
		public int badge_count { get; set; }
		private MCharaDetail _MCharaDetail;
		/// <summary>
		/// Character detail looked up by m_chara_id on first read and kept afterwards.
		/// </summary>
		public MCharaDetail MCharaDetail {
			get {
				if (_MCharaDetail != null)
					return _MCharaDetail;
				
				_MCharaDetail = MasterDataRepository.charaDetail.FindOne(m_chara_id);
				return _MCharaDetail;
			}
		}
	}

	/// <summary>
	/// その他ストーリータブのDTO
	/// </summary>
	public class StoryPartOtherDto : StoryPartDtoBase {
		public StoryOtherCategoryCardDto card { get; set; }
		public StoryOtherCategoryQuestDto quest { get; set; }

		public override bool IsSetStoryList() {
			// The other tab counts as loaded only once both the card and quest groups and their
			// character lists are present.
			return card != null && quest != null && card.story_chara_list != null && quest.story_chara_list != null;
		}
	}

	/// <summary>
	/// その他ストーリータブのカード/クエストを保持するDTO
	/// </summary>
	public class StoryOtherCategoryCardDto {
		public int badge_count { get; set; }
		public List<StoryCharaCardDto> story_chara_list { get; set; }
	}

	/// <summary>
	///  その他ストーリータブのカード/クエストを保持するDTO
	/// </summary>
	public class StoryOtherCategoryQuestDto {
		public int badge_count { get; set; }
		public List<StoryCharaQuestDto> story_chara_list { get; set; }
	}

	/// <summary>
	/// その他ストーリータブのカードのキャラ単位の情報を保持するDTO
	/// </summary>
	public class StoryCharaCardDto : StoryRouteDtoBase {
		public List<StoryCardRouteDto> route_list { get; set; }

		public override List<StoryDtoBase> GetStoryList() {
			var storyList = new List<StoryDtoBase>();
			// Routes are concatenated in list order; for example, routes holding 3 and 2 stories
			// give 5 entries, the first route's stories first.
			route_list.ForEach((route) => {
				storyList.AddRange(route.GetStoryList());
			});
			return storyList;
		}

		public override IStorySelectParam GetStorySelectParam() {
			// Card and quest characters both return this same parameter type;
			// StoryFinishApiFactory then tells them apart by its small tab.
			return new Card.StorySelectParam(m_chara_id);
		}
	}

	/// <summary>
	///  その他ストーリータブのカードのキャラ単位のストーリー情報を保持するDTO
	/// </summary>
	public class StoryCardRouteDto : IStoryOtherRouteDto {
		public int m_sub_story_route_id { get; set; }
		public List<StoryCardDto> story_list { get; set; }
		
		public List<StoryDtoBase> GetStoryList() {
			return story_list.Select((dto) => (StoryDtoBase)dto).ToList();
		}
	}

	/// <summary>
	///  その他ストーリータブのカードの話単位の情報を保持するDTO
	/// </summary>
	public class StoryCardDto : StoryRomanDto {
		public int m_card_id { get; set; }
		public int m_sub_story_id { get; set; }
		/// <summary>
		/// Only the getter is overridden, so master lookups in StoryRomanDto use m_sub_story_id.
		/// </summary>
		public override int m_story_id => m_sub_story_id;
	}

	/// <summary>
	/// その他ストーリータブのクエストのキャラ単位の情報を保持するDTO
	/// </summary>
	public class StoryCharaQuestDto : StoryRouteDtoBase {
		public List<StoryQuestRouteDto> route_list { get; set; }

		public override List<StoryDtoBase> GetStoryList() {
			var storyList = new List<StoryDtoBase>();
			route_list.ForEach((route) => {
				storyList.AddRange(route.GetStoryList());
			});
			return storyList;
		}

		public override IStorySelectParam GetStorySelectParam() {
			return new Card.StorySelectParam(m_chara_id);
		}
	}

	/// <summary>
	/// その他ストーリータブのクエストのキャラ単位のストーリー情報を保持するDTO
	/// </summary>
	public class StoryQuestRouteDto : IStoryOtherRouteDto {
		public int m_quest_id { get; set; }

		private List<StoryQuestDto> _story_list { get; set; }
		public List<StoryQuestDto> story_list {
			get => _story_list;
			// Whenever a list is assigned, each item gets its position and the list size. A null
			// list would throw here in the foreach.
			set {
				_story_list = value;
				// 各ストーリーに何話目かという情報をセットしておく
				int i = 0;
				foreach (var storyDto in _story_list) {
					i++;
					// One-based in list order; for three stories storyNum becomes 1, 2 and 3 and
					// storyMax is 3 for each. The numbers are not updated if the list is changed
					// later without being assigned again.
					storyDto.storyNum = i;
					storyDto.storyMax = _story_list.Count;
				}
			}
		}

		public List<StoryDtoBase> GetStoryList() {
			// Stamps each story with this route's quest id so that StoryQuestDto can find its
			// quest. This must run before a story's title is read.
			story_list.ForEach((s) => s.m_quest_id = m_quest_id);
			return story_list.Select((dto) => (StoryDtoBase)dto).ToList();
		}
	}

	/// <summary>
	/// その他ストーリータブのクエストの話単位の情報を保持するDTO
	/// </summary>
	public class StoryQuestDto : StoryDtoBase {
		public int m_quest_id { get; set; }
		public int talk_exp { get; set; }
		private MQuest _mQuestData;

		/// <summary>
		/// Quest name followed by a localized suffix from ExternalTextController.
		/// </summary>
		public override string title => GetQuestName() + SingletonBehaviour<ExternalTextController>.Instance.GetText("story_select_quest_story_title_postfix");
		/// <summary>
		/// Episode position within the quest, e.g. "2/5" for the second of five stories.
		/// </summary>
		public override string name => storyNum + "/" + storyMax;
		/// <summary>
		/// Quest entries do not supply a script name through this DTO; reading it throws
		/// NotSupportedException.
		/// </summary>
		public override string script_file_name => throw new System.NotSupportedException();

		private MQuest _mQuest {
			get {
				if (_mQuestData != null) return _mQuestData;
				// First throws InvalidOperationException when no quest has this id. m_quest_id
				// stays 0 until StoryQuestRouteDto.GetStoryList has stamped it.
				_mQuestData = MasterDataRepository.quest.FindAll().Where((d) => d.m_quest_id == m_quest_id).First();
				return _mQuestData;
			}
		}

		/// <summary>
		/// クエストタイトルを取得する
		/// </summary>
		private string GetQuestName() {
			return _mQuest.quest_name;
		}

		// 何話目かを表示するために必要な情報
		public int storyMax { get; set; }
		public int storyNum { get; set; }
	}

	/// <summary>
	/// ストーリー選択画面のイベントストーリータブのDTO
	/// </summary>
	public class StoryPartEventsDto : StoryPartDtoBase {
		/// <summary>
		/// Events of this tab; null until the tab has been received.
		/// </summary>
		public List<StoryEventRouteDto> event_list { get; set; }

		public override bool IsSetStoryList() {
			return !ReferenceEquals(event_list, null);
		}
	}

	/// <summary>
	/// イベントストーリータブのイベント単位の情報を保持するDTO
	/// </summary>
	public class StoryEventRouteDto : StoryRouteDtoBase, IStorySeries {
		public StoryEventRouteDto() {
			m_chara_id = 0; // 他のタブで使っているフィールドのため、0を設定する
		}

		public int m_event_id { get; set; }
		public int m_sub_story_route_id { get; set; }
		public List<StoryEventDto> story_list { get; set; }
		
		private MFes _mFes;


		public override List<StoryDtoBase> GetStoryList() {
			return story_list.Select((s) => (StoryDtoBase)s).ToList();
		}

		public override IStorySelectParam GetStorySelectParam() {
			// The parameter is keyed by the sub-story route id, not by m_event_id.
			return new Events.StorySelectParam(m_sub_story_route_id);
		}

		/// <summary>
		/// シリーズ ID を返す
		/// </summary>
		public int SeriesId => m_event_id;

		/// <summary>
		/// Event name from the fes master row with id m_event_id, loaded on first read and cached.
		/// </summary>
		public string EventName {
			get {
				if (_mFes == null) {
					_mFes = MasterDataRepository.fes.FindOne(m_event_id);
				}
				return _mFes.name;
			}
		}
	}

	/// <summary>
	/// ストーリー選択画面のイベントストーリータブのイベント単位の話単位の情報を保持するDTO
	/// </summary>
	public class StoryEventDto : StoryRomanDto {
		public int m_sub_story_id { get; set; }
		/// <summary>
		/// Redirects the master lookups in StoryRomanDto to m_sub_story_id.
		/// </summary>
		public override int m_story_id => m_sub_story_id;
	}

	/// <summary>
	/// story_start.phpのレスポンス情報を持つラッパクラス
	/// </summary>
	public class StoryStartDto : BaseDto {
		/// <summary>
		/// Script to play, the script that follows it, the story number and the title, as returned
		/// when a story starts.
		/// </summary>
		public StoryInfo story_info { get; set; }

		public class StoryInfo {
			public string script_file_name { get; set; }
			public string next_script_file_name { get; set; }
			public int story_number { get; set; }
			public string title { get; set; }
		}
	}

	/// <summary>
	/// story_finish.phpのレスポンスDTO
	/// </summary>
	public class StoryFinishDto : BaseDto {
		/// <summary>
		/// Bonuses granted when a story is finished.
		/// </summary>
		public List<GiveBonus> bonus_list { get; set; }
	}

	/// <summary>
	/// キャンペーンストーリータブのDTO
	/// </summary>
	public class StoryCampaignCharaDto : StoryPartDtoBase {

		/// <summary>
		/// Each element is a StoryCampaignSeriesDto; null until the tab has been received.
		/// </summary>
		public List<StoryCampaignSeriesDto> story_chara_list { get; set; }
		public override bool IsSetStoryList() {
			return !ReferenceEquals(story_chara_list, null);
		}
	}

	public class StoryCampaignSeriesDto : StoryRouteDtoBase {
		public List<StoryCampaignRouteDto> route_list { get; set; }
		public override List<StoryDtoBase> GetStoryList() {
			// Flattens the stories of every route in list order, the same way the card and quest
			// character DTOs do.
			var storyList = new List<StoryDtoBase>();
			route_list.ForEach((route) => {
				storyList.AddRange(route.GetStoryList());
			});
			return storyList;
		}

		public override IStorySelectParam GetStorySelectParam() {
			// Keyed by the character id inherited from StoryRouteDtoBase.
			return new Campaign.StoryCampaignSelectParam(m_chara_id);
		}
	}
	

	public class StoryCampaignRouteDto {
		public int m_sub_story_route_id { get; set; }
		public List<StoryCampaignEpisodeDto> story_list { get; set; }

		public List<StoryDtoBase> GetStoryList() {
			return story_list.Select((s) => (StoryDtoBase)s).ToList();
		}
	}

	/// <summary>
	/// キャンペーンストーリータブの話単位のDTO
	/// </summary>
	public class StoryCampaignEpisodeDto : StoryDtoBase {
		private MSubStory _mSubStoryData;
		public int m_sub_story_id { get; set; }

		/// <summary>
		/// Only a getter is given, so the episode id always reflects m_sub_story_id.
		/// </summary>
		public override int m_story_id {
			get {
				return m_sub_story_id;
			}
		}
		public override string title {
			get {
				if (_mSubStoryData != null) return _mSubStoryData.title;
				_mSubStoryData = MasterDataRepository.subStory.FindOne(m_sub_story_id);
				return _mSubStoryData.title;
			}
		}

		public override string name {
			get {
				if (_mSubStoryData != null) return _mSubStoryData.name;
				_mSubStoryData = MasterDataRepository.subStory.FindOne(m_sub_story_id);
				return _mSubStoryData.name;
			}
		}

		public override string script_file_name {
			get {
				if (_mSubStoryData != null) return _mSubStoryData.script_file_name;
				_mSubStoryData = MasterDataRepository.subStory.FindOne(m_sub_story_id);
				return _mSubStoryData.script_file_name;
			}
		}

		/// <summary>
		/// Reads the text from the MSubStory row rather than from any value held by the base
		/// property.
		/// </summary>
		public override string condition_description {
			get {
				if (_mSubStoryData != null) return _mSubStoryData.condition_description;
				_mSubStoryData = MasterDataRepository.subStory.FindOne(m_sub_story_id);
				return _mSubStoryData.condition_description;
			}
		}
	}

	public class StoryPopupInfo : PopupBody {
		public List<StoryTargetInfo> target_info { get; set; }
		
	}

	public class StoryTargetInfo {
		/// <summary>
		/// Tab that a popup targets, together with the ids it refers to in that tab.
		/// </summary>
		public StoryPartCategory target_tab { get; set; }
		public int[] target_id_list { get; set; }
	}
}
