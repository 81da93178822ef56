/*
 * Label data for difficulty tabs; AreaListDto attaches one to a tab when target_type and
 * target_list match.
 */
using System.Collections.Generic;
using Quaritro.Model;

namespace Quaritro.Quest
{
	public class DifficultyAdditionalLabel
	{
		public NoticeTargetType target_type {get; set;}
		public List<string> target_list {get; set;}
		public string image_file_name {get; set;}
		public string comment {get; set;}
	}
}
