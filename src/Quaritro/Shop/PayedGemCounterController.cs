/*
 * Shows the paid gem count in a text label, rewriting it every frame with n0 grouping, so 12345
 * shows as 12,345.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quaritro.Shop
{
    /// <summary>
    /// 所持ジェムの数を表示するのみのコントローラ
    /// </summary>
    public class PayedGemCounterController : MonoBehaviour
    {
        [SerializeField] private Text _gemCountText;

        private void Update()
        {
            _gemCountText.text = string.Format("{0:n0}", ItemManager.payed_gem_count);
        }
    }
}
