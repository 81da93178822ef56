using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaritro;
using UnityEngine;
using RALDATOR;
using RALDATOR.Sound;

namespace Quaritro.Model
{
	// *** 警告: このファイルの内容は単純なプロパティこら生成され、上書きの可能性があり ***
	
	/// <summary>
	/// m_charaデータ取得用クラス
	/// </summary>
	public class MChara
	{
		/// <summary>
		/// 属性名:m_chara_id
		/// 説明:M_CHARA ID
		/// </summary>
		public int m_chara_id{ get; set; }
		/// <summary>
		/// 属性名:chara_group_type
		/// 説明:ｷｬﾗｸﾀｸﾞﾙｰﾌﾟ
		/// </summary>
		public string chara_group_type{ get; set; }
		/// <summary>
		/// 属性名:chara_type
		/// 説明:ｷｬﾗｸﾀ種別
		/// </summary>
		public string chara_type{ get; set; }
		/// <summary>
		/// 属性名:chara_name
		/// 説明:ｷｬﾗｸﾀ名
		/// </summary>
		public string chara_name{ get; set; }
		/// <summary>
		/// キャラ名の短縮形
		/// </summary>
		public string short_name{ get; set; }
		/// <summary>
		/// 属性名:del_flag
		/// 説明:削除フラグ
		/// </summary>
		public bool del_flag{ get; set; }
		
		/// <summary>
		/// このキャラに紐づく音声を全て返す
		/// </summary>
		public List<MClientVoice> MClientVoices
		{
			// Filters the whole voice table on every access, with no caching.
			get { return MasterDataRepository.clientVoice.FindAll().Where(v => v.m_chara_id == m_chara_id).ToList(); }
		}

		/// <summary>
		/// オプションの音声選択でいずれかのイベント音声が選択された場合、対応するイベント音声を返す。
		/// 見つからなかった場合はnullを返す。
		/// </summary>
		/// <param name="voiceCategory"></param>
		/// <returns></returns>
		public MClientVoice FindVoice(CategoryType voiceCategory)
		{
			// Returns only the first match when several voices share a category.
			return MClientVoices.FirstOrDefault(v => v.category_type == voiceCategory);
		}

		public IEnumerator CoPlayVoice(CategoryType voiceCategory)
		{
			MClientVoice voice = this.FindVoice(voiceCategory);
			if (voice == null) yield break;
			// A null source means playback did not start, and the coroutine ends at once.
			AudioSource audio = SoundManager.Voice.Play(voice.voice_file_name, 0f, false, 1f);
			if (audio == null) yield break;
			// Waits two frames before polling isPlaying, so a clip that has not started yet does
			// not end the wait early.
			yield return null;
			yield return null;
			yield return new WaitWhile(() => audio.isPlaying);
		}
	}
}
