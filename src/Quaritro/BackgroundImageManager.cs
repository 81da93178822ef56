/*
 * Lazily created singleton that swaps the background sprite for the one chosen in the user's home
 * settings, and controls a white overlay and an effect object found by name in the scene.
 * ReplaceBackgroundImage and DownloadAndSetBackground both start a texture load, set the overlay,
 * and then wait until the load callback has run. Both can store the SpriteRenderer that
 * SetBackgroundTexture writes to, so one of them must have supplied a renderer before a texture is
 * applied. The static helpers map master file names to full-size and thumbnail resource paths.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DG.Tweening;
using UnityEngine;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;

namespace Quaritro
{
    public sealed class BackgroundImageManager
    {
        private static readonly List<SceneType> DressedBackgroundScenes = new List<SceneType>
        {
            SceneType.Home,
            SceneType.CharaDetail,
            SceneType.CharaDressUp
        };

        private static BackgroundImageManager _instance;

        private SpriteRenderer _srBackground;

        /// <summary>
        /// Clubの背景画像パスのフォーマット
        /// </summary>
        private const string BackgroundImgPathFormat = "bg/body/{0}";

        private GameObject _effectRoot;

        private BackgroundImageManager() { }

        public static BackgroundImageManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new BackgroundImageManager();
                    return _instance;
                }

                return _instance;
            }
        }

        public IEnumerator ReplaceBackgroundImage(SpriteRenderer srBackground)
        {
            if (!CanDressBackground())
            {
                yield break;
            }

            _srBackground = srBackground;

            var isSuccess = false;
            yield return ContentsDataManager.Instance.RequestUserDataIfNull(suc => isSuccess = suc);

            if (!isSuccess)
            {
                yield break;
            }

            var mBackgroundId = ContentsDataManager.Instance.UserData.home_setting.m_background_id;
            // クチュール・クラブの背景設定がなければデフォルトの背景が表示される
            if (mBackgroundId <= 0)
            {
                yield break;
            }

            var dressingBackgroundFileName = Model.MasterDataRepository.background.FindOne(mBackgroundId).background_file_name;

            if (string.IsNullOrEmpty(dressingBackgroundFileName))
            {
                yield break;
            }

            var completed = false;
            // The load is only started here. The overlay is set at once, before the texture
            // arrives, and the wait below holds the coroutine until the callback has run.
            TextureLoader.Default.LoadOrDownload(GetBackgroundImagePath(dressingBackgroundFileName),
                texture =>
                {
                    if (texture != null)
                    {
                        // A null texture leaves the current sprite in place but still releases the
                        // wait.
                        SetBackgroundTexture(texture);
                    }
                    completed = true;
                });

            // Background id 1 hides the overlay, and every other id shows it.
            SetWhiteOverlay(mBackgroundId == 1 ? false : true);

            yield return new WaitUntil(() => completed);
        }

        /// <summary>
        /// シーン適用できるならtrueを返します
        /// </summary>
        public static bool CanDressBackground()
        {
            return DressedBackgroundScenes.Contains(SceneTransitionManager.currentScene);
        }

        /// <summary>
        /// 適用している背景のファイル名からフルパスを取得します
        /// </summary>
        /// <param name="filename">背景のファイル名</param>
        /// <returns>適用している背景のフルパス</returns>
        public static string GetBackgroundImagePath(string filename)
        {
            var path = string.Format(BackgroundImgPathFormat, filename);

            // Only this one name has its .png extension rewritten to .jpg, and every other name
            // keeps its extension.
            return path.Replace("bg_a0010b.png", "bg_a0010b.jpg");
        }

        /// <summary>
        /// 背景のサムネイル画像のフルパスを取得します
        /// </summary>
        /// <param name="filename">背景の画像ファイル名</param>
        /// <returns>背景のサムネイル画像のフルパス</returns>
        public static string GetBackgroundThumbnailImagePath(string filename)
        {
            var path = "bg/thumb/{0}";

            // Inserts thumb_ after each Bg_ or bg_, and any .jpg then becomes .png. Example:
            // bg_a0010b.jpg gives bg/thumb/bg_thumb_a0010b.png.
            var thumbnailFileName = Regex.Replace(filename, "(B|b)g_", "$&thumb_");

            var str = string.Format(path, thumbnailFileName);

            return str.Replace(".jpg", ".png");
        }

        public void SetBackgroundTexture(Texture2D texture)
        {
            _srBackground.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100);
            // At 100 pixels per unit, this scale makes the sprite span 12.8 by 7.2 world units
            // whatever the texture size. Example: a 640x360 texture gets scale (2, 2).
            _srBackground.transform.localScale = new Vector2((float)1280 / texture.width, (float)720 / texture.height);
        }

        public IEnumerator DownloadAndSetBackground(string path, SpriteRenderer srBackground = null, bool showWhiteOverlay = false)
        {
            // Passing null keeps the renderer stored by an earlier call.
            if (srBackground != null)
            {
                _srBackground = srBackground;
            }

            var loaded = false;
            TextureLoader.Default.LoadOrDownload(path,
                texture =>
            {
                if (texture != null)
                {
                    SetBackgroundTexture(texture);
                }
                loaded = true;
            });

            SetWhiteOverlay(showWhiteOverlay);

            yield return new WaitUntil(() => loaded);
        }

        /// <summary>
        /// 画面白濁化のセット
        /// </summary>
        /// <param name="show">赤いならtrueを指定 (白濁させる)、白いならfalseを指定 (白濁させない)</param>
        private void SetWhiteOverlay(bool show)
        {
            // Searches all active SpriteRenderers by GameObject name on every call. If none is
            // named BackgroundWhiteOverlay, nothing changes.
            var o = Object.FindObjectsOfType<SpriteRenderer>().ToList().FirstOrDefault(sr => sr.gameObject.name == "BackgroundWhiteOverlay");
            if (o != null)
            {
                o.enabled = show;
            }
        }

        public void SetWhiteOverlayWithFade(bool isShow)
        {
            var o = Object.FindObjectsOfType<SpriteRenderer>().ToList().FirstOrDefault(sr => sr.gameObject.name == "BackgroundWhiteOverlay");
            // Fades only an overlay that SetWhiteOverlay left enabled. It tweens alpha to 0.36
            // when shown and to 0 when hidden, over 0.3 seconds, instead of toggling the renderer.
            if (o != null && o.enabled)
            {
                var alpha = isShow ? 0.36f : 0;
                o.DOFade(alpha, 0.3f).SetEase(Ease.OutCubic);
            }
        }

        public void SetActiveBgEffect(bool isShow)
        {
            // The object is searched for only until it is found and is then cached. After it is
            // deactivated here, the cached reference still reaches it, since FindObjectsOfType
            // returns only active objects.
            if (_effectRoot == null)
            {
                _effectRoot = Object.FindObjectsOfType<GameObject>().ToList().FirstOrDefault(obj => obj.name == "FXBGCommonEffect");
            }
            if (_effectRoot != null)
            {
                _effectRoot.SetActive(isShow);
            }
        }
    }
}
