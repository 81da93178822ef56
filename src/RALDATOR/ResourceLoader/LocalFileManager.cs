/*
 * Deletes files under a directory and all its subdirectories when their last access time or
 * creation time is older than a cutoff. The public entry points only choose the cutoff and the
 * timestamp getter. The cutoff is either an explicit DateTime or that many days before the current
 * local time. All of them share DeleteFiles_inner, which scans the matching files, deletes each
 * one older than the cutoff and logs every outcome. It stops once the per-call limit is reached.
 * The class keeps no state of its own.
 */
using System;
using System.IO;
using UnityEngine;

namespace RALDATOR.ResourceLoader
{
    public class LocalFileManager : MonoBehaviour
    {
        /// <summary>
        /// 最終アクセス日時以降に使用していないファイルを削除する
        /// </summary>
        /// <param name="maxDeleteFileNum">一度に削除する最大ファイル数</param>
        public static void DeleteUnaccessedFiles(string directoryName, DateTime lastAccessTime, string filePattern = "*", int maxDeleteFileNum = int.MaxValue)
        {
            DeleteFiles_inner(directoryName, lastAccessTime, File.GetLastAccessTime, filePattern, maxDeleteFileNum);
        }

        /// <summary>
        /// 最終アクセス日時以降に使用していないファイルを削除する
        /// </summary>
        /// <param name="maxDeleteFileNum">一度に削除する最大ファイル数</param>
        public static void DeleteUnaccessedFiles(string directoryName, int unaccessedDays, string filePattern = "*", int maxDeleteFileNum = int.MaxValue)
        {
            // With unaccessedDays = 30, the cutoff is 30 days before now, and files last accessed
            // before that are removed.
            var lastAccessTime = DateTime.Now.AddDays(-1 * unaccessedDays);
            DeleteFiles_inner(directoryName, lastAccessTime, File.GetLastAccessTime, filePattern, maxDeleteFileNum);
        }

        /// <summary>
        /// 指定日時より作成日時が古いファイルを削除する
        /// </summary>
        /// <param name="maxDeleteFileNum">一度に削除する最大ファイル数</param>
        public static void DeleteOldFiless(string directoryName, DateTime createTime, string filePattern = "*", int maxDeleteFileNum = int.MaxValue)
        {
            DeleteFiles_inner(directoryName, createTime, File.GetCreationTime, filePattern, maxDeleteFileNum);
        }

        /// <summary>
        /// 指定日より前に作成したファイルを削除する
        /// </summary>
        /// <param name="maxDeleteFileNum">一度に削除する最大ファイル数</param>
        public static void DeleteOldFiles(string directoryName, int days, string filePattern = "*", int maxDeleteFileNum = int.MaxValue)
        {
            var createTime = DateTime.Now.AddDays(-1 * days);
            DeleteFiles_inner(directoryName, createTime, File.GetCreationTime, filePattern, maxDeleteFileNum);
        }

        private static void DeleteFiles_inner(string directoryName, DateTime deleteDateTime, Func<string, DateTime> getTimeFunc, string filePattern, int maxDeleteFileNum)
        {
            // A missing directory is not treated as an error; nothing is deleted.
            if (!Directory.Exists(directoryName))
            {
                return;
            }

            // A null or empty pattern falls back to all files, and the full list is gathered
            // before any file is deleted.
            string[] files = Directory.GetFiles(directoryName, string.IsNullOrEmpty(filePattern) ? "*" : filePattern, SearchOption.AllDirectories);
            int deletedCount = 0;

            foreach (var file in files)
            {
                var deleteTargetTime = getTimeFunc(file);

                // Only strictly older files qualify; a file stamped exactly at the cutoff is kept.
                if (deleteTargetTime < deleteDateTime)
                {
                    try
                    {
                        File.Delete(file);
                        Debug.Log("[LocalFileManager] Delete file : " + file);
                        ++deletedCount;
                    }
                    catch
                    {
                        // A failed delete is logged and does not count toward the limit, so the
                        // scan moves on to later files.
                        Debug.LogError("[LocalFileManager] Delete file failed : " + file);
                    }

                    // The limit is checked after each attempt on an old file, so with
                    // maxDeleteFileNum = 0 the loop stops after the first attempt, whether or not
                    // it succeeded.
                    if (deletedCount >= maxDeleteFileNum)
                    {
                        break;
                    }
                }
            }
        }
    }
}
