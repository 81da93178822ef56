/*
 * Holds one talk script master row: its hakoniwa, talk type, members and script file.
 * talkMemberIds parses the comma-separated talk_member on first read and caches the array.
 */
using System.Linq;

namespace Quaritro.MilkHall
{
    public class MilkHallScriptMasterData
    {
        public enum TalkType
        {
            normal = 0,
            solo = 1,
            duo = 2
        }

        public int m_hakoniwa_script_id;

        public int m_hakoniwa_id;

        public TalkType talk_type;

        public string talk_member;

        public string script_file_name;

        private int[] _talkMemberIds;

        public int[] talkMemberIds
        {
            get
            {
                if (_talkMemberIds == null)
                {
                    if (!string.IsNullOrEmpty(talk_member))
                    {
                        // Example: "1,4" gives [1,4]. A non-numeric entry makes int.Parse throw,
                        // and the cache stays null, so the next read parses again.
                        _talkMemberIds = talk_member.Split(',').Select(int.Parse).ToArray();
                    }
                    else
                    {
                        _talkMemberIds = new int[0];
                    }
                }
                return _talkMemberIds;
            }
        }

    }
}
