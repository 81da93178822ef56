/*
 * Holds a card id and an evolved flag as a load key. ToString yields "_" + id, or "_evolve_" + id
 * when evolved, for example id 12 evolved gives "_evolve_12".
 */
using System;
using Object = UnityEngine.Object;

namespace RALDATOR.ResourceLoader{
    public struct _CardLoadInfo{
        public int id;
        public bool evolve;

        /// <param name="id">card_id</param>
        public _CardLoadInfo(int id, bool evolve){
            this.id = id;
            this.evolve = evolve;
        }

        public override string ToString(){
            return (evolve ? "_evolve_" : "_") + id;
        }
    }
}
