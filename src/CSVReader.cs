/*
 * Loads a delimited word file into one flat list of strings through a Unity coroutine. NGWordLoad
 * first makes sure a copy exists under the persistent data path, fetching it from filePath with
 * WWW only when that copy is absent. It then reads the copy line by line in the given encoding and
 * appends every separated field to CsvList. GetCSVData hands back that same list afterwards, and
 * UpdateSeparator changes how later lines are split.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using SolteDor;

public class CSVReader {
    // #で始まる行は読み飛ばす
    const string StringLineSkip = "#";

    //CSVファイルの各行の最初の要素が入る
    private List<string> CsvList;

    //区切り文字
    private char Separator = ',';

    public CSVReader()
    {
        CsvList = new List<string>();

    }

    //NGワード読み込み処理
    public IEnumerator NGWordLoad(string filePath, string charSet)
    {
      // Reading always uses this local copy, so once it exists, later runs never fetch filePath
      // again.
      string saveFilePath = VCPlugin.GetPersistentDataPath() + "/ng_word.txt";
      if (!File.Exists(saveFilePath))
      {
        WWW wwwLocal = new WWW(filePath);
        yield return wwwLocal;
        File.WriteAllBytes(saveFilePath, wwwLocal.bytes);
        Debug.Log("Err : streaming asset file not found -> " + filePath);
      }
      filePath = saveFilePath;

        //ファイル無かったらエラーにする（本番時は、エラー出さない方がいいかも）
        if (!File.Exists(filePath))
        {
            Debug.Log("Err : file not found -> " + filePath);
            yield return null;
        }
        Debug.Log("file exists(" + filePath);

        //ファイル読み込み
        StreamReader sr = new StreamReader(filePath, System.Text.Encoding.GetEncoding(charSet));
        // The first line is consumed and only logged, so it never reaches CsvList.
        Debug.Log(sr.ReadLine());

        while (!sr.EndOfStream)
        {
            string strLine = sr.ReadLine();
            //コメント行かどうか
            if (strLine.Length == 0 || strLine.Substring(0, 1) == StringLineSkip)
            {
            }
            else
            {
                //カンマ区切りで分解
                string[] data = strLine.Split(Separator);
                // Every field is appended, not just the first, so line boundaries are lost and
                // repeated loads keep growing the same list.
                foreach (var w in data)
                {
                    // LIST に格納
                    CsvList.Add(w);
                }
            }

        }
        yield return null;
    }

    public List<string> GetCSVData()
    {
        if (CsvList.Count == 0)
        {
            Debug.Log(" --------------- CSV not read!! --------------- ");
        }
        // An empty list is still returned after the log; callers get the live list, not a copy.
        return CsvList;
    }

    public void UpdateSeparator(char aChar)
    {
        Separator = aChar;
    }
}
