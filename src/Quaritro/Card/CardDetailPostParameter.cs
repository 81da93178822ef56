/*
 * Holds only a card number, fixed at construction and read-only afterwards.
 */
using UnityEngine;

namespace Quaritro.Card
{
    public class CardDetailPostParameter
    {
        public CardDetailPostParameter(int cardNumber)
        {
            card_number = cardNumber;
        }

        public int card_number { get; private set; }
    }
}
