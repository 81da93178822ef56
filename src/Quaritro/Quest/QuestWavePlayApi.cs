/*
 * Request to quest/wave_play that posts the fields of a QuestWavePlayPostParameter through
 * AddPostParameter.
 */
using UnityEngine;

namespace Quaritro.Quest
{
    /// <summary>
    /// 指定Waveのプレイ結果を返却する
    /// </summary>
    public class QuestWavePlayApi : AbstractApi
    {

        public QuestWavePlayApi(QuestWavePlayPostParameter parameter)
        {
            AddPostParameter(parameter); 
        }

        public override string ApiName
        {
            get
            {
                return "quest/wave_play";
            }
        }
    }
}
