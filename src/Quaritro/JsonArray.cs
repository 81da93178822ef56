/*
 * A List<T> that becomes a LitJson JSON array, such as [1,2,3], through ToString or implicit
 * string conversion.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;

namespace Quaritro
{
	public class JsonArray<T> : List<T>
	{
		public JsonArray() : base() {}

		public JsonArray(IEnumerable<T> collection) : base(collection) {}

		public override string ToString()
		{
			return JsonMapper.ToJson(this);
		}

		public static implicit operator string(JsonArray<T> val)
		{
			return JsonMapper.ToJson(val);
		}
	}
}
