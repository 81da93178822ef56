global using Tks.ExternalText;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

namespace Tks.ExternalText
{
    /// <summary>
    /// Display texts by key. The downloaded text file wins; until it is there, the texts shipped
    /// with the app are used. A key that neither holds is shown as the key itself.
    /// </summary>
    public class ExternalTextController : SingletonBehaviour<ExternalTextController>
    {
        const string BUNDLED_JSON_FILE = "external_text.json";

        Dictionary<string, string> _texts;

        public string DOWNLOAD_JSON_PATH
        {
            get { return Path.Combine(Application.persistentDataPath, "external_text.txt"); }
        }

        public string GetText(string key)
        {
            if (_texts == null) ReloadJson();
            string text;
            return _texts.TryGetValue(key, out text) ? text : key;
        }

        public void ReloadJson()
        {
            _texts = new Dictionary<string, string>();
            Load(Path.Combine(Application.streamingAssetsPath, BUNDLED_JSON_FILE));
            Load(DOWNLOAD_JSON_PATH);
        }

        void Load(string path)
        {
            if (!File.Exists(path)) return;
            var json = JsonMapper.ToObject(File.ReadAllText(path));
            foreach (var key in json.Keys)
            {
                _texts[key] = (string)json[key];
            }
        }
    }
}
