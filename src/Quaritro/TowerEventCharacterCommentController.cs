/*
 * Shows a Live2D character that speaks rotating tower event comments. Initialize downloads the
 * motions and voices for every model named in the list, loads the character and shows a first
 * comment. After that, a 6-second interval set up in Awake picks a new weighted random comment,
 * avoiding an immediate repeat. Each pick plays the comment's motion, its voice and, when present,
 * a bonus icon.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Quaritro.Fes;
using Quaritro.Home;
using Quaritro.Common;
using Quaritro.Model;

using UniRx;

namespace Quaritro
{
    public class TowerEventCharacterCommentController : MonoBehaviour
    {
        [SerializeField]
        private UnityEngine.UI.Text _comment;
        [SerializeField]
        private BonusIcon _bonusIcon;

        [SerializeField]
        private Transform _live2DParent;

        private HomeLive2DPlayer _live2DCharacter;

        private List<TowerEventTopCommentData> _commentList;

        /// <summary>
        /// Id of the comment drawn last; it stays -1 until the first draw.
        /// </summary>
        private int _lastDrawId = -1;

        #region Unity methods

        private void Awake()
        {
            // The interval starts at Awake, before Initialize. Ticks until then return early in
            // SetComment because no character is loaded.
            Observable.Interval(TimeSpan.FromMilliseconds(6000))
                .Subscribe(_ =>
                {
                    SetComment();
                }).AddTo(this);
        }

        /// <summary>
        /// Releases the previous character's resources and object, so calling Initialize again does
        /// not leave two characters.
        /// </summary>
        private void Terminate()
        {
            if (_live2DCharacter != null)
            {
                _live2DCharacter.DestroyResource();
                Destroy(_live2DCharacter.gameObject);
                _live2DCharacter = null;
            }
        }

        #endregion

        #region public methods

        public IEnumerator Initialize(List<TowerEventTopCommentData> commentList)
        {
            //初期化処理
            Terminate();
            _commentList = commentList;

            // Downloads run one model at a time, each with the motion and voice names from that
            // model's comments. A null commentList makes GroupBy throw.
            var groups = _commentList.GroupBy(d => d.model_file_name);

            foreach (var group in groups)
            {
                var motionList = group.Select(d => d.motion_file_name).ToList();
                var voiceList = group.Select(d => d.voice_file_name).ToList();

                yield return StartCoroutine(Live2DLoader.Download(group.Key, motionList, voiceList));
            }

            _live2DCharacter = Live2DLoader.Load(_live2DParent);
            // Waits until the character reference is set before the first comment is drawn.
            yield return new WaitWhile(() => _live2DCharacter == null);

            //コメントセッティング
            SetComment();
            yield break;
        }

        #endregion

        #region private methods
        private void SetComment()
        {
            if (_live2DCharacter == null || _commentList == null || _commentList.Count <= 0)
            {
                return;
            }

            // Excludes the last drawn id to avoid showing the same comment twice in a row. For
            // example, ids 3 and 7 with 3 drawn last leave only 7, while a list whose only id is 3
            // filters to empty and falls back to the whole list.
            var filteredCommentList = _commentList.Where((d) => { return d.m_fes_tower_comment_id != _lastDrawId; }).ToArray();
            if (filteredCommentList.Length <= 0)
            {
                filteredCommentList = _commentList.ToArray();
            }

            // The weights line up with filteredCommentList by position, so the returned index
            // addresses that array.
            var weights = filteredCommentList.Select(d => d.odds).ToArray();
            var index = CalculateUtil.GetRandomIndexWeight(weights);
            var commentData = filteredCommentList[index];

            _comment.text = commentData.comment;
            _lastDrawId = commentData.m_fes_tower_comment_id;

            // A give_id above 0 marks a bonus; otherwise the icon is hidden.
            var displayBonus = commentData.give_id > 0;
            _bonusIcon.gameObject.SetActive(displayBonus);
            if (displayBonus)
            {
                var bonus = new GiveBonus() { give_type = commentData.give_type, give_id = commentData.give_id };
                StartCoroutine(_bonusIcon.DrawData(bonus, true, false, false, null));
            }

            var modelFileName = commentData.model_file_name;
            var param = Live2DLoader.GetParam(modelFileName, commentData.motion_file_name);

            UnityEngine.AudioSource voice = null;
            // Other voices are stopped only when this comment has its own voice. When it has none,
            // Play receives a null audio source.
            if (!string.IsNullOrEmpty(commentData.voice_file_name))
            {
                RALDATOR.Sound.SoundManager.Voice.StopAll(0f);
                voice = RALDATOR.Sound.SoundManager.Voice.Play(commentData.voice_file_name);
            }

            _live2DCharacter.Play(param, voice);
        }

        #endregion
    }
}
