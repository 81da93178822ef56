/*
 * Carousel cell that loads its tutorial image by file name from the tutorial body path. The draw
 * coroutine ends at once while the texture arrives through a callback, and a null texture leaves
 * the previous image in place.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.Tutorial
{
	public class TutorialPopupCell : ItemListerCell<TutorialPopupData>
	{
		[SerializeField]
		private RawImage _popupImage;

		protected override IEnumerator DrawData(TutorialPopupData data)
		{
			if (_popupImage != null)
			{
				TextureLoader.Default.LoadOrDownload(string.Format("/tutorial/body/{0}", data.ImageFileName), texture =>
				{
					if(texture != null)
					{
						_popupImage.texture = texture;
					}
				});
			}

			yield break;
		}
	}
}
