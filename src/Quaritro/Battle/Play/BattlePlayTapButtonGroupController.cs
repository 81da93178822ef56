/*
 * Owns the five tap buttons for one round. It picks a random first button, lets that button build
 * the numbered chain, and gives every button a tap handler that enforces the order 1 to 5. A
 * correct tap plays that button's effect and advances the shared counter; the tap on 5 sets
 * isClear and reports through onLastButtonClick. The owning tap controller calls ButtonAppear and
 * AttentionNoTap afterwards.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using System;
using System.Linq;

using Random = UnityEngine.Random;

namespace Quaritro.Battle.Play
{
    public class BattlePlayTapButtonGroupController : MonoBehaviour
    {
        public enum TimerPoint
        {
            /// <summary> 中間 </summary>
            Middle,

            /// <summary> 最後 </summary>
            Last,
        }

        // 最初のボタンの番号
        private const int FIRST_BUTTON_NUMBER = 1;
        // 最後のボタンの番号
        private const int LAST_BUTTON_NUMBER = 5;

        //***********************************************************
        // serialize field
        //***********************************************************

        [SerializeField]
        private List<BattlePlayTapButtonController> _buttonControllerList;

        /// <summary> 現在のボタンの数字 </summary>
        private int _currentButtonNumber = FIRST_BUTTON_NUMBER;

        private int _ofudaCount;

        //***********************************************************
        // private field
        //***********************************************************
        private Action<bool> _onLastButtonClick;

        //***********************************************************
        // public method
        //***********************************************************

        /// <summary> ボタンを押したのが最後のボタンかどうかを受け取るコールバック </summary>
        public Action<bool> onLastButtonClick { set { _onLastButtonClick = value; } }

        //***********************************************************
        // private method
        //***********************************************************

        private int _firstButtonIndex;

		/// <summary>
		/// Set once button 5 is tapped and never cleared, so from then on every tap on this
		/// instance is ignored.
		/// </summary>
		private bool isClear;

        /// <summary> 全部のボタンを初期化 </summary>
        public IEnumerator Init()
        {
            // 最初のボタンをランダムで選ぶ
            _firstButtonIndex = Random.Range(0, _buttonControllerList.Count);

            //ランダムに決められた最初のボタンを初期化する
            yield return StartCoroutine(_buttonControllerList[_firstButtonIndex].Initialize(FIRST_BUTTON_NUMBER));

            // ボタンに条件を持たせる
            // 番号が現在の数字と一緒だったら、次の数字に変更、押したボタンのアニメーションを
            // 押した数字が違っていたら何もしない
            // 押した数字が5の場合はコールバックを呼ぶ
            foreach (var controller in _buttonControllerList)
            {
                // Every listed button gets this handler, but only buttons in the chain registered
                // a pointer listener. Example: with the counter at 2, tapping 3 does nothing,
                // while tapping 2 plays its effect and moves the counter to 3.
                controller.onTap = number => {
                    if (number == _currentButtonNumber && !isClear)
                    {
                        controller.PlayTapCorrectEffect(number);
                        // The counter stops at the last number, so isClear keeps a second tap on
                        // button 5 from firing the callback again.
                        if (number == LAST_BUTTON_NUMBER)
                        {
                            isClear = true;
                            if (_onLastButtonClick != null)
                            {
                                // Only true is ever passed from here; the false path comes from
                                // the tap controller's timeout.
                                _onLastButtonClick(true);
                            }
                        }
                        else
                        {
                            _currentButtonNumber++;
                        }
                    }
                };
            }
        }

        public void ButtonAppear()
        {
            foreach (var buton in _buttonControllerList)
            {
                // All buttons grow to scale 1 together over 0.4 s.
                DOTween.Sequence()
                    .Append(buton.transform.DOScale(1, 0.4f).SetEase(Ease.InOutCubic))
                    .OnComplete(() =>
                    {
                    })
                    .Play();
            }
        }

        public void AttentionNoTap()
        {
            // The hint only plays before the first correct tap. It uses the index picked in Init,
            // so Init must have run first.
            if (_currentButtonNumber > 1)
            {
                return;
            }

            _buttonControllerList[_firstButtonIndex].TapAttentionAnimation();
        }
    }
}
