/*
 * Helpers for the gacha play scene that decide SSR-level handling and build character name image
 * paths.
 */
using Quaritro.Model;
using Quaritro.Tutorial;
using UnityEngine;

namespace Quaritro.Card.Gacha
{
    public static class GachaPlaySceneUtil
    {

        /// <summary>
        /// For charaId 12 with SSR, this gives charaname_12_ssr.png. Lower rarities give
        /// charaname_12.png.
        /// </summary>
        public static string GetCharaNameImagePath(int charaId, CardRarity rarity)
        {
            if (IsSSROrHigher(rarity))
            {
                return string.Format("/chara/chara_list/name/charaname_{0}_ssr.png", charaId);
            }
            return string.Format("/chara/chara_list/name/charaname_{0}.png", charaId);
        }

        /// <summary>
        /// Depends on CardRarity's enum order, so any rarity declared after SSR also counts.
        /// </summary>
        public static bool IsSSROrHigher(CardRarity rarity)
        {
            return rarity >= CardRarity.SSR;
        }
    }
}
