/*
 * Runs one HTTP request per instance through an Android Java plugin and exposes it to Unity as a
 * coroutine. Callers set the timeout, headers and POST parameters first, then yield on ExecAPI or
 * ExecDownload. Both run ExecThread, which serializes headers and parameters to JSON, starts the
 * native request, polls its state and progress once per frame until the state is nonzero, then
 * copies the response bytes. ExecDownload with a path also checks free space and writes the bytes
 * to disk on a worker thread. Results are read through isDone, code, data and text, where code
 * holds either the native state or a save error from this class.
 */
using System.Collections.Generic;
using System.Collections;
using System.Threading;
using UnityEngine;
using System.IO;
using System.Text;


public class VHttp
{
    /// <summary>
    /// A code of 0 means the request is still running, since ExecThread polls until the native
    /// state leaves 0. The download path compares only against 200, and this class sets the
    /// 1000-series values only in its save steps.
    /// </summary>
    public const int VHTTP_CODE_SUCCESS = 200;                      // 処理正常終了.
    public const int VHTTP_CODE_TIMEOUT = 408;                      // タイムアウト.
    public const int VHTTP_CODE_SAVE_PATH_ERROR = 1000;             // 保存パスエラー.
    public const int VHTTP_CODE_SAVE_IO_ERROR = 1001;               // 保存時のI/Oエラー.
    public const int VHTTP_CODE_SAVE_ACCESS_ERROR = 1002;           // 保存時のAccess権限エラー.
    public const int VHTTP_CODE_SAVE_STORAGE_ERROR = 1003;          // ストレージ空き容量エラー.

    /// <summary>
    /// 処理完了フラグ.プロパティ用.
    /// </summary>
    private bool mIsDone = false;
    /// <summary>
    /// ステータスコード.プロパティ用.
    /// </summary>
    private int mStatusCode = 0;
    /// <summary>
    /// 進捗.プロパティ用.
    /// </summary>
    private float mProgress = 0.0f;

    /// <summary>
    /// 通信データプロパティ用.
    /// </summary>
    private byte[] mData = null;

    /// <summary>
    /// ヘッダーデータ.
    /// </summary>
    private Dictionary<string, string> mHeaderDic;

    /// <summary>
    /// POSTパラメータ.
    /// </summary>
    private Dictionary<string, string> mParamDic;

    /// <summary>
    /// 返却テキストプロパティ用.
    /// </summary>
    private string mText = string.Empty;

    /// <summary>
    /// リクエストURL.
    /// </summary>
    private string mUrl = string.Empty;

    /// <summary>
    /// 通信タイムアウト(秒単位).
    /// </summary>
    private int mTimeout = 8;

    /// <summary>
    /// 2回実行禁止用フラグ.
    /// </summary>
    private bool isExec = false;

    public VHttp(string url)
    {
        this.mUrl = url;
    }
    public bool isDone
    {
        get { return mIsDone; }
    }

    public int code
    {
        get { return mStatusCode; }
    }
    public float progress
    {
        get { return mProgress; }
    }
    public byte[] data
    {
        get { return mData; }
    }
    public int dataLength
    {
        get
        {
            if(mData != null)
            {
                return mData.Length;
            }
            else
            {
                return 0;
            }
        }
    }
    /// <summary>
    /// Decodes data as UTF-8 on the first read and keeps the result for later reads. While data is
    /// null, or decodes to an empty string, the text stays empty and decoding is retried. If
    /// decoding throws ArgumentException, the placeholder is cached instead.
    /// </summary>
    public string text
    {
        get
        {
            if (mText.Length == 0 && mData != null)
            {
                try
                {
                    mText = Encoding.UTF8.GetString(mData);
                }
                catch (System.ArgumentException)
                {
                    mText = "Encoding Exception";
                }
            }
            return mText;
        }
    }

    /// <summary>
    /// リクエストタイムアウトを設定
    /// </summary>
    /// <param name="second">リクエストタイムアウト（秒単位）</param>
    public void SetTimeout(int second)
    {
        this.mTimeout = second;
    }

    /// <summary>
    /// ヘッダーデータの追加.
    /// </summary>
    /// <param name="key">キー</param>
    /// <param name="value">値</param>
    public void SetHeader(string key, string value)
    {
        // Add throws ArgumentException on a duplicate key, so setting the same header twice fails
        // instead of replacing it. Headers must be set before the request starts, because
        // ExecThread serializes them only once.
        if(mHeaderDic == null)
        {
            mHeaderDic = new Dictionary<string,string>();
        }
        mHeaderDic.Add (key, value);
    }

    /// <summary>
    /// POSTパラメータデータの追加.
    /// </summary>
    /// <param name="key">キー</param>
    /// <param name="value">値</param>
    public void SetParam(string key, string value)
    {
        // Follows the same duplicate-key rule and the same before-start requirement as SetHeader.
        if (mParamDic == null)
        {
            mParamDic = new Dictionary<string, string>();
        }
        mParamDic.Add (key, value);
    }

    /// <summary>
    /// 実行の可否.
    /// </summary>
    /// <returns><c>true</c>, if 実行してよい <c>false</c> otherwise.</returns>
    private bool exec()
    {
        // The first call sets the flag and allows the run. Any later ExecAPI or ExecDownload on
        // the same instance logs an error and ends at once, leaving isDone and code untouched.
        if(this.isExec) {
            Debug.LogError("[VHttp]1インスタンスで2回実行は不可");
            return false;
        }
        this.isExec = true;
        return true;
    }

    /// <summary>
    /// API実行(Coroutine).
    /// </summary>
    public IEnumerator ExecAPI()
    {
        if (!exec())
        {
            yield break;
        }

        // Steps ExecThread by hand, yielding null for each step so each native poll lands on a
        // later frame; isDone turns true only after the response bytes are read.
        IEnumerator thread = ExecThread();       // Main処理.
        while (thread.MoveNext())
        {
            yield return null;
        }
         
        this.mIsDone = true;
    }

    /// <summary>
    /// ファイルダウンロード(Coroutine).
    /// (保存先指定なしの場合はメモリ上にダウンロードデータを保存する)
    /// </summary>
    public IEnumerator ExecDownload()
    {
        // An empty path makes the other overload skip saving, so the response stays only in data;
        // that inner coroutine is what sets isDone.
        IEnumerator download = ExecDownload (string.Empty);
        while (download.MoveNext())
        {
            yield return null;
        }
    }

    /// <summary>
    /// ファイルダウンロード(Coroutine).
    /// (保存先指定なしの場合はメモリ上にダウンロードデータを保存する)
    /// </summary>
    /// <param name="savePath">保存先パス.
    /// (ファイルダウンロード時は相対パス不可。C#フォルダ参照を使って絶対パスを作成する必要有)</param>
    public IEnumerator ExecDownload(string savePath)
    {
        if (!exec())
        {
            yield break;
        }

        IEnumerator thread = ExecThread();       // Main
        while (thread.MoveNext())
        {
            yield return null;
        }

        // Saves only for a non-empty path with status 200; any other status finishes with that
        // status and no file is written.
        if (!string.IsNullOrEmpty(savePath) && this.mStatusCode == VHTTP_CODE_SUCCESS)
        {
            // CreateDirectory reports failure only by changing mStatusCode, so the status is
            // checked again right after it returns.
            string directory = CreateDirectory(savePath);
            if (mStatusCode != VHTTP_CODE_SUCCESS)
            {
                this.mIsDone = true;
                yield break;
            }

            // 保存先ストレージの空き容量
            long freeSize = GetFreeSpace(directory);
            // Equal counts as too little, so 5000 bytes free for 5000 bytes of data yields 1003.
            if (freeSize <= this.mData.Length)
            {
                this.mStatusCode = VHTTP_CODE_SAVE_STORAGE_ERROR;
                this.mIsDone = true;
                yield break;
            }
            // The write runs on a worker thread while the coroutine yields each frame until the
            // thread ends, so the frame loop keeps running, and any error code the thread sets is
            // in place before isDone turns true.
            Thread saveFileThread = new Thread(new ParameterizedThreadStart(SaveFileThread));
            saveFileThread.Start(savePath);
            while (saveFileThread.IsAlive) 
            {
                yield return null;
            }
        }

        this.mIsDone = true;
    }

    /// <summary>
    /// 保存先フォルダ作成.
    /// </summary>
    /// <param name="savePath">保存先パス</param>
    private string CreateDirectory(string savePath)
    {
        // Returns the directory part of savePath, creating it when missing, and signals errors
        // only through mStatusCode. For "/data/files/a.bin" it returns "/data/files". For a path
        // with no directory part, GetDirectoryName gives null, and Directory.CreateDirectory(null)
        // throws ArgumentNullException, an ArgumentException, which yields 1000.
        if (string.IsNullOrEmpty(savePath))
        {
            this.mStatusCode = VHTTP_CODE_SAVE_PATH_ERROR;
            return string.Empty;
        }
        string directory = string.Empty;
        try
        {
            directory = Path.GetDirectoryName(savePath);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }
        catch (System.ArgumentException)
        {
            this.mStatusCode = VHTTP_CODE_SAVE_PATH_ERROR;
        }
        catch (System.IO.IOException)
        {
            this.mStatusCode = VHTTP_CODE_SAVE_IO_ERROR;
        }
        catch (System.UnauthorizedAccessException)
        {
            this.mStatusCode = VHTTP_CODE_SAVE_ACCESS_ERROR;
        }
        catch (System.NotSupportedException)
        {
            this.mStatusCode = VHTTP_CODE_SAVE_PATH_ERROR;
        }
        return directory;
    }

    /// <summary>
    /// ダウンロードファイルの保存処理.
    /// </summary>
    /// <param name="savePath">保存先パス</param>
    private void SaveFileThread(object savePath)
    {
        // Runs on the worker thread, so it reports only through mStatusCode. It creates the
        // directory again, then WriteAllBytes replaces any existing file. The IOException catch
        // also covers subclasses such as DirectoryNotFoundException and PathTooLongException, so
        // those become 1001.
        if (string.IsNullOrEmpty((string)savePath) || this.mData == null)
        {
            this.mStatusCode = VHTTP_CODE_SAVE_PATH_ERROR;
            return;
        }
        string path = (string)savePath;

        try
        {
            CreateDirectory(path);
            File.WriteAllBytes(path, mData);
        }
        catch (System.ArgumentException)
        {
            this.mStatusCode = VHTTP_CODE_SAVE_PATH_ERROR;
        }
        catch (System.IO.IOException)
        {
            this.mStatusCode = VHTTP_CODE_SAVE_IO_ERROR;
        }
        catch (System.UnauthorizedAccessException)
        {
            this.mStatusCode = VHTTP_CODE_SAVE_ACCESS_ERROR;
        }
        catch (System.NotSupportedException)
        {
            this.mStatusCode = VHTTP_CODE_SAVE_PATH_ERROR;
        }
    }

    /// <summary>
    /// 処理本体を順不同実行可能にするためのThread処理.
    /// </summary>
    private IEnumerator ExecThread()
    {
        // Runs on the calling coroutine one step per resume; no thread is started here. Headers
        // and parameters go to Java as JSON objects, or as empty strings when none were set, along
        // with the timeout in seconds.
        using (AndroidJavaObject classInfo = new AndroidJavaObject("com.voltage.VHttpPlugin"))
        {
            string jsonHeader = string.Empty;
            if (mHeaderDic != null)
            {
                jsonHeader = MiniJSON.Json.Serialize(mHeaderDic);
            }
            string jsonParam = string.Empty;
            if (mParamDic != null)
            {
                jsonParam = MiniJSON.Json.Serialize(mParamDic);
            }

            classInfo.Call("vhttpRequest", this.mUrl, this.mTimeout, jsonHeader, jsonParam);
            // The yield comes before the query, so the first poll happens one frame after the
            // request starts. Any nonzero state, success or error, ends the loop, and progress
            // keeps its last polled value.
            while (this.mStatusCode == 0) 
            {
                yield return null;
                this.mStatusCode = classInfo.Call<int>("vhttpGetState");
                this.mProgress = classInfo.Call<float>("vhttpGetProgress");
            }

            // The response bytes are fetched regardless of the final state.
            this.mData = classInfo.Call<byte[]>("vhttpGetResponse");
        }
    }

    /// <summary>
    /// ダウンロード用ストレージの空き容量取得.
    /// </summary>
    /// <returns>ストレージ空き容量</returns>
    /// <param name="path">確認するディレクトリのパス</param>
    private long GetFreeSpace(string path)
    {
        // Returns the byte count from java.io.File.getFreeSpace for the directory that
        // CreateDirectory returned.
        using (AndroidJavaObject file = new AndroidJavaObject("java.io.File", path))
        {
            return file.Call<long>("getFreeSpace");
        }
    }
}
