/*
 * Declares the item/activate endpoint for AbstractApi, along with the response DTO whose
 * quest_open carries a quest id and its place list.
 */
using System.Collections.Generic;

namespace Quaritro
{
	public class ItemActivateApi : AbstractApi
	{
		public override string ApiName
		{
			get
			{
				return "item/activate";
			}
		}
	}

	public class ItemActivateDto : BaseDto
	{
		public ActivateAreaStage quest_open { get; set; }
	}

	public class ActivateAreaStage
	{
		public int m_quest_id { get; set; }

		public List<Quest.QuestPlace> quest_list { get; set; }
	}
}
