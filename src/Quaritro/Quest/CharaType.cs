/*
 * Whether a quest character comes from a card (0) or is an NPC (1).
 */
using UnityEngine;

namespace Quaritro.Quest
{
    public enum CharaType
    {
        card = 0,
        npc = 1
    }
}
