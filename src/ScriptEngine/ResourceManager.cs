using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace ScriptEngine
{
	/// <summary>
	/// Finds the story's files by name in the places registered with AddResource (local
	/// directories), in the order they were added.
	/// </summary>
	public class ResourceManager
	{
		/// <summary>
		/// A local directory; Dir ends with a slash, so a file's path is Dir + name.
		/// </summary>
		public class StandardDirectory
		{
			public string Dir {get; private set;}

			public StandardDirectory(string dir) {
				Dir = dir;
			}
		}

		private List<object> _Resources = new List<object>();

		public void AddResource(StandardDirectory resource) {
			if (resource != null) {
				_Resources.Add(resource);
			}
		}

		public IEnumerable<T> FindResource<T>() {
			return _Resources.OfType<T>().ToList();
		}

		/// <summary>
		/// The path of the first registered place holding the file, or null.
		/// </summary>
		public string FindPath(string name) {
			if (string.IsNullOrEmpty(name)) {
				return null;
			}
			foreach (StandardDirectory dir in FindResource<StandardDirectory>()) {
				string path = dir.Dir + name;
				if (File.Exists(path)) {
					return path;
				}
			}
			return null;
		}

		public byte[] LoadBytes(string name) {
			string path = FindPath(name);
			if (path == null) {
				return null;
			}
			try {
				return File.ReadAllBytes(path);
			} catch (Exception e) {
				Log.Singleton().Error = "ResourceManager.LoadBytes(): name=" + name + " err=" + e.Message;
				return null;
			}
		}

		public string LoadText(string name) {
			byte[] bytes = LoadBytes(name);
			return bytes == null ? null : System.Text.Encoding.UTF8.GetString(bytes);
		}

		public Texture2D LoadTexture(string name) {
			byte[] bytes = LoadBytes(name);
			if (bytes == null) {
				return null;
			}
			Texture2D texture = new Texture2D(2, 2);
			texture.LoadImage(bytes);
			texture.name = Path.GetFileNameWithoutExtension(name);
			return texture;
		}

		/// <summary>
		/// A local file path as a URL that WWW can read.
		/// </summary>
		public static string LocalizePath(string path) {
			if (path.StartsWith("file://")) {
				return path;
			}
			return "file://" + path;
		}
	}
}
