using UnityEngine;
using UnityEngine.UI;

namespace RALDATOR.UI
{
    /// <summary>
    ///   <para>Padding information.</para>
    /// </summary>
    [System.Serializable]
    public struct Padding
    {
        /// <summary>
        ///   <para>Top padding in pixels.</para>
        /// </summary>
        public float top;

        /// <summary>
        ///   <para>Bottom padding in pixels.</para>
        /// </summary>
        public float bottom;

        /// <summary>
        ///   <para>Left padding in pixels.</para>
        /// </summary>
        public float left;

        /// <summary>
        ///   <para>Right padding in pixels.</para>
        /// </summary>
        public float right;

        public Padding(float top, float bottom, float left, float right)
        {
            this.top = top;
            this.bottom = bottom;
            this.left = left;
            this.right = right;
        }

        /// <summary>
        /// This returns a new value each time; the order is top, bottom, left, right, not the
        /// left-first order some other padding types use.
        /// </summary>
        public static Padding zero
        {
            get
            {
                return new Padding(0, 0, 0, 0);
            }
        }
    }
}
