/*
 * Request for the story/list endpoint; the parameter object sends the story part category as its
 * enum member name, such as main or events, under the key category.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Quaritro.Story
{
    public class StoryListApi : AbstractApi
    {
        public override string ApiName { get { return "story/list"; } }

        public StoryListApi(StoryListPostParameter parameter)
        {
            this.AddPostParameter(parameter);
        }
    }

    /// <summary>
    /// Request parameters for Story/List
    /// </summary>
    public class StoryListPostParameter
    {
        public StoryListPostParameter(StoryPartCategory category)
        {
            this.category = category.ToString();
        }
        public string category { get; set; }
    }
}
