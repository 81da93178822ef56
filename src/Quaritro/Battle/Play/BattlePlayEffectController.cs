/*
 * Builds and plays an animated battle effect sequence from a BattleInfoDto. Init copies the enemy,
 * leader, friend card, first deck, and the first link-skill and deck-skill entries into a
 * BattlePlayEffectData. It then queues the needed images and sound effects and waits for the
 * download. After that it fills boss and character sprites, skill texts and skill panels, and
 * creates one cut-in character for each card of the first deck. Animator bools and triggers drive
 * playback, and the Anim_ methods play sounds and voices and run the finish and skip-button
 * callbacks that the owner set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Quaritro.Card;
using Quaritro.Card.DeckEdit.BattleDeckEdit;
using Quaritro.Common;
using Quaritro.Model;
using RALDATOR.ResourceLoader;
using RALDATOR.Sound;
using RALDATOR.UpperView;
using DG.Tweening;
using RALDATOR;
using Quaritro.Battle;

namespace Quaritro.Battle.Play
{
	/// <summary>
	/// RequireComponent makes Unity add an Animator when this component is added; playback goes
	/// through the serialized _animator field.
	/// </summary>
	[RequireComponent(typeof(Animator))]
	public class BattlePlayEffectController : MonoBehaviour
	{
		#region プロパティ定義
		/// <summary>
		/// Each boss sprite gets the same enemy image: a card image when the enemy has a card id
		/// above zero, otherwise a story texture.
		/// </summary>
		[Header("Boss")]
		[SerializeField]
		UnityEngine.SpriteRenderer[] _bossSprites;

		[Header("Skill")]
		[SerializeField]
		UnityEngine.TextMesh _leaderSkill;
		[SerializeField]
		UnityEngine.TextMesh _friendSkill;
		[SerializeField]
		UnityEngine.SpriteRenderer[] _leaderSprite;
		[SerializeField]
		UnityEngine.SpriteRenderer[] _friendSprite;
		/// <summary>
		/// Slot i shows combo skill i from cardComboSkill, so this list needs at least as many
		/// entries as there are combo skills.
		/// </summary>
		[SerializeField]
		private List<LinkSkillObject> _linkSkillList;

		/// <summary>
		/// _charaSprite, _charaFinishSprite, _cutinCharaRoot and _cutinAnimatorController are
		/// indexed by each card's position in the first deck, so each needs one entry per card.
		/// </summary>
		[Header("Battle")]
		[SerializeField]
		List<UnityEngine.SpriteRenderer> _charaSprite;

		[Header("Finish")]
		[SerializeField]
		List<UnityEngine.SpriteRenderer> _charaFinishSprite;

		[SerializeField]
		List<UnityEngine.Transform> _cutinCharaRoot;
		/// <summary>
		/// Indexed by chara id minus one, so prefab order follows chara ids starting at 1.
		/// </summary>
		[SerializeField]
		List<UnityEngine.GameObject> _cutinCharaPrefab;

		[SerializeField]
		UnityEngine.Animator _animator;

		[SerializeField]
		List<UnityEngine.RuntimeAnimatorController> _cutinAnimatorController;
		#endregion

		#region Variables

		/// <summary>
		/// One UI panel for a combo skill; iconSprite holds one renderer per icon shown for that
		/// skill.
		/// </summary>
		[System.Serializable]
		class LinkSkillObject
		{
			public UnityEngine.GameObject root;
			public UnityEngine.TextMesh skillName;
			public UnityEngine.TextMesh skillEffect;
			public List<UnityEngine.SpriteRenderer> iconSprite;
			public  UnityEngine.Transform iconRoot;
		}

		protected class BattlePlayEffectData
		{
			private List<CardComboSkillInfo> _cardComboSkill;

			public EnemyInfo enemyInfo { get; set; }

			public List<BattleDeckDto> deck_list { get; set; }

			public CardSummaryDto leaderCard { get; set; }

			public CardSummaryDto friendCard { get; set; }

			public List<MCardLinkSkill> linkSkill { get; set; }

			public int linkSkillCount
			{
				// Returns 0 when linkSkill is null, as cardComboSkill also checks for null first.
				get { return linkSkill == null ? 0 : linkSkill.Where(d => d != null).Count(); }
			}

			public MDeckSkill deckSkill { get; set; }

			/// <summary>
			/// Rebuilds the list on every read: the deck skill first if set, then each non-null
			/// link skill in order. For example, a deck skill plus link skills [A, null, B] gives
			/// three entries, with the deck skill at index 0.
			/// </summary>
			public List<CardComboSkillInfo> cardComboSkill
			{
				get
				{
					_cardComboSkill = new List<CardComboSkillInfo>();

					if (deckSkill != null)
					{
						_cardComboSkill.Add(new CardComboSkillInfo() { DeckSkill = deckSkill });
					}

					if (linkSkill != null)
					{
						var skills = linkSkill.Where(d => d != null);

						foreach (var skill in skills)
						{
							_cardComboSkill.Add(new CardComboSkillInfo() { LinkSkill = skill });
						}
					}

					return _cardComboSkill;
				}
			}
		}

		[SerializeField]
		UnityEngine.GameObject _linkSkillRoot;
		/// <summary>
		/// Indexed by total skill count minus one, so it needs an entry for every count from 1 up
		/// to the number of panels.
		/// </summary>
		[SerializeField]
		List<UnityEngine.Vector3> _linkSkillRootPosition;

		private BattlePlayEffectData _effData;
		private Action _onBattleFinish;
		private Action _onSkipButtonOff;

		private Action _endCallback;

		/// <summary>
		/// Set from _totalSkillCount and passed to the animator as isLinkSkill.
		/// </summary>
		private bool _isExsitsSkill;
		private List<MClientVoice> _voiceList;
		private string _leaderSkillVoiceFile;
		private string _friendSkillVoiceFile;

		private BattleInfoDto _dto;
		private BattleDeckDto _mainDeck;
		private List<BattleDeckDto> _deckList = new List<BattleDeckDto>();
		private int _deckSkillCount;
		private int _linkSkillCount;
		private int _totalSkillCount;
		/// <summary>
		/// Counts plays made by Anim_SE_LinkSkill, which stops playing once this reaches
		/// _linkSkillCount.
		/// </summary>
		private int _sePlayCount;

		/// <summary>
		/// RegisterDownloadInfo queues every name here for download along with the card images.
		/// </summary>
		private readonly string[] _seFileList = new string[]
		{
			"se_401",
			"se_402",
			"se_403",
			"se_406",
			"se_407_a",
			"se_407_b",
			"se_407_c",
			"se_407_d",
			"se_408",
			"se_409",
			"se_410",
		};

		/// <summary>
		/// True when the battle has a cooperator card; it gates the friend skill setup and the
		/// friend image download.
		/// </summary>
		private bool _isUseFriend = false;

		[SerializeField] private SceneType _deckSelectSceneType = SceneType.BattleDeckSelect;

		#endregion

		#region プロパティ

		/// <summary>
		/// Write-only; Anim_Battle_Finish and Anim_SkipButton_Off invoke these callbacks and skip a
		/// null one.
		/// </summary>
		public Action onBattleFinish { set { _onBattleFinish = value; } }
		public Action onSkipButtonOff { set { _onSkipButtonOff = value; } }

		/// <summary>
		/// Virtual so subclasses can report another category; Init passes battle_skill to GetVoice
		/// directly.
		/// </summary>
		public virtual Quaritro.Model.CategoryType voiceCategory
		{
			get { return CategoryType.battle_start; }
		}

		public SceneType deckSelectSceneType
		{
			get { return _deckSelectSceneType; }
		}

		#endregion


		#region IEnumerator

		/// <summary>
		/// Needs dto.deck to have a first deck with at least one card, because the leader is card 0
		/// of it. Order matters: _effData and _isUseFriend are set before RegisterDownloadInfo,
		/// which reads both, and textures are loaded onto sprites only after that download is
		/// awaited.
		/// </summary>
		public IEnumerator Init(BattleInfoDto dto,bool isClear)
		{
			_dto = dto;

			_effData = new BattlePlayEffectData()
			{
				enemyInfo = dto.enemy,
				deck_list = dto.deck,
				leaderCard = dto.deck.FirstOrDefault().card_list[0],
				friendCard = dto.cooperator_card,
				linkSkill = dto.linkSkillData.FirstOrDefault(),
				deckSkill = dto.deckSkillData.FirstOrDefault(),
			};

			_voiceList = dto.voiceList;
			_deckList = dto.deck;
			_mainDeck = _deckList.FirstOrDefault();

			_isUseFriend = _effData.friendCard != null;

			if (_effData.cardComboSkill != null)
			{
				// Deck skill (0 or 1) plus non-null link skills, for example 1 + 2 = 3.
				_totalSkillCount = _effData.cardComboSkill.Count;
			}

			SetEnemyInfo(_effData.enemyInfo);

			// リソースダウンロード情報を登録
			yield return StartCoroutine(RegisterDownloadInfo());

			// スキルがあるかどうかの情報をセット
			_isExsitsSkill = _totalSkillCount > 0;
			_animator.SetBool("isLinkSkill", _isExsitsSkill);
			_animator.SetBool("isClear",isClear);

			// エネミー画像
			for (int i = 0; i < _bossSprites.Length; i++)
			{
				// カード
				if (_effData.enemyInfo.m_card_id > 0)
				{
					// Enemies with a card id above zero use their full-length card image; the
					// others use the story image named by image_file_name.
					TextureLoader.CardFull.Load(
						new CardFullLoadInfo(_effData.enemyInfo.m_card_id, _effData.enemyInfo.display_limit_break_flag, CardFullImageType.full_length),
						_bossSprites[i]
					);
				}
				// ストーリー
				else
				{
					TextureLoader.Story.Load(_dto.enemy.image_file_name, _bossSprites[i]);
				}
			}

			// リーダースキル
			_leaderSkill.text = _effData.leaderCard.skillData.name;
			// GetVoice returns null when no voice matches, so the file name stays null if the
			// leader has no battle_skill voice.
			var leaderVoice = GetVoice(CategoryType.battle_skill, _effData.leaderCard.MCard.m_chara_id);
			_leaderSkillVoiceFile = leaderVoice != null ? leaderVoice.voice_file_name : null;

			for (int i = 0; i < _leaderSprite.Length; i++)
			{
				TextureLoader.CardFull.Load(
					new CardFullLoadInfo(
						_effData.leaderCard.m_card_id,
						_effData.leaderCard.display_limit_break_flag,
						CardFullImageType.full_length
					),
					_leaderSprite[i]
				);
			}

			// Only the first leader sprite's transform gets the body layout; the other leader
			// sprites just receive the texture.
			CardFullLayoutUtil.SetLayout2DRoot(
				_effData.leaderCard.m_card_id,
				_effData.leaderCard.display_limit_break_flag,
				_leaderSprite[0].transform,
				CardFullLayoutUtil.LayoutType.Body,
				CardFullLayoutUtil.FaceScaleType.Adjust
			);

			// Without a cooperator card, the friend skill text, voice file and sprites are left
			// untouched.
			if (_isUseFriend)
			{
				// フレンドスキル
				_friendSkill.text = _effData.friendCard.skillData.name;
				var friendVoice = GetVoice(CategoryType.battle_skill, _effData.friendCard.MCard.m_chara_id);
				_friendSkillVoiceFile = friendVoice != null ? friendVoice.voice_file_name : null;

				for (int i = 0; i < _friendSprite.Length; i++)
				{
					TextureLoader.CardFull.Load(
						new CardFullLoadInfo(
							_effData.friendCard.m_card_id,
							_effData.friendCard.display_limit_break_flag,
							CardFullImageType.full_length
						),
						_friendSprite[i]
					);
				}

				CardFullLayoutUtil.SetLayout2DRoot(
					_effData.friendCard.m_card_id,
					_effData.friendCard.display_limit_break_flag,
					_friendSprite[0].transform,
					CardFullLayoutUtil.LayoutType.Body,
					CardFullLayoutUtil.FaceScaleType.Adjust
				);
			}

			if (_effData.cardComboSkill.Count > 0)
			{
				// The combo index i picks the UI slot, so the deck skill, when present, takes slot
				// 0 and the link skills follow.
				for (int i = 0; i < _effData.cardComboSkill.Count; i++)
				{
					var combo = _effData.cardComboSkill[i];

					if (combo.LinkSkill != null)
					{
						_linkSkillList[i].skillName.text = combo.LinkSkill.skill_name;
						_linkSkillList[i].skillEffect.text = combo.LinkSkill.effect_comment;

						var list = combo.LinkSkill.MCardLinkSkillConditions;

						// An even icon count shifts the icon root 0.59 along x, and an odd count
						// leaves it at zero: two conditions shift it, three do not. One thumbnail
						// is loaded per condition into iconSprite[j].
						_linkSkillList[i].iconRoot.localPosition = (list.Count % 2 == 0) ? new UnityEngine.Vector3(0.59f, 0.0f, 0.0f) : UnityEngine.Vector3.zero;

						for (int j = 0; j < list.Count; j++)
						{
							TextureLoader.CharaThumb.Load(
								new CharaLoadInfo(
									list[j].m_chara_id, CharaImageType.thumb_square
								),
								_linkSkillList[i].iconSprite[j]
							);
						}
					}

					if (combo.DeckSkill != null)
					{
						_linkSkillList[i].skillName.text = combo.DeckSkill.skill_name;
						_linkSkillList[i].skillEffect.text = combo.DeckSkill.skill_comment;

						_linkSkillList[i].iconRoot.localPosition = (combo.DeckSkill.count % 2 == 0) ? new UnityEngine.Vector3(0.59f, 0.0f, 0.0f) : UnityEngine.Vector3.zero;

						// A deck-skill panel repeats the same chara thumbnail count times; for
						// example, a count of 4 fills iconSprite[0] to iconSprite[3] with one
						// chara.
						for (int j = 0; j < _effData.deckSkill.count; j++)
						{
							TextureLoader.CharaThumb.Load(
								new CharaLoadInfo(
									_effData.deckSkill.m_chara_id, CharaImageType.thumb_square
								),
								_linkSkillList[i].iconSprite[j]
							);
						}
					}

					// Only slots filled by a combo skill are activated here.
					_linkSkillList[i].root.SetActive(true);
				}

				// With two combo skills, the root moves to _linkSkillRootPosition[1].
				_linkSkillRoot.transform.localPosition = _linkSkillRootPosition[_totalSkillCount - 1];
			}

			// Each card of the first deck gets its battle sprite, finish sprite and cut-in at the
			// same index i.
			for (int i = 0; i < _mainDeck.card_list.Count; i++)
			{
				var card = new CardSummaryDto();
				card = _mainDeck.card_list[i];

				// キャラ
				TextureLoader.CardFull.Load(
					new CardFullLoadInfo(
						card.m_card_id,
						card.display_limit_break_flag,
						CardFullImageType.full_length
					),
					_charaSprite[i]
				);

				// キャラ（ムービー用）
				TextureLoader.CardFull.Load(
					new CardFullLoadInfo(
						card.m_card_id,
						card.display_limit_break_flag,
						CardFullImageType.full_length
					),
					_charaFinishSprite[i]
				);

				CardFullLayoutUtil.SetLayout2DRoot(
							card.m_card_id,
							card.display_limit_break_flag,
							_charaSprite[i].transform,
							CardFullLayoutUtil.LayoutType.Body,
							CardFullLayoutUtil.FaceScaleType.Adjust
						);

				var layoutType = CardFullLayoutUtil.LayoutType.Face;

				// On the finish sprites only the first card uses the body layout; the rest use the
				// face layout.
				if (i == 0)
				{
					layoutType = CardFullLayoutUtil.LayoutType.Body;
				}

				CardFullLayoutUtil.SetLayout2DRoot(
					card.m_card_id,
					card.display_limit_break_flag,
					_charaFinishSprite[i].transform,
					layoutType,
					CardFullLayoutUtil.FaceScaleType.Adjust
				);

				// カットイン
				var cutinChara = UnityEngine.Object.Instantiate(_cutinCharaPrefab[(card.MCard.m_chara_id) - 1], _cutinCharaRoot[i]);
				// The cut-in comes from the prefab at chara id minus one (chara 3 uses index 2).
				// It is reset to its root's origin and unit scale, then given the animator
				// controller at the card's index.
				cutinChara.transform.localPosition = UnityEngine.Vector3.zero;
				cutinChara.transform.localScale = UnityEngine.Vector3.one;

				var cutinAnimator = cutinChara.GetComponent<UnityEngine.Animator>();
				cutinAnimator.runtimeAnimatorController = _cutinAnimatorController[i];
			}
		}

		/// <summary>
		/// Queues the enemy card image, the friend card image, link and deck skill thumbnails,
		/// every card of the first deck and all sound effects, then yields until ResourceDownloader
		/// finishes. The leader is covered because it is card 0 of that deck. Reads _effData,
		/// _mainDeck and _isUseFriend, so Init must set them first.
		/// </summary>
		public IEnumerator RegisterDownloadInfo()
		{
			// enemy
			if (_effData.enemyInfo.m_card_id > 0)
			{
				// CardFull
				TextureLoader.CardFull.RegisterDownloadInfo(
					new CardFullLoadInfo(
						_effData.enemyInfo.m_card_id,
						_effData.enemyInfo.display_limit_break_flag,
						CardFullImageType.full_length
					),
					ResourceDownloader.QueueType.Default
				);
			}

			if (_isUseFriend)
			{
				// CardFull
				TextureLoader.CardFull.RegisterDownloadInfo(
					new CardFullLoadInfo(
						_effData.friendCard.m_card_id,
						_effData.friendCard.display_limit_break_flag,
						CardFullImageType.full_length
					),
					ResourceDownloader.QueueType.Default
				);
			}

			// link
			if (_effData.linkSkillCount > 0)
			{
				// Runs only when linkSkill has a non-null entry, and skips null entries in the list.
				for (int i = 0; i < _effData.linkSkill.Count; i++)
				{
					if (_effData.linkSkill[i] == null)
						continue;

					var condition = _effData.linkSkill[i].MCardLinkSkillConditions;

					for (int j = 0; j < condition.Count; j++)
					{
						TextureLoader.CharaThumb.RegisterDownloadInfo(
							new CharaLoadInfo(condition[j].m_chara_id, CharaImageType.thumb_square),
							ResourceDownloader.QueueType.Default
						);
					}
				}
			}

			// The deck skill shows a single chara, so one registration covers all of its icons.
			if (_effData.deckSkill != null)
			{
				TextureLoader.CharaThumb.RegisterDownloadInfo(
							new CharaLoadInfo(_effData.deckSkill.m_chara_id, CharaImageType.thumb_square),
							ResourceDownloader.QueueType.Default
						);
			}

			// main
			foreach (var card in _mainDeck.card_list)
			{
				// CardFull
				TextureLoader.CardFull.RegisterDownloadInfo(
					new CardFullLoadInfo(
						card.m_card_id,
						card.display_limit_break_flag,
						CardFullImageType.full_length
					),
					ResourceDownloader.QueueType.Default
				);
			}

			// SE
			foreach (var soundID in _seFileList)
			{
				AudioClipLoader.SE.RegisterDownloadInfo(
					soundID,
					ResourceDownloader.QueueType.Default
				);
			}

			// ダウンロード
			yield return ResourceDownloader.StartDownloadAndWait(true, ResourceDownloader.LoadingResourceViewType.Default);
		}

		#endregion
	
		/// <summary>
		/// Filters the voice list by category and chara, then picks one match at random. Integer
		/// UnityEngine.Random.Range excludes the upper bound, so with three matches the index is 0,
		/// 1 or 2. Returns null when nothing matches.
		/// </summary>
		public virtual MClientVoice GetVoice(CategoryType voiceCategory,int m_chara_id)
		{
			var list = _voiceList.Where(d => d.category_type == voiceCategory).Where(d => d.m_chara_id == m_chara_id).ToList();

			if(list.Count > 0)
			{
				int selectIndex = UnityEngine.Random.Range(0,list.Count);
				return list[selectIndex];
			}

			return null;
		}

		#region Virtual

		/// <summary>
		/// Empty hook that Init calls after building the effect data and before downloads start;
		/// subclasses override it to use the enemy info.
		/// </summary>
		public virtual void SetEnemyInfo(EnemyInfo enemy)
		{
		}

		#endregion

		#region Animation Method

		public void PlayStartAnimation()
		{
			_animator.SetTrigger("StartTrigger");
		}

		public void SkipBattleFinish(Action endCallback = null)
		{
			_animator.SetTrigger("BattleFinishTrigger");
		}

		/// <summary>
		/// Formats the id to at least two digits, so 5 plays bgm05 and 12 plays bgm12. This class
		/// never calls it; Unity animation events can call private methods by name.
		/// </summary>
		private void Anim_BGM(int bgmId)
		{
			SoundManager.BGM.Play(string.Format("bgm{0:D2}", bgmId));
		}

		/// <summary>
		/// Plays se_ followed by the id; for example, 401 plays se_401, one of the names queued in
		/// _seFileList.
		/// </summary>
		private void Anim_SE(int soundId)
		{
			SoundManager.SE.Play(string.Format("se_{0}", soundId));
		}


		/// <summary>
		/// String variant for names with a suffix; for example, 407_a plays se_407_a.
		/// </summary>
		private void Anim_SE_StringID(string soundId)
		{
			SoundManager.SE.Play(string.Format("se_{0}", soundId));
		}

		/// <summary>
		/// Plays at most _linkSkillCount times over the controller's life, because _sePlayCount
		/// only ever increases.
		/// </summary>
		private void Anim_SE_LinkSkill(string soundId)
		{
			if (_sePlayCount >= _linkSkillCount)
				return;

			SoundManager.SE.Play(string.Format("se_{0}", soundId));
			_sePlayCount++;
		}

		/// <summary>
		/// Passes the file chosen in Init, which is null when the leader has no battle_skill voice.
		/// </summary>
		private void Anim_Leader_Skill_Voice()
		{
			SoundManager.Voice.Play(_leaderSkillVoiceFile);
		}

		private void Anim_Friend_Skill_Voice()
		{
			SoundManager.Voice.Play(_friendSkillVoiceFile);
		}

		private void Anim_Battle_Finish()
		{
			if (_onBattleFinish != null)
			{
				_onBattleFinish();
			}
		}

		private void Anim_SkipButton_Off()
		{
			if (_onSkipButtonOff != null)
			{
				_onSkipButtonOff();
			}
		}
		#endregion
	}
}
