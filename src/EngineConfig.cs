/// <summary>
/// Holds fixed engine settings and case-sensitive file-extension tests. The image, sound and movie
/// tests need an exact match with a leading dot, so "PNG" or "png" returns false. The bytes, XML
/// and JSON tests also accept any string ending in the extension, such as "data/map.xml".
/// </summary>
public static class EngineConfig
{
	/// <summary>
	/// 15000 milliseconds is 15 seconds.
	/// </summary>
	public const int TIMEOUT_MSEC = 15000;

	public const string EXT_IMAGE_PNG = ".png";
	public const string EXT_IMAGE_JPG = ".jpg";
	public const string EXT_IMAGE_JPEG = ".jpeg";

	public const string EXT_SOUND_MP3 = ".mp3";
	/// <summary>
	/// The undotted form does not satisfy IsSoundExtension, which compares against the dotted form.
	/// </summary>
	public const string SOUND_MP3 = "mp3";

	public const string EXT_MOVIE_MP4 = ".mp4";
	public const string MOVIE_MP4 = "mp4";

	public const string EXT_FILE_BYTES = ".bytes";
	public const string EXT_FILE_XML = ".xml";
	public const string EXT_FILE_JSON = ".json";

	public static bool IsDebug()
	{
		return false;
	}

	public static bool IsImageExtension(string ext)
	{
		switch (ext)
		{
			case EXT_IMAGE_PNG:
			case EXT_IMAGE_JPG:
			case EXT_IMAGE_JPEG:
				return true;
		}
		return false;
	}

	public static bool IsSoundExtension(string ext)
	{
		switch(ext)
		{
		case EXT_SOUND_MP3:
			return true;
		}
		return false;
	}

	public static bool IsMovieExtension(string ext)
	{
		switch(ext)
		{
		case EXT_MOVIE_MP4:
			return true;
		}
		return false;
	}

	public static bool IsFileBytes(string ext)
	{
		// The Equals test is already covered by EndsWith, since a string ends with itself.
		if (EngineConfig.EXT_FILE_BYTES.Equals(ext) || ext.EndsWith(EngineConfig.EXT_FILE_BYTES))
		{
			return true;
		}
		return false;
	}

	public static bool IsFileXML(string ext)
	{
		if (EngineConfig.EXT_FILE_XML.Equals(ext) || ext.EndsWith(EngineConfig.EXT_FILE_XML))
		{
			return true;
		}
		return false;
	}

	public static bool IsFileJSON(string ext)
	{
		if (EngineConfig.EXT_FILE_JSON.Equals(ext) || ext.EndsWith(EngineConfig.EXT_FILE_JSON))
		{
			return true;
		}
		return false;
	}

}
