using System.Collections.Generic;
using Quaritro.Model;
using UnityEngine;

namespace Quaritro.Story
{
    /// <summary>
    /// [カード][クエスト]に表示するストーリー概要情報を扱うDtoInterface
    /// </summary>
    public interface IStoryOtherRouteDto
    {

        /// <summary>
        /// ストーリー一覧の取得
        /// </summary>
        List<StoryDtoBase> GetStoryList();
    }
}
