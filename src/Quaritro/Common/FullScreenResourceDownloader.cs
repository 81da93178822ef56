/*
 * Applies a server-sent resource update as coroutines that Execute runs in order: first it deletes
 * flushed files and records the flush date, then it clears and registers the listed files for
 * download, with an optional confirmation alert before. Master data is handled alongside. The
 * stored master_token is checked against the MD5 of its local SQLite file. If the server token
 * differs, a fresh download is queued. Each listed file path is checked to resolve inside the
 * persistent data directory before it is touched. In DownloadResources, resource_version and
 * master_token are written to PlayerPrefs only after the download wait returns.
 */
using PartsList = System.Collections.Generic.List<string>;

namespace Quaritro.Common
{
	using System.Collections;
	using Quaritro.Model;
	using UnityEngine;
	using SolteDor;
	using SolteDor.Core;
	using RALDATOR.ResourceLoader;
	using RALDATOR.UpperView;

	/// <summary>
	/// フルスクリーンのリソースダウンロード制御クラス
	/// </summary>
	public class FullScreenResourceDownloader
	{
		/// <summary>
		/// Up to this many files get the small Default view; more get FullScreen. For example, 6
		/// files give FullScreen. This applies only when confirm_alert is true.
		/// </summary>
		private const int SMALLVIEW_DOWNLOAD_COUNT = 5;
		private AlertPopup _confirmPopup = null;

		public FullScreenResourceDownloader()
		{
		}

		/// <summary>
		/// Flushing runs first, so a file named in both lists is deleted and then downloaded again.
		/// </summary>
		public IEnumerator Execute(ResourceUpdateDto resourceUpdateDto_, bool confirm_alert = true)
		{
			// フラッシュ処理
			yield return this.FlushResources(resourceUpdateDto_.flush_list, resourceUpdateDto_.flush_date);

			// リソースDL
			yield return this.DownloadResources(resourceUpdateDto_.download_list, resourceUpdateDto_.download_size_amount, resourceUpdateDto_.resource_version, resourceUpdateDto_.client_master_token, confirm_alert);

			yield break;
		}

		private IEnumerator FlushResources(PartsList flushList_, string flushDate_)
		{
			if (flushList_ != null && flushList_.Count > 0)
			{
				foreach (string item in flushList_)
				{
					// Entries that resolve outside the persistent data directory, for example by
					// climbing out with "..", are skipped without deleting anything.
					if (!IsInsidePersistentDataPath(VCPlugin.GetPersistentDataPath() + item))
					{
						continue;
					}
					// 1件ファイル削除
					this.DeleteFile(item);
				}
				// 最終フラッシュ実行日時を更新する
				PlayerPrefs.SetString("last_flush_date", flushDate_);
				// The date is stored only when the flush list is non-empty, so an empty or null
				// list leaves last_flush_date unchanged.
				PlayerPrefs.Save();
			}
			yield break;
		}

		private static bool IsInsidePersistentDataPath(string path)
		{
			try
			{
				string basePath = VCPlugin.GetPersistentDataPath();
				// A separator is added after trimming so that a sibling such as "/data2" cannot
				// match the base "/data". An empty base falls back to the current directory.
				string baseFull = System.IO.Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath)
					.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar)
					+ System.IO.Path.DirectorySeparatorChar;
				string full = System.IO.Path.GetFullPath(path);
				// The comparison is ordinal, so a path that differs only in letter case counts as
				// outside.
				return full.StartsWith(baseFull, System.StringComparison.Ordinal);
			}
			catch (System.Exception)
			{
				// Any exception from normalizing the path, such as one caused by invalid
				// characters, is treated as outside, so the caller skips the file.
				return false;
			}
		}

		private void DeleteFile(string filename)
		{
			// Does no containment check itself; FlushResources checks before calling it.
			var path = VCPlugin.GetPersistentDataPath() + filename;
			if ( System.IO.File.Exists(path) == true )
			{
				System.IO.File.Delete(path);
			}
		}

		private IEnumerator DownloadResources(PartsList downloadList_, int downloadSize_, int resourceVersion_,  string clientMasterToken_, bool confirm_alert)
		{
			ResourceDownloader.LoadingResourceViewType loadingViewType = ResourceDownloader.LoadingResourceViewType.None;
			if (downloadList_ != null && downloadList_.Count > 0)
			{
				int size = downloadSize_;

				string sizeText = StringUtil.FormatBytes(size);

				if( confirm_alert == true )
				{
					// 確認アラートでダウンロードサイズを表示する
					bool closed = false;
					// The coroutine waits at WaitUntil until this callback sets closed. Nothing
					// below branches on how the alert was closed.
					this._confirmPopup = RALDATOR.UpperView.AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"), string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_download_resource_message"), sizeText), () => {
						closed = true;
					}, RALDATOR.UpperView.UpperViewLayer.Alert, RALDATOR.UpperView.AlertManager.SizeType.Small);
					yield return new WaitUntil(() => closed);
				}
				// ダウンロード処理
				// ダウンロード予定リストからファイル削除しておく
				foreach (string filename in downloadList_)
				{
					// Existing copies are deleted before registration, so each listed file is
					// fetched anew rather than reused.
					string path = VCPlugin.GetPersistentDataPath() + filename;
					if (!IsInsidePersistentDataPath(path))
					{
						continue;
					}
					if (System.IO.File.Exists(path) == true)
					{
						System.IO.File.Delete(path);
					}
				}
				// ダウンロード予定ファイルをダウンロードリストにセット
				foreach (string filename in downloadList_)
				{
					string localpath = VCPlugin.GetPersistentDataPath() + filename;
					if (!IsInsidePersistentDataPath(localpath))
					{
						continue;
					}
					string url = ResourcePathResolver.GetDownloadURL("/appli{0}",filename);
					ResourceDownloader.RegisterDownloadInfo(url, localpath);
				}
				// When confirm_alert is false, the view stays None unless master data is queued
				// below.
				if (confirm_alert == true)
				{
					// DLするものがあるとき
					if (downloadList_.Count > SMALLVIEW_DOWNLOAD_COUNT)
					{
						// 5件より多い場合はフルスクリーン表示
						loadingViewType = ResourceDownloader.LoadingResourceViewType.FullScreen;
					}
					else
					{
						// 5件以内の場合はSmallView表示
						loadingViewType = ResourceDownloader.LoadingResourceViewType.Default;
					}
				}
			}

			// MasterDataのDLすべきハッシュが明確になり、自身の保持するハッシュと違うのであれば
			// MasterDataは強制更新キューに詰めておく
			bool isRegistDownload = this.RegisterDownloadMasterData(clientMasterToken_);
			if (isRegistDownload)
			{
				// FullScreen is kept. None or Default becomes CharaSD when master data was
				// registered.
				if (loadingViewType == ResourceDownloader.LoadingResourceViewType.None ||
					loadingViewType == ResourceDownloader.LoadingResourceViewType.Default)
				{
					// 通信ありかつすでに表示方法が指定されていないとき
					//どのくらい重要な処理かを考え、小さな表示で良いので、キャラSDロードを表示することに
					loadingViewType = ResourceDownloader.LoadingResourceViewType.CharaSD;
				}
			}

			// 実際にDLを始める
			yield return ResourceDownloader.StartDownloadAndWait(false, loadingViewType);

			// サーバから送られてきたバージョンをPlayerPrefsに保存
			PlayerPrefs.SetInt("resource_version", resourceVersion_);
			// The token is saved after the download wait. Caches are cleared only when the token
			// actually changed.
			if (!string.IsNullOrEmpty(clientMasterToken_))
			{
				// サーバから送られてきたトークンと保持しているトークンが違う場合は更新する
				string localHash = PlayerPrefs.GetString("master_token", string.Empty);
				if (clientMasterToken_ != localHash)
				{
					PlayerPrefs.SetString("master_token", clientMasterToken_);
					// ローカルデータを更新した場合はCacheをクリアしておく
					MasterDataRepository.ClearCacheAll();
				}
			}
			PlayerPrefs.Save();
			yield break;
		}

		/// <summary>
		/// Returns true when a master data download was registered. A stored token whose file is
		/// missing or whose MD5 does not match is discarded, which leaves localHash empty, so any
		/// non-empty server token then triggers a download.
		/// </summary>
		private bool RegisterDownloadMasterData(string clientMasterToken_)
		{
			bool isRegistMasterData = false;
			string localHash = PlayerPrefs.GetString("master_token", string.Empty);
			if(!string.IsNullOrEmpty(localHash))
			{
				// 前回DLしたハッシュがあるとき
				// ローカルに保存しているMasterData SQLiteと保持しているトークンが一致しているか
				string localPath = VCPlugin.GetPersistentDataPath() + "/data/sqlite/" + localHash;
				var sqliteData = VCLocalFileAccess.Read(localPath);
				if(sqliteData != null)
				{
					var hash = Crypt.CalcMD5(sqliteData);
					Debug.Log("hash = " + hash);
					Debug.Log("master_token = " + localHash);
					if(hash != localHash)
					{
						// 前回までに正常にDLが完了出来ておらず、保持しているハッシュとSQLiteの内容が異なる場合
						// sqliteから削除しておき
						VCLocalFileAccess.Delete(localPath);
						// ハッシュは破棄しておく
						PlayerPrefs.DeleteKey("master_token");
						PlayerPrefs.Save();
						localHash = string.Empty;
					}
				}
				else
				{
					// 前回までにDL出来ているはずだが、SQLiteがなくなってしまっている場合
					// 何らか不具合があると想定できるが、保険として以下の処理をかけておく
					if(System.IO.File.Exists(localPath))
					{
						VCLocalFileAccess.Delete(localPath);
					}
					PlayerPrefs.DeleteKey("master_token");
					PlayerPrefs.Save();
					localHash = string.Empty;
				}
			}

			// For example, if the local token is "abc" and valid and the server sends "abc",
			// nothing is queued; if the server sends "def", the new database is queued.
			if(!string.IsNullOrEmpty(clientMasterToken_) && clientMasterToken_ != localHash)
			{
				// サーバから通知されたハッシュとSQLiteに書かれているハッシュが異なる場合
				// MasterDataのDL処理をここで積んでおく
				string clientHash = clientMasterToken_;
				string localDir = VCPlugin.GetPersistentDataPath() + "/data/sqlite";
				string localPath = localDir + "/" + clientHash;
				if(!string.IsNullOrEmpty(localHash))
				{
					// ダウンロード予定ファイルからファイル削除しておく
					DeleteFile("data/sqlite/" + localHash);
				}
				string rootURL = VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_URL_ROOT + "/";
				string url = rootURL + "appli/data/sqlite/" + clientMasterToken_;
				if(System.IO.Directory.Exists(localDir) == false )
				{
					System.IO.Directory.CreateDirectory(localDir);
				}
				// Every file in the sqlite directory is deleted, so only the newly downloaded
				// database is present there afterwards.
				var fileList = System.IO.Directory.GetFiles(VCPlugin.GetPersistentDataPath() + "/data/sqlite");
				foreach ( var file in fileList )
				{
					VCLocalFileAccess.Delete(file);
				}
				isRegistMasterData = true;
				ResourceDownloader.RegisterDownloadInfo(url, localPath);
			}

			return isRegistMasterData;
		}
	}
}
