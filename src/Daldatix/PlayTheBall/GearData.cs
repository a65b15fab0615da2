/*
 * One gear entry in map JSON: factory id, local position and yaw in degrees.
 */
using System;
using UnityEngine;

namespace Daldatix.PlayTheBall
{
    [Serializable]
    public struct GearData
    {
        public int id;
        public Vector3 pos;
        public float rot;
    }
}
