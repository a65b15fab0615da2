/*
 * Turns map JSON into spawned gear objects under a new "Map" root. GearFactory creates each
 * GearData from its id; the object is then placed at its local position, turned about Y and passed
 * to any per-id loader. Load also sorts each gear into the Map's birth point, destinations and
 * crystals, while LoadRaw returns only the root. Create rebuilds a Map from an existing hierarchy.
 * An optional handler receives each gear's data and object right after it is set up.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Daldatix.PlayTheBall.Gears;

namespace Daldatix.PlayTheBall
{
    public class MapLoader
    {
        public static readonly MapLoader instance = new MapLoader();

        /// <summary>
        /// Per-gear-id setup that runs after placement; an id with no entry gets none.
        /// </summary>
        private Dictionary<int, Action<GearData, GameObject>> _gearLoaders = new Dictionary<int, Action<GearData, GameObject>>();

        private MapLoader() { }
        
        /// <summary>
        /// The path is relative to a Resources folder.
        /// </summary>
        public Map LoadFrom(string path, Action<GearData, GameObject> handler = null)
        {
            var asset = Resources.Load<TextAsset>(path);
            return Load(asset.text, handler);
        }
        
        public Map Load(string content, Action<GearData, GameObject> handler = null)
        {
            var data = JsonUtility.FromJson<MapData>(content);
            var root = new GameObject("Map").transform;
            // tipPath is taken straight from the JSON, and cameraDistance from cameraDis.
            var map = new Map
            {
                root = root,
                destinations = new List<Gears.Destination>(),
                crystals = new List<Gears.Crystal>(),
                cameraDistance = data.cameraDis,
                tipPath = data.tipPath,
            };
            if (handler != null)
            {
                foreach (var gear in data.gears)
                {
                    var obj = LoadGear(ref map, gear);
                    handler.Invoke(gear, obj);
                }
            }
            else
            {
                foreach (var gear in data.gears)
                {
                    LoadGear(ref map, gear);
                }
            }
            
            return map;
        }

        public Transform LoadRaw(string content, Action<GearData, GameObject> handler = null)
        {
            var data = JsonUtility.FromJson<MapData>(content);
            var root = new GameObject("Map").transform;
            if (handler != null)
            {
                foreach (var gear in data.gears)
                {
                    var obj = RawLoadGear(root, gear);
                    handler.Invoke(gear, obj);
                }
            }
            else
            {
                foreach (var gear in data.gears)
                {
                    RawLoadGear(root, gear);
                }
            }

            return root;
        }

        /// <summary>
        /// Gathers gears from the direct children of mapRoot only, first cloning the hierarchy
        /// unless instantiate is false. The camera distance comes from the main camera's
        /// orthographic size, and tipPath stays null.
        /// </summary>
        public Map Create(Transform mapRoot, bool instantiate = true)
        {
            var map = new Map()
            {
                root = instantiate ? UnityEngine.Object.Instantiate(mapRoot) : mapRoot,
                destinations = new List<Gears.Destination>(),
                crystals = new List<Gears.Crystal>(),
                cameraDistance = Camera.main.orthographicSize,
            };

            foreach (Transform child in map.root)
            {
                AddGearToMap(ref map, child.gameObject);
            }

            return map;
        }

        GameObject RawLoadGear(Transform mapRoot, GearData data)
        {
            var gear = GearFactory.instance.Create(data.id);
            gear.transform.parent = mapRoot;
            gear.transform.localPosition = data.pos;
            // rot is the yaw in degrees; the JSON stores no pitch or roll.
            gear.transform.localEulerAngles = new Vector3(0.0f, data.rot, 0.0f);

            if (_gearLoaders.TryGetValue(data.id, out var loader))
            {
                loader(data, gear);
            }

            return gear;
        }

        GameObject LoadGear(ref Map map, GearData data)
        {
            var gear = RawLoadGear(map.root, data);
            AddGearToMap(ref map, gear);
            return gear;
        }

        /// <summary>
        /// Returns false for objects with no IGear component; they stay under the root but are not
        /// listed. Only the first BirthPoint found is kept.
        /// </summary>
        bool AddGearToMap(ref Map map, GameObject gear)
        {
            var comp = gear.GetComponent<IGear>();
            if (comp == null) return false;

            if (map.birthPoint == null && comp is BirthPoint birthPoint)
            {
                map.birthPoint = birthPoint;
            }
            else if (comp is Destination destination)
            {
                map.destinations.Add(destination);
            }
            else if (comp is Crystal crystal)
            {
                map.crystals.Add(crystal);
            }

            return true;
        }
    }
}
