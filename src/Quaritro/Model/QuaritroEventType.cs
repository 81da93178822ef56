/*
 * Event kinds numbered implicitly from main (0) through revival (5).
 */
using UnityEngine;

namespace Quaritro.Model
{
    public enum QuaritroEventType
    {
        main = 0,
        fes,
        gacha,
        events,
        limited,
        revival,

    }
}
