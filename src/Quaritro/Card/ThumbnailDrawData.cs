/*
 * Holds the values a card thumbnail shows, copied from a card summary DTO when one is given. The
 * constructor always copies identity, names, type, rarity, sell price, skill level and specify
 * values. It then reads optional boolean flags by position to decide which extra values to fill,
 * leaving nullable fields null when they were not requested. The DTO is kept so the skill caption,
 * the evolved limit-break count and the cast back to CardSummaryDto can read it. Callers reassign
 * scale, using the magnification constants, when the same objects move between screens.
 */
using UnityEngine;
using RALDATOR.UpperView;

namespace Quaritro.Card
{
	public class ThumbnailDrawData
	{
		public ThumbnailDrawData(CardSummaryDto cardData, float scale, DefaultThumbnailType defaultImageType, params bool[] display_flags)
		{
			this.rawData = cardData;
			this.default_image_type = defaultImageType;
			this.scale = scale;
			// A null DTO gives an empty thumbnail: only is_empty, scale and the default image type
			// are set, and every other field keeps its default.
			if (cardData == null)
			{
				this.is_empty = true;
				return;
			}
			this.m_card_id = cardData.m_card_id;
			this.card_number = cardData.card_number;
			this.card_name = cardData.card_name;
			this.chara_name = cardData.chara_name;
			this.card_type = cardData.card_type;
			this.rarity = cardData.rarity;
			this.price = cardData.SellPrice;
			this.skill_level = cardData.skill_level;
			this.display_limit_break_flag = new bool?(cardData.display_limit_break_flag);
			this.is_evolve = (cardData.evolve_count > 0);
			this.is_enable_evolve = cardData.isEnableEvolve;
			this.power_specify = cardData.power_specify;
			this.tech_specify = cardData.technique_specify;
			this.speed_specify = cardData.speed_specify;
			// Flags are positional: 0 status, 1 limit break, 2 specify, 3 in deck, 4 protected, 5
			// leader, 6 new, 7 SSR, 8 stats regardless of scene. Each later test checks the length
			// first, so a short array just stops early; for example (true, false, true) fills
			// status and specify and leaves in deck through SSR null.
			if (display_flags == null || display_flags.Length == 0)
			{
				return;
			}
			int num = 0;
			if (display_flags[num++])
			{
				this.is_status_display = true;
				this.level = cardData.card_level;
				// Level always comes with status, but power, technique, speed and total stay zero
				// on the friend list, event ranking and battle result scenes unless flag 8 also
				// fills them.
				if (SceneTransitionManager.currentScene != SceneType.FriendList && SceneTransitionManager.currentScene != SceneType.EventRanking && SceneTransitionManager.currentScene != SceneType.BattleResult)
				{
					this.power = cardData.power;
					this.tech = cardData.technique;
					this.speed = cardData.speed;
					this.total = cardData.total_attributes;
				}
			}
			if (display_flags.Length > num && display_flags[num++])
			{
				this.limit_break = new int?(cardData.limit_break);
			}
			if (display_flags.Length > num && display_flags[num++])
			{
				this.is_specify = new bool?(cardData.power_up_flag);
				// A specify icon set on the DTO wins; otherwise the master card's value is used,
				// then replaced by the active specify parameters when that singleton exists.
				if (cardData.specify_icon_type.HasValue)
				{
					this.specify_icon_type = cardData.specify_icon_type.Value;
				}
				else
				{
					this.specify_icon_type = cardData.MCard.specify_icon_type;
					if (UCardSpecifyParam.Exists())
					{
						switch (UCardSpecifyParam.Instance.specifyParamType)
						{
						case UCardSpecifyParam.SpecifyParamType.Event:
						{
							// For an event, a per-card entry found by card number overrides the
							// master value; with no entry the master value stays.
							SpecifyCardInfo info = UCardSpecifyParam.Instance.GetInfo(this.card_number);
							if (info != null)
							{
								this.specify_icon_type = info.specify_icon_type;
							}
							break;
						}
						case UCardSpecifyParam.SpecifyParamType.TowerEvent:
							// For a tower event the icon depends only on rarity; TryGetValue
							// writes the field directly, and a rarity with no entry falls back to
							// normal.
							if (!UCardSpecifyParam.Instance.decSpecifyTowerEvent.TryGetValue(cardData.rarity, out this.specify_icon_type))
							{
								this.specify_icon_type = CardSpecifyType.normal;
							}
							break;
						}
					}
				}
			}
			if (display_flags.Length > num && display_flags[num++])
			{
				this.is_in_deck = new bool?(cardData.InDeck);
			}
			if (display_flags.Length > num && display_flags[num++])
			{
				this.is_protected = new bool?(cardData.protect_flag);
			}
			if (display_flags.Length > num && display_flags[num++])
			{
				this.is_leader = new bool?(cardData.leader_flag);
			}
			if (display_flags.Length > num && display_flags[num++])
			{
				this.is_new = new bool?(cardData.new_flag);
			}
			if (display_flags.Length > num && display_flags[num++])
			{
				this.is_ssr = new bool?(cardData.rarity == CardRarity.SSR);
			}
			if (display_flags.Length > num && display_flags[num++])
			{
				this.level = cardData.card_level;
				this.power = cardData.power;
				this.tech = cardData.technique;
				this.speed = cardData.speed;
				this.total = cardData.total_attributes;
			}
		}

		/// <summary>
		/// Leaves rawData null, so the cast below builds a DTO from the m_card_id and card_number
		/// the caller sets.
		/// </summary>
		public ThumbnailDrawData()
		{
		}

		public string skill_caption
		{
			get
			{
				// Reads the stored DTO's skill data, so it needs a non-null card passed to the
				// other constructor.
				return this.rawData.skillData.description;
			}
		}

		/// <summary>
		/// Returns the stored DTO itself when present; otherwise a new DTO carrying only the card
		/// id and number.
		/// </summary>
		public static explicit operator CardSummaryDto(ThumbnailDrawData val)
		{
			CardSummaryDto cardSummaryDto = val.rawData;
			if (cardSummaryDto == null)
			{
				cardSummaryDto = new CardSummaryDto
				{
					m_card_id = val.m_card_id,
					card_number = val.card_number
				};
			}
			return cardSummaryDto;
		}

		public int displayable_limit_break_count
		{
			get
			{
				// Evolved cards report the DTO's max limit-break count; others report limit_break,
				// which is set only when flag 1 was true, and reading Value on null throws
				// InvalidOperationException.
				return ((!this.is_evolve) ? this.limit_break : new int?(this.rawData.max_limit_break_count)).Value;
			}
		}

		/// <summary>
		/// Per-screen scale values; the discard popup switches between the discard confirm and
		/// discard list values.
		/// </summary>
		public const float CardListMagnification = 1f;

		public const float DiscardListMagnification = 0.82f;

		public const float DiscardConfirmMagnification = 0.74f;

		public const float CardAlbumMagnification = 0.9f;

		public const float AwakeDetailMagnification = 0.8f;

		public const float BattleMemberChangeMagnification = 0.8f;

		public const float QuestMemberChangeMagnification = 0.8f;

		public const float QuestDeckEditMagnification = 1f;

		public const float FriendDeckMagnification = 1f;

		public const float QuestDeckSelectMagnification = 0.8f;

		public const float MilkHallMemberChangeMagnification = 0.9f;

		public const float GachaResultMagnification = 1f;

		public const float ShopExchangeMagnification = 0.8f;

		public const float FesEncountMagnification = 1f;

		public const float CooperatorListMagnification = 0.8f;

		public const float KizunaBonusListMagnification = 0.7f;

		public const float BattleDeckEditMagnification = 0.7f;

		public const float QuestResultMagnification = 0.8f;

		public const float FriendListMagnification = 0.8f;

		public const float PresentBoxMagnification = 0.8f;

		public const float FriendConfirmMagnification = 1f;

		public const float EventOverViewMagnification = 0.7f;

		public const float EventRankingMagnification = 0.8f;

		public const float EventRewardMagnification = 0.8f;

		public const float ShopExchangePopupMagnification = 0.9f;

		public const float TowerEventUserBalloonMagnification = 0.45f;

		public const float TowerEventDetailPopupMagnification = 0.85f;

		public const float TowerEventBonusPopupMagnification = 0.9f;

		public const float TowerEventRankingRankMagnification = 1f;

		public const float TowerEventRankingDeckMagnification = 0.9f;

		public const float RevivalAppealBonusMagnification = 0.4f;

		public const float PresentBoxReceiveAllMagnification = 0.5f;

		private CardSummaryDto rawData;

		public int m_card_id;

		public int card_number;

		/// <summary>
		/// Null means the matching display flag was missing or false.
		/// </summary>
		public int? limit_break;

		public bool? is_specify;

		public bool? display_limit_break_flag;

		public string chara_name;

		public string card_name;

		public bool? is_selectable;

		public bool? is_protected;

		public bool? is_in_deck;

		public bool? is_leader;

		public CardSpecifyType specify_icon_type;

		public bool? is_new;

		public bool is_status_display;

		public int level;

		public bool? is_ssr;

		public int power;

		public int tech;

		public int speed;

		public int power_specify;

		public int tech_specify;

		public int speed_specify;

		public int total;

		public CardType card_type;

		public CardRarity rarity;

		public int price;

		public int skill_level;

		public float scale;

		public DefaultThumbnailType default_image_type;

		public bool is_empty;

		public bool is_force_enable_tap;

		public int fixed_chara_id;

		public bool is_evolve;

		public bool is_enable_evolve;

		public CardType? force_color;
	}
}
