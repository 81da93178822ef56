/*
 * Specializes the generic loader for Texture2D. Saved files are read as bytes and decoded into
 * textures, and downloads go through a texture download helper that also receives the save path.
 * Every newly loaded texture is set to clamp wrapping with anisotropic level 1. Convenience
 * overloads load straight into a RawImage or SpriteRenderer, either synchronously or through the
 * base LoadOrDownload, which tries the cache, saved file and Resources before downloading.
 */
using SolteDor;
using System;
using UnityEngine;
using SolteDor.Core;
using System.Collections;
using UnityEngine.UI;

namespace RALDATOR.ResourceLoader
{
    public class TypeTextureLoader< ID > : TypeResourceLoaderBase< ID, UnityEngine.Texture2D >
    {
        public TypeTextureLoader( Func< ID, string > getDownloadURLFunc,
                                  Func< ID, string > getSavePathFunc,
                                  Func< ID, string > getResourcesPathFunc,
                                  Func< ID, bool > validateIdFunc = null,
                                  int cacheSize = 0,
                                  Func< ID, string > getDefaultResourcesPathFunc = null )
            : base(
              getDownloadURLFunc,
              getSavePathFunc,
              getResourcesPathFunc,
              validateIdFunc,
              cacheSize,
              getDefaultResourcesPathFunc )
        { }

        public void Load( ID id, RawImage target )
        {
            if ( target == null )
            {
                return;
            }

            // Whatever Load returns is assigned as is, including null or the fallback texture.
            target.texture = Load( id );
        }

        public void Load( ID id, SpriteRenderer target )
        {
            if ( target == null )
            {
                return;
            }

            target.SetTexture( Load( id ) );
        }

        public void Load( ID id, SpriteRenderer target, Vector2 pivot )
        {
            if ( target == null )
            {
                return;
            }

            target.SetTexture( Load( id ), pivot );
        }

        public void LoadOrDownload( ID id, RawImage target, Action completeCallback = null )
        {
            // A null target skips loading entirely but still runs completeCallback, so a caller
            // waiting on it is notified.
            if ( target == null )
            {
                if ( completeCallback != null )
                {
                    completeCallback();
                }
                return;
            }

            base.LoadOrDownload( id, 
                                 ( Texture2D tex ) =>
                                 {
                                     // The target is checked again because a Unity object
                                     // destroyed while the load was pending compares equal to
                                     // null. completeCallback runs either way.
                                     if ( target != null )
                                     {
                                         target.texture = tex;
                                     }

                                     if ( completeCallback != null )
                                     {
                                         completeCallback();
                                     }
                                 } );
        }

        public void LoadOrDownload( ID id, SpriteRenderer target, Action completeCallback = null )
        {
            if ( target == null )
            {
                if ( completeCallback != null )
                {
                    completeCallback();
                }
                return;
            }

            base.LoadOrDownload( id,
                                 ( Texture2D tex ) =>
                                 {
                                     if ( target != null )
                                     {
                                         target.SetTexture( tex );
                                     }

                                     if ( completeCallback != null )
                                     {
                                         completeCallback();
                                     }
                                 } );
        }

        public virtual void LoadOrDownload( ID id, SpriteRenderer target, Vector2 pivot, Action completeCallback = null )
        {
            if ( target == null )
            {
                if ( completeCallback != null )
                {
                    completeCallback();
                }
                return;
            }

            base.LoadOrDownload( id,
                                 ( Texture2D tex ) =>
                                 {
                                     if ( target != null )
                                     {
                                         target.SetTexture( tex, pivot );
                                     }

                                     if ( completeCallback != null )
                                     {
                                         completeCallback();
                                     }
                                 } );
        }

        protected override bool ReadFromLocalFileSupported()
        {
            // Returning true enables both the synchronous and asynchronous file steps in the base
            // loader.
            return true;
        }

        protected override Texture2D ReadFromLocalFile( string path )
        {
            byte[] bytes = VCLocalFileAccess.Read( path );
            return CreateTextureFromBytes( bytes );
        }

        protected override bool ReadFromLocalFileAsyncSupported()
        {
            return true;
        }

        protected override IEnumerator ReadFromLocalFileAsync( string path, Action<Texture2D> callback )
        {
            var iter = VCLocalFileAccess.ReadAsync( path );
            // Advances the reader's enumerator by hand, one frame per step, then treats the last
            // value it yielded as the file's bytes.
            while ( iter.MoveNext() )
            {
                yield return null;
            }

            byte[] bytes = iter.Current;
            if ( callback != null )
            {
                callback( CreateTextureFromBytes( bytes ) );
            }
        }

        protected override IEnumerator DownloadAndGetResource( string url, string savePath, Action<Texture2D> callback )
        {
            // テクスチャダウンロード
            System.Collections.IEnumerator process = VCDownloadUtility.StartDownloadTexture2D( url, savePath, ( progressInfo, texture ) =>
            {
                VCDownloadResult result = progressInfo.GetResult();
                // The lambda can be called while the download is still running. A None result
                // means it is still in progress and is ignored, Success passes the texture on, and
                // any other result reports null.
                switch ( result )
                {
                    case VCDownloadResult.Success:
                        if ( callback != null )
                        {
                            callback( texture );
                        }
                        break;

                    case VCDownloadResult.None:
                        //ダウンロード中
                        break;

                    default:
                        //失敗
                        if ( callback != null )
                        {
                            callback( null );
                        }
                        break;
                }
            } );

            // Advances the download enumerator one frame per step until it finishes.
            while ( process.MoveNext() )
            {
                yield return null;
            }
        }

        protected override void InitializeResource( Texture2D resource )
        {
            // Clamp wrapping stops pixels from the opposite edge bleeding in when the texture is
            // sampled at its borders.
            resource.wrapMode = TextureWrapMode.Clamp;
            resource.anisoLevel = 1;
        }

        protected virtual Texture2D CreateTextureFromBytes( byte[] bytes )
        {
            // Null or empty data fails before any texture is created.
            if ( bytes == null || bytes.Length == 0 )
            {
                Debug.LogError( "Byte array is null or empty." );
                return null;
            }

            // The 0x0 size is only a starting value, since LoadImage resizes the texture to match
            // the decoded image.
            var texture = new Texture2D( 0, 0, TextureFormat.ARGB32, false );

            // Passing true as the second argument marks the texture non-readable, which frees its
            // CPU-side copy after upload.
            bool loadSucceeded = texture.LoadImage( bytes, true );
            if ( loadSucceeded )
            {
                return texture;
            }
            else
            {
                Debug.LogError( "Create texture from bytes failed." );
                // The failed texture is destroyed here because the method returns null, so no
                // caller receives it.
                UnityEngine.Object.Destroy( texture );
                return null;
            }
        }
    }
}
