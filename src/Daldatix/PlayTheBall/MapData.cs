/*
 * Shape of a map's JSON as read by MapLoader: camera distance, gear list and hint path.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Daldatix.PlayTheBall
{
    [Serializable]
    public struct MapData
    {
        public float cameraDis;
        public List<GearData> gears;
        public List<Vector3> tipPath;
    }
}
