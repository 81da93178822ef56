/*
 * Formats a serialized pattern with an id into a path under milkhall/, then has TextureLoader load
 * it into this object's SpriteRenderer.
 */
using UnityEngine;
using RALDATOR.ResourceLoader;

namespace Quaritro.MilkHall
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class MilkHallMapImage : MonoBehaviour
    {
        [SerializeField] private string _fileNameFormat;

        public string GetFilePath(int milkHallId)
        {
            // Example: the pattern map_{0} with id 3 gives milkhall/map_3.
            return "milkhall/" + string.Format(_fileNameFormat, milkHallId);
        }

        public void DrawImage(int milkHallId)
        {
            var component = GetComponent<SpriteRenderer>();
            TextureLoader.Default.Load(GetFilePath(milkHallId), component);
        }
    }
}
