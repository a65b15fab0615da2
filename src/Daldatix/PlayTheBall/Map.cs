/*
 * Result of building a level: the root transform of the spawned gears, the birth point,
 * destinations, crystals, camera distance and the bought hint path.
 */
using UnityEngine;
using System.Collections.Generic;
using Daldatix.PlayTheBall.Gears;

namespace Daldatix.PlayTheBall
{
    public class Map
    {
        public Transform root;
        public BirthPoint birthPoint;
        public List<Destination> destinations;
        public List<Crystal> crystals;
        public float cameraDistance;

        public List<Vector3> tipPath;
    }
}
