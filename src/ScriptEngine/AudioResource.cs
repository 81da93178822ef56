/*
 * Saves audio bytes and loads them back as AudioClips through the DownloadClient singleton.
 * SetConfig must run before Save or Load. Until then the client is null, so both calls fail into
 * their catch blocks, which log the error; Load then returns null.
 */
using System;
using System.IO;
using UnityEngine;

namespace ScriptEngine
{
	public class AudioResource
	{
		private DownloadClient _Client;
		private WWW _Www;
		
		public AudioResource() {
		}

		/// <summary>
		/// The config argument is not read; the call only fetches the client.
		/// </summary>
		public void SetConfig(Config config) {
			_Client = DownloadClient.Singleton();
		}

		public void Save(string name, byte[] bytes) {
			try {
				_Client.Save(name, bytes);
			} catch(Exception e) {
				Log.Singleton().Error = "AudioDownload.Save(): err=" + e.Message + " stack=" + e.StackTrace;
			}
		}

		public AudioClip Load(string name) {
			try {
				// Only one WWW is kept, so the request from the previous Load is disposed before a
				// new one starts.
				if (_Www != null) {
					_Www.Dispose();
				}
				string path = _Client.GetPath(name);
				if (!File.Exists(path)) {
					return null;
				}
				// The local path is turned into an escaped file URL so WWW can read it.
				// GetAudioClip(false) asks for a non-3D clip.
				string header = "file://";
				string escaped = Uri.EscapeUriString(header + path);
				_Www   = new WWW(escaped);
				return _Www.GetAudioClip(false);
			} catch(Exception e) {
				Log.Singleton().Error = "AudioDownload.Load(): name=" + name + " err=" + e.Message + " stack=" + e.StackTrace;
				return null;
			}
		}

	}
	
}
