/*
 * Loads talk scripts from the talk folder under the persistent data path and caches each parsed
 * file by name for later calls. Each line with at least three fields is read as comma-separated
 * character id, face id, message and an optional voice file name, and becomes one
 * TalkSequenceData.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using SolteDor;

namespace Quaritro.MilkHall
{
    public class ScriptDataLoader
    {
        /// <summary>
        /// Created on first use; it holds only files that were read and parsed, so a miss goes back
        /// to disk on every call.
        /// </summary>
        private Dictionary<string, List<TalkSequenceData>> _scriptDataMap;

        public List<TalkSequenceData> GetTalkSequenceData(string scriptFileName)
        {
            if (_scriptDataMap == null)
            {
                _scriptDataMap = new Dictionary<string, List<TalkSequenceData>>();
            }

            if (_scriptDataMap.ContainsKey(scriptFileName))
            {
                // The cached list object itself is returned, so a caller that changes it changes
                // what later calls get.
                return _scriptDataMap[scriptFileName];
            }

            var path = $"{VCPlugin.GetPersistentDataPath()}/data/milkhall/talk/{scriptFileName}";
            if (!File.Exists(path))
            {
                // A missing file is not cached, so a file that appears later is still found.
                return null;
            }

            var bytes = VCLocalFileAccess.Read(path);
            var s = Encoding.UTF8.GetString(bytes);
            if (string.IsNullOrEmpty(s))
            {
                return null;
            }

            // Trim drops trailing blank lines, and removing \r lets CRLF files split on \n alone.
            s = s.Trim().Replace("\r", string.Empty);
            var lines = s.Split('\n');
            var list = new List<TalkSequenceData>();
            foreach (var line in lines)
            {
                var split = line.Split(',');
                // Lines with fewer than three fields, such as blank ones, are skipped.
                if (split.Length < 3)
                {
                    continue;
                }

                // Example: 101,2,Hello,v01 gives character 101, face 2, message Hello and voice
                // v01. A comma inside the message cuts it there, and the text after it becomes the
                // voice name; a non-integer id throws FormatException and nothing is cached.
                var data = new TalkSequenceData
                {
                    m_chara_id = int.Parse(split[0]),
                    face_id = int.Parse(split[1]),
                    message = split[2],
                };
                if (split.Length > 3)
                {
                    data.voice_file_name = split[3];
                }

                list.Add(data);
            }

            // A file whose lines are all skipped still caches an empty list.
            _scriptDataMap.Add(scriptFileName, list);
            return list;
        }
    }
}
