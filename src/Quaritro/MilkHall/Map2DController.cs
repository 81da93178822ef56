/*
 * Groups the spots and background images of one map. Both image methods call InitIfNeeded first,
 * so the image list is collected even if they run before Init. Images are found on inactive
 * children as well, so a hidden map can still queue downloads.
 */
using UnityEngine;
using RALDATOR;
using RALDATOR.ResourceLoader;
using Quaritro.MilkHall;

namespace Quaritro.MilkHall
{
    public class Map2DController : MonoBehaviourWithInit
    {
        [SerializeField] private CharaSpot[] _spots;

        private MilkHallMapImage[] _mapImages;

        public CharaSpot[] spots { get { return _spots; } }

        protected override void Init()
        {
            _mapImages = GetComponentsInChildren<MilkHallMapImage>(true);

        }

        public void RegisterDownloadInfo(int milkHallId)
        {
            InitIfNeeded();

            foreach (var image in _mapImages)
            {
                // Only queues each image's file for this hall id. DrawImages does the drawing.
                TextureLoader.Default.RegisterDownloadInfo(image.GetFilePath(milkHallId), ResourceDownloader.QueueType.Default);
            }
        }

        public void DrawImages(int milkHallId)
        {
            InitIfNeeded();

            foreach (var image in _mapImages)
            {
                image.DrawImage(milkHallId);
            }
        }
    }
}
