/*
 * Master record of an id, a name, and start and end DateTime values.
 */
using UnityEngine;
using System;

namespace Quaritro.MilkHall
{
    public class MilkHallMasterData
    {
        public int m_hakoniwa_id;
        public string hakoniwa_name;
        public DateTime start_date;
        public DateTime end_date;
    }
}
