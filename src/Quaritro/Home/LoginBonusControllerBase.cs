/*
 * Shared setup for login bonus panels, run by each subclass's Initialize override before its own
 * work. It shows the rewarded character or card portrait with its name and comment, loads the
 * background, writes the receive deadline, and plays the reward's voice when one is given. Images
 * are loaded asynchronously and assigned in callbacks, so they may appear after Initialize
 * returns.
 */
using UnityEngine;
using UnityEngine.UI;

using RALDATOR.ResourceLoader;
using RALDATOR.Sound;

using Quaritro.Card;

using System;

namespace Quaritro.Home
{
    public abstract class LoginBonusControllerBase : MonoBehaviour
    {
        #region Field

        // ==================================================
        // Image

        [Header("Images")]
        [SerializeField]
        RawImage _charaImage;
        [SerializeField]
        RawImage _backGround;

        // ==================================================
        // Labels

        [Header("Labels")]
        [SerializeField]
        GameObject goReceiveLimit;
        [SerializeField]
        Text receive_limit;              //! 受け取り期限

        [SerializeField]
        Text chara_name;
        [SerializeField]
        Text chara_comment;
        #endregion

        #region Public Method

        public virtual void Initialize(LoginBonus data_)
        {
            this.InitializeChara(data_.get_item);
            this.InitializeBG(data_.image_file_name);
            this.SetLimitDate(data_.end_date);
            // Voice plays only for a non-empty file name; other voices are stopped first, with 0.5
            // passed to StopAll.
            if (!string.IsNullOrEmpty(data_.get_item.voice_file_name))
            {
                SoundManager.Voice.StopAll(0.5f);
                SoundManager.Voice.Play(data_.get_item.voice_file_name);
            }
        }

        private void InitializeChara(LoginBonus.GetItem data_)
        {
            // A positive chara id wins over a card id; when neither is positive an error is
            // logged, but the name and comment are still set.
            if (data_.m_chara_id > 0)
            {
                TextureLoader.CharaFull.LoadOrDownload(data_.m_chara_id, delegate (Texture2D tex) { _charaImage.texture = tex; });
            }
            else if (data_.m_card_id > 0)
            {
                TextureLoader.CardFull.LoadOrDownload(new CardFullLoadInfo(data_.m_card_id, data_.display_limit_break_flag, CardFullImageType.full_length), delegate (Texture2D tex)
                {
                    _charaImage.texture = tex;
                    // Positions the card image only after its texture has arrived, using the same
                    // card id and limit-break flag that chose the texture.
                    CardFullLayoutUtil.SetLayoutUIRoot(data_.m_card_id, data_.display_limit_break_flag, _charaImage.transform, CardFullLayoutUtil.LayoutType.Body, CardFullLayoutUtil.FaceScaleType.Adjust);
                });
            }
            else
            {
                Debug.LogError("Error : m_card_id and m_chara_id is empty.");
            }

            chara_name.text = data_.chara_name;
            chara_comment.text = data_.comment;
        }

        private void SetLimitDate(DateTime limitDate_)
        {
            // Two-digit year, then month, day, hours and minutes, for example "yy/MM/dd HH:mm".
            receive_limit.text = string.Format("{0:yy/MM/dd HH:mm}", limitDate_);
            // The deadline row is optional; when it is present it is hidden for an end date in
            // year 9999, such as DateTime.MaxValue.
            if(goReceiveLimit != null)
            {
                goReceiveLimit.SetActive(limitDate_.Year < 9999);
            }
        }

        private void InitializeBG(string filename)
        {
            // Same "/bg/body/" path that the scene controller registers for download.
            TextureLoader.Default.LoadOrDownload("/bg/body/" + filename, (tex) => _backGround.texture = tex);
        }

        #endregion
    }
}
