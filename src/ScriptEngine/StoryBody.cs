using System.Collections.Generic;

namespace ScriptEngine
{
	/// <summary>
	/// A whole story: its sheets, its speakers by order of appearance, and the files it uses by
	/// name.
	/// </summary>
	public class StoryBody
	{
		private List<Sheet> _Sheets = new List<Sheet>();
		public List<Sheet> Sheets {
			get { return _Sheets; }
		}

		private Dictionary<int, Speaker> _Speakers = new Dictionary<int, Speaker>();
		public Dictionary<int, Speaker> Speakers {
			get { return _Speakers; }
		}

		private Dictionary<string, Resource> _Resources = new Dictionary<string, Resource>();
		public Dictionary<string, Resource> Resources {
			get { return _Resources; }
		}

		public void AddSheet(Sheet sheet) {
			if (sheet != null) {
				_Sheets.Add(sheet);
			}
		}
	}
}
