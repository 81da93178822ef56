/*
 * Maps a card colour to the matching status and sort types: red is power, green is tech and blue
 * is speed. An unknown colour makes ToCardStatusType throw, while ToOrderByType logs an error and
 * returns Rarity.
 */
using System;
using Quaritro.CardList;
using UnityEngine;

namespace Quaritro.Card
{
    public static class CardTypeExtension
    {
        public static CardStatusType ToCardStatusType(this CardType cardType)
        {
            switch (cardType)
            {
                case CardType.red:
                    return CardStatusType.power;
                case CardType.green:
                    return CardStatusType.tech;
                case CardType.blue:
                    return CardStatusType.speed;
                default:
                    // Any value outside the three colours, including a cast integer, ends here.
                    throw new Exception("無効なCardTypeです: " + cardType);
            }
        }

        public static OrderByType ToOrderByType(this CardType cardType)
        {
            switch (cardType)
            {
                case CardType.red:
                    return OrderByType.Power;
                case CardType.green:
                    return OrderByType.Tech;
                case CardType.blue:
                    return OrderByType.Speed;
                default:
                    // This logs the error and keeps running, sorting by rarity.
                    Debug.LogError("無効なCardTypeです: " + cardType);
                    return OrderByType.Rarity;
            }
        }
    }
}
