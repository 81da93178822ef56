/*
 * Draws one character ID as a square thumbnail, loading or downloading the texture when needed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;

namespace Quaritro.Battle
{
    /// <summary>
    /// キャラサムネリスト個体
    /// </summary>
    public class CharaThumbListerCell : ItemListerCell<int>
    {
        [SerializeField]
        private RawImage imgThumb;
        
        protected override IEnumerator DrawData(int charaId)
        {
	        // The texture is set in the callback whenever loading finishes, which can be after
	        // this coroutine has already ended.
	        TextureLoader.CharaThumb.LoadOrDownload(new CharaLoadInfo(charaId, CharaImageType.thumb_square),
		        (Texture2D texture) => {
			        imgThumb.texture = texture;
		        });
	        yield break;
        }
    }
}
