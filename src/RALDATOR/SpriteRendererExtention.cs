/*
 * Extensions that build a sprite from a runtime Texture2D and assign it to a SpriteRenderer, using
 * a centred pivot by default; a null texture clears the sprite.
 */
using UnityEngine;

namespace RALDATOR
{
    public static class SpriteRendererExtention
    {
        static readonly Vector2 PIVOT_CENTER = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// 指定したテクスチャにSetする
        /// ※Sprite直入れはimportの設定で解決できるので、UnityのAssetとして管理できないようなテクスチャをSetする時に使ってください
        /// </summary>
        public static void SetTexture(this SpriteRenderer spriteRenderer, Texture2D texture)
        {
            SetTexture(spriteRenderer, texture, PIVOT_CENTER);
        }

        /// <summary>
        /// 指定したテクスチャにSetする +Pivotを設定できるバリエーション
        /// ※Sprite直入れはimportの設定で解決できるので、UnityのAssetとして管理できないようなテクスチャをSetする時に使ってください
        /// </summary>
        public static void SetTexture(this SpriteRenderer spriteRenderer, Texture2D texture, Vector2 pivot)
        {
            if (texture == null)
            {
                spriteRenderer.sprite = null;
                return;
            }

            Rect rect = new Rect(0, 0, texture.width, texture.height);
            // The sprite covers the whole texture at 100 pixels per unit with a full-rectangle
            // mesh, so a 200x100 texture is 2 by 1 units; each call creates a new Sprite.
            spriteRenderer.sprite = Sprite.Create(texture, rect, pivot, 100.0f, 0, SpriteMeshType.FullRect);
        }
    }
}
