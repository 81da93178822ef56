/*
 * Drives a full-screen loading view that shows download progress next to a browsable roster of
 * sixteen characters. UpdateProgress caches the last values it got and rewrites the percentage
 * texts only when those values change, while the count gauge is refreshed on every call. Start
 * wires the two arrow buttons to step one shared index with wrap-around, then runs ApplyCharaInfo.
 * ApplyCharaInfo fills the name, reading, voice credit, description, counter and portrait for that
 * index, and it replaces the spawned animated character. ShowRandomCharaAtFirst only sets the
 * index, so it changes the first display only when it is called before Start.
 */
using Quaritro;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace RALDATOR.ResourceLoader
{
    /// <summary>
    /// Serves both as the loading view and as an upper view; the explicit gameObject property below
    /// satisfies the loading view interface.
    /// </summary>
    public class FullScreenLoadingResourceView : MonoBehaviour, ILoadingResourceView, IUpperView
    {
        [SerializeField] private SlicedGauge _progressGauge;
        [SerializeField] private Text _loadCountText;
        [SerializeField] private Text _progressText;
        [SerializeField] private Text _fileCountProgressText;
        [SerializeField] private SlicedGauge _countGauge;

        /// <summary>
        /// The -1 sentinels differ from any non-negative input, so the first UpdateProgress call
        /// always fills every text and gauge.
        /// </summary>
        private int _downloadedCount = -1;
        private int _totalCount = -1;
        private float _progress = -1;

        /// <summary>
        /// One Text per character, in the same order as the arrays below; ApplyCharaInfo indexes it
        /// with _index, so it needs at least CHARA_MAX entries.
        /// </summary>
        [SerializeField] private List<Text> _name;

        [SerializeField] private Text _ruby;

        [SerializeField] private Text _cv;

        [SerializeField] private Text _description;

        [SerializeField] private Image _charaImage;
        /// <summary>
        /// Portraits indexed by _index like the name list, so this also needs at least CHARA_MAX
        /// entries.
        /// </summary>
        [SerializeField] private List<Sprite> _charaImageList;

        [SerializeField] private Button _arrowLeft;

        [SerializeField] private Button _arrowRight;

        [SerializeField] private Text _stock;

        /// <summary>
        /// Current character, kept within 0..CHARA_MAX-1 by the arrow handlers and
        /// ShowRandomCharaAtFirst; it indexes the name list, all three string arrays and the sprite
        /// list.
        /// </summary>
        private int _index;

        [SerializeField] private Transform _sdCharaRoot;

        private bool _isUpdatingCharaInfo;

        /// <summary>
        /// The last character spawned by ApplyCharaInfo, destroyed before the next one loads so
        /// only one stays under _sdCharaRoot.
        /// </summary>
        private CharaSDController _showingCharaSD;

        /// <summary>
        /// Roster size; each of the three arrays below has exactly this many entries, in matching
        /// order.
        /// </summary>
        private const int CHARA_MAX = 16;

        private readonly string[] CHARA_RUBY =
        {
            "きたみかど こうが",
            "くうや",
            "ぎんのじょう",
            "あおい",
            "ゆら",
            "ゆり とういちろう",
            "しづき",
            "くろう",
            "おうじ",
            "がく",
            "なち",
            "かげまる",
            "くらはし あきやす",
            "おおやま たつおみ",
            "こいずみ やくも",
            "あいぜん きょうのすけ"
        };

        /// <summary>
        /// Voice credits, wrapped as "(CV:...)" when shown.
        /// </summary>
        private readonly string[] CHARA_VOICE =
        {
            "福山 潤",
            "寺島 拓篤",
            "梅原 裕一郎",
            "堀江 瞬",
            "永塚 拓馬",
            "野島 健児",
            "立花 慎之介",
            "中島 ヨシキ",
            "細谷 佳正",
            "野上 翔",
            "小野 友樹",
            "代永 翼",
            "木村 良平",
            "濱野 大輝",
            "梶 裕貴",
            "柿原 徹也"
        };

        /// <summary>
        /// Some entries contain an explicit \n to force a line break inside the description text.
        /// </summary>
        private readonly string[] CHARA_DESC =
        {
            "鬼の妖。帝都で有名な若き実業家。面倒見がよく、仲間を引っ張る兄貴分だが、たまに強引なときがあり空耶が巻き込まれている。昔から度々見ている夢があるらしいが……。",
            "烏天狗の妖。いつでもどこでも寝てしまう自由人。物書きを自称しているが、誰もその作品は見たことがない。めんどくさがりだが、怨霊退治には意欲的らしい。",
            "蛟（みずち）の妖。ミルクホールの隣で貸本屋を営んでいる。新撰組の一員として男所帯で長く暮らしていたため、女性が苦手。一見淡々としているが、正義感があり仲間思い。",
            "覚（さとり）の妖。桜時が営むミルクホールを手伝いながら、芸術を学ぶ画学生。なんだかんだ言いつつ世話を焼くお母さん的存在。覚の妖力は普段使わないようにしている。",
            "龍笛（りゅうてき）のつくも神。人里離れた廃神社で、双子の弟・楽久と暮らしている。千年前、ある呪術師に呪いをかけられた。三食甘味を食べる甘党で、洋菓子に興味深々。",
            "妖狐の妖。妖狐の里では当主の家系の末の\n子。“あること”を探るため、華族に扮して暮らしている。相手を騙して反応を楽しむなど、狡猾で飄々とした性格をしている。",
            "雪男の妖。藤一郎の世話係。主である藤一郎に忠誠を誓い、藤一郎が里の次期当主になることを望んでいる。知的かつ合理的で普段は落ち着いているが、酒を飲むと人が変わる。",
            "妖名は不明。帝都で大人気の曲馬団“ロレンツィ一座”の団員。人懐っこい性格で、いるだけで場を明るくするムードメーカー。なぜか、自身が何の妖かを話したがらない。",
            "百目鬼（どうめき）の妖。帝都でミルクホール“リアン”を営んでいる。店のことは葵に任せ、よく葵に叱られている。前世では想い合っていた女性がいたらしいが……。",
            "鼓（つづみ）のつくも神。双子の兄・結楽と暮らしている。普段は幻のからくり技師として、帝都で働いている。大好きな兄の呪いを解く方法を千年間ずっと探し続けている。",
            "猫又の妖。主人公の家で“タマ”として飼われているが、実は千年前から生きている。単純かつやんちゃな性格で、よくからかわれているが、弟分としてみんなに愛されている。",
            "女郎蜘蛛の妖。強いものと美しいものを好\nむ。とある計画のため、女装姿で帝都の花街で芸者をしている。“夕鶴”という芸名で、その美しさは帝都でも評判。",
            "とても優秀な陰陽師。普段は気弱で大人しいが、陰陽術の話になると、突然熱が入る。政府の目を盗んでこっそり陰陽師活動に勤しむ一方で、昼間は陸軍将校として働いている。",
            "新米の陸軍将校。主人公の幼馴染。爽やかな好青年で、主人公にとっては兄のような存\n在。日本を世界に胸を張れる国にしたいと考えている。秋泰とは同期。",
            "帝国大学の教授。主人公の父と文学仲間で、よく小説の話をして盛り上がっている。とても優しくエレガントな紳士だが、ミステリアスな発言が多く、本心は謎。",
            "陰陽師の力に目覚めた主人公に、帝都の怨霊を退治するよう要請する。陸軍の少佐で、怨霊に関する事件を秘密裏に取り扱う参謀本部直属秘密部隊“鬼切（おにきり）”の隊長。",
        };

        /// <summary>
        /// The count gauge treats progress as the fraction of the file in flight; for example, 3 of
        /// 10 files done with progress 0.5 gives (0.5 + 3) / 10 = 0.35.
        /// </summary>
        public void UpdateProgress(int downloadedCount, int totalCount, float progress)
        {
            if (progress != _progress)
            {
                _progress = progress;
                _progressGauge.SetValue(progress);
                // The cast truncates, so 0.999 shows as 99% and only 1.0 shows 100%.
                _progressText.text = string.Format("{0}%", (int)(progress * 100));
            }

            if (downloadedCount != _downloadedCount || totalCount != _totalCount)
            {
                _downloadedCount = downloadedCount;
                _totalCount = totalCount;

                _loadCountText.text = $"{downloadedCount}/{totalCount}";
                // The cast to float keeps the division from truncating to zero; 3 of 10 gives 0.3
                // and then 30%.
                _fileCountProgressText.text = string.Format("{0}%", (int)((float)downloadedCount / totalCount * 100));
            }

            // カウント表示用のゲージアニメーション更新
            if (totalCount > 0 && progress + downloadedCount > 0f)
            {
                // The totalCount > 0 check above keeps this division away from zero.
                _countGauge.SetValue((progress + downloadedCount) / totalCount);
            }
            else
            {
                // Snaps the gauge to empty without animating when there is no total or nothing has
                // progressed yet.
                _countGauge.SetValueImmediate(0f);
            }
        }

        /// <summary>
        /// There is no intro animation, so the caller continues at once.
        /// </summary>
        public IEnumerator PlayShowAnimation()
        {
            yield break;
        }

        public IEnumerator PlayHideAnimation()
        {
            // Only waits 0.4 seconds before the caller goes on; this method does not change any
            // visuals itself.
            yield return new WaitForSeconds(0.4f);
        }

        GameObject ILoadingResourceView.gameObject
        {
            get { return gameObject; }
        }

        /// <summary>
        /// Only picks the index; the texts refresh when ApplyCharaInfo next runs, which Start does
        /// once.
        /// </summary>
        public void ShowRandomCharaAtFirst()
        {
            // 0～15
            _index = UnityEngine.Random.Range(0, CHARA_MAX);
        }

        private void Start()
        {
            _arrowLeft.onClick.AddListener(() =>
            {
                _index--;
                if (_index < 0)
                {
                    // Wraps below zero to the last character: 0 - 1 = -1, and -1 + 16 = 15.
                    _index = _index + CHARA_MAX;
                }

                Debug.Log("this._index = " + _index);
                // Each click starts a fresh coroutine to redraw the character.
                StartCoroutine(ApplyCharaInfo());
            });
            _arrowRight.onClick.AddListener(() =>
            {
                _index++;
                if (_index >= CHARA_MAX)
                {
                    // Wraps past the end to the first character: 15 + 1 = 16, and 16 - 16 = 0.
                    _index = _index - CHARA_MAX;
                }

                Debug.Log("this._index = " + _index);
                StartCoroutine(ApplyCharaInfo());
            });
            StartCoroutine(ApplyCharaInfo());
        }

        /// <summary>
        /// The body has no yield after the guard, so the whole update completes inside the
        /// StartCoroutine call that starts it.
        /// </summary>
        public IEnumerator ApplyCharaInfo()
        {
            if (_isUpdatingCharaInfo)
            {
                yield break;
            }

            _isUpdatingCharaInfo = true;

            // Hides every name first, so only the one for _index stays visible.
            foreach (var name in _name)
            {
                name.gameObject.SetActive(false);
            }

            _name[_index].gameObject.SetActive(true);
            _ruby.text = CHARA_RUBY[_index];
            _cv.text = $"(CV:{CHARA_VOICE[_index]})";
            _description.text = CHARA_DESC[_index];
            // A zero-based index shows as one-based, so index 0 reads "1/16".
            _stock.text = (_index + 1).ToString() + "/" + CHARA_MAX.ToString();
            _charaImage.sprite = _charaImageList[_index];

            _isUpdatingCharaInfo = false;

            if (_showingCharaSD != null)
            {
                // Destroys the previous character before loading the new one, so repeated clicks
                // don't stack characters under the root.
                Destroy(_showingCharaSD.gameObject);
            }

            // The loader takes a one-based character id, so index 0 loads character 1.
            _showingCharaSD = CharaSDLoader.Load(_index + 1, _sdCharaRoot, Vector3.one);
            _showingCharaSD.AddOrderInLayer(100);
            _showingCharaSD.SetSortingLayer(UpperViewLayer.Loading);
            _showingCharaSD.PlayAnimation(CharaSDController.PoseType.Stand, CharaSDController.BodyType.Idle,
                CharaSDController.FaceType.Basic);
            _showingCharaSD.transform.SetParent(_sdCharaRoot);
        }
    }
}
