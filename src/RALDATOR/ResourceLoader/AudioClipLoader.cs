/*
 * Defines three shared audio loaders, for background music, sound effects and voice, each keyed by
 * a string name and expecting MPEG audio. Each loader is built from four lambdas that map a name
 * to a download URL template, a local save path template, a Resources path and a validity check,
 * followed by a count and the Unity audio type, in the same order as the TypeResourceLoaderBase
 * constructor parameters.
 */
namespace RALDATOR.ResourceLoader
{
    public static class AudioClipLoader
    {
        public static TypeAudioClipLoader< string > BGM =
                new TypeAudioClipLoader< string >(
                        ( name ) =>
                        {
                            return ResourcePathResolver.GetDownloadURL( "/appli/audio/bgm/{0}.mp3", name );
                        },
                        ( name ) =>
                        {
                            return ResourcePathResolver.GetLocalFilePath( "/audio/bgm/{0}.mp3", name );
                        },
                        ( name ) =>
                        {
                            // BGM and SE both build "audio/{name}" with no bgm or se folder, so a
                            // BGM and an SE with the same name resolve to the same Resources path;
                            // for example "title" gives "audio/title".
                            return string.Format( "audio/{0}", name );
                        },
                        ( name ) =>
                        {
                            // A null or empty name fails this check.
                            return !string.IsNullOrEmpty( name );
                        },
                        2,
                        UnityEngine.AudioType.MPEG );

        /// <summary>
        /// SE passes 10 where BGM passes 2. Each loader is a public static field, so every caller
        /// that uses one of them shares that single instance.
        /// </summary>
        public static TypeAudioClipLoader< string > SE =
                new TypeAudioClipLoader< string >(
                        ( name ) =>
                        {
                            return ResourcePathResolver.GetDownloadURL( "/appli/audio/se/{0}.mp3", name );
                        },
                        ( name ) =>
                        {
                            return ResourcePathResolver.GetLocalFilePath( "/audio/se/{0}.mp3", name );
                        },
                        ( name ) =>
                        {
                            return string.Format( "audio/{0}", name );
                        },
                        ( path ) =>
                        {
                            return !string.IsNullOrEmpty( path );
                        },
                        10,
                        UnityEngine.AudioType.MPEG );

        public static TypeAudioClipLoader<string> Voice =
                new TypeAudioClipLoader<string>(
                        (name) =>
                        {
                            return ResourcePathResolver.GetDownloadURL("/appli/audio/voice/{0}.mp3", name);
                        },
                        (name) =>
                        {
                            return ResourcePathResolver.GetLocalFilePath("/audio/voice/{0}.mp3", name);
                        },
                        (name) =>
                        {
                            // Unlike BGM and SE, Voice keeps its own subfolder in the Resources
                            // path; for example "v01" becomes "audio/voice/v01".
                            return string.Format("audio/voice/{0}", name);
                        },
                        (name) =>
                        {
                            return !string.IsNullOrEmpty(name);
                        },
                        10,
                        UnityEngine.AudioType.MPEG);
    }
}
