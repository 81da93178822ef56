using UnityEngine;

namespace ScriptEngine
{
	/// <summary>
	/// The engine's log: setting Info or Error writes the message to the Unity log and keeps it
	/// as the last one.
	/// </summary>
	public class Log
	{
		private static Log _Instance;

		public static Log Singleton() {
			if (_Instance == null) {
				_Instance = new Log();
			}
			return _Instance;
		}

		private string _Info;
		public string Info {
			get { return _Info; }
			set {
				_Info = value;
				Debug.Log(value);
			}
		}

		private string _Error;
		public string Error {
			get { return _Error; }
			set {
				_Error = value;
				Debug.LogError(value);
			}
		}
	}
}
