/*
 * Mission kinds fever, with, talk and stone, numbered 0 through 3.
 */
using UnityEngine;

namespace Quaritro.Model
{
    public enum MissionType
    {
        fever = 0,
        with = 1,
        talk = 2,
        stone = 3
    }
}
