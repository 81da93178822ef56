/*
 * Sample scene showing three ways to get remote textures. On enter, five evolve images are queued
 * in the Default download queue, and the loading view is shown if that queue holds anything. On
 * appear the scene downloads the queue while the view reports progress, then hides the view. The
 * buttons pre-download one image per RawImage and load them on success, load or download a single
 * card image, or delete the files, which also happens on exit.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;
using CyviRen;

namespace CyviRen.Sample12
{
	public class Sample12Controller : SceneControllerBase
	{
		#region Inspector Parameters

		[Header("Button"), SerializeField]
		private Button _backButton;

		[SerializeField]
		private Button _preDownloadButton;

		[SerializeField]
		private Button _loadOrDownloadButton;

		[SerializeField]
		private Button _deleteFileButton;

		[Header("RawImage"), SerializeField]
		private RawImage[] _preDownloadImages;

		[SerializeField]
		private RawImage _loadOrDownloadImage;

		[Header("LoadingView"), SerializeField]
		private LoadingResourceView _loadingView;

		#endregion

		private void Awake()
		{
			_backButton.onClick.AddListener(
				() =>
				{
					SceneTransitionManager.GotoScene(SceneType.SampleTop);
				});

			_preDownloadButton.onClick.AddListener(
				() =>
				{
					// 画像の数だけ登録
					for (int i = 0; i < _preDownloadImages.Length; i++)
					{
						// Image i gets the file numbered i + 1, so the array length decides how
						// many files are registered, loaded and deleted.
						TextureLoader.Default.RegisterDownloadInfo(
							string.Format("/chara/SD/chibi_normal_{0}.png", i + 1), ResourceDownloader.QueueType.Default);
					}

					// ダウンロードして読み込む
					ResourceDownloader.StartDownload(true, ResourceDownloader.LoadingResourceViewType.None, result =>
					{
						// No image is loaded when the download result is anything other than
						// Succeeded.
						if (result == ResourceDownloader.DownloadResult.Succeeded)
						{
							for (int i = 0; i < _preDownloadImages.Length; i++)
							{
								TextureLoader.Default.Load(
									string.Format("/chara/SD/chibi_normal_{0}.png", i + 1), _preDownloadImages[i]);
							}
						}
					});
				});

			_loadOrDownloadButton.onClick.AddListener(
				() =>
				{
					TextureLoader.Default.LoadOrDownload("/card_item_image/card_1.jpg", _loadOrDownloadImage);
				});

			_deleteFileButton.onClick.AddListener(
				() =>
				{
					DeleteFiles();
				});
		}

		public override IEnumerator OnEnterScene()
		{
			// 進化絵は一括DL（5個）
			for (int i = 0; i < 5; i++)
			{
				TextureLoader.Default.RegisterDownloadInfo(
					string.Format("/card_item_image/card_evolve_{0}.jpg", i + 1), ResourceDownloader.QueueType.Default);
			}

			// The count covers everything registered in the Default queue, not only the five files
			// just added.
			_loadingView.gameObject.SetActive(ResourceDownloader.GetRegisteredCount(ResourceDownloader.QueueType.Default) > 0);

			yield break;
		}

		public override IEnumerator OnAppearScene()
		{
			// ダウンロードが必要ならDL

			if (ResourceDownloader.GetRegisteredCount(ResourceDownloader.QueueType.Default) > 0)
			{
				yield return ResourceDownloader.StartDownloadAndWait(
					true
					, _loadingView
					, queueType: ResourceDownloader.QueueType.Default);

				// Holds the finished progress on screen for half a second before the view is
				// hidden.
				yield return new WaitForSeconds(0.5f);

				_loadingView.gameObject.SetActive(false);
			}
		}

		public override IEnumerator OnExitScene()
		{
			DeleteFiles();
			yield break;
		}

		/// <summary>
		/// Paths and counts mirror those used above, so any change to a path or count has to be
		/// made in both places.
		/// </summary>
		private void DeleteFiles()
		{
			TextureLoader.Default.DeleteFile("/card_item_image/card_1.jpg", true);

			for (int i = 0; i < _preDownloadImages.Length; i++)
			{
				TextureLoader.Default.DeleteFile(string.Format("/chara/SD/chibi_normal_{0}.png", i + 1), true);
			}

			for (int i = 0; i < 5; i++)
			{
				TextureLoader.Default.DeleteFile(string.Format("/card_item_image/card_evolve_{0}.jpg", i + 1), true);
			}
		}
	}
}
