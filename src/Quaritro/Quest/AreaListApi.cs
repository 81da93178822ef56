/*
 * Request definition for the area list endpoint; the dummy JSON name simply passes through the
 * base value.
 */
using UnityEngine;

namespace Quaritro.Quest
{
	public class AreaListApi : AbstractApi
	{
		public override string ApiName
		{
			get { return "area/list"; }
		}

		public override string DummyJsonFileName
		{
			get { return base.DummyJsonFileName; }
		}
	}
}
