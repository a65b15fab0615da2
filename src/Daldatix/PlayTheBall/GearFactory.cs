/*
 * Holds a fixed table from numeric gear IDs to prefabs loaded from the Resources folder
 * GearPrefabs, shared through one static instance. Load fills the table and must run before
 * Create. Create looks up an ID and returns a new instance of its prefab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Daldatix.PlayTheBall
{
    /// <summary>
    /// 表示一个装置工厂。
    /// </summary>
    public class GearFactory
    {
        /// <summary>
        /// 获取当前实例。
        /// </summary>
        public static readonly GearFactory instance = new GearFactory();

        /// <summary>
        /// Filled by Load. Registering an ID again replaces its prefab.
        /// </summary>
        private Dictionary<int, GameObject> _prefabs = new Dictionary<int, GameObject>();

        /// <summary>
        /// 获取装置预制体组成的集合。（装置 ID => 装置预制体）
        /// </summary>
        public IReadOnlyDictionary<int, GameObject> prefabs => _prefabs;

        /// <summary>
        /// 加载所有装置的预制体。
        /// </summary>
        public void Load()
        {
            // Changing an existing pairing changes what Create returns for that ID. The next
            // unused number is 24.
            Register(0, "BirthPoint");
            Register(1, "Destination");
            Register(2, "SphereGenerator");
            Register(3, "Crystal");
            Register(4, "Rebounder_Cubic");
            Register(5, "SimpleCylinder_Black");
            Register(6, "Emitter");
            Register(7, "Redirector");
            Register(8, "Duplicator");
            Register(9, "Stopper");
            Register(10, "DirectionalAccelerator");
            Register(11, "SlotMachine");
            Register(12, "Domino");
            Register(13, "Dominos_2m");
            Register(14, "Dominos_4m");
            Register(15, "Portal_Blue");
            Register(16, "Portal_Green");
            Register(17, "Portal_Red");
            Register(18, "SimpleCube_Black");
            Register(19, "SimpleCube_Blue");
            Register(20, "SimpleCube_Green");
            Register(21, "Accelerator");
            Register(22, "Portal_Purple");
            Register(23, "Portal_Gray");
        }

        /// <summary>
        /// 根据给定 ID 创建实例。
        /// </summary>
        /// <param name="id">装置的 ID。</param>
        /// <returns>激活状态的实例。</returns>
        public GameObject Create(int id)
        {
            GameObject prefab;
            // IDs that were never registered, including every ID before Load runs, throw with the
            // ID in the message.
            if (!_prefabs.TryGetValue(id, out prefab))
                throw new Exception($"Invalid gear ID [{id}].");
            return UnityEngine.Object.Instantiate(prefab);
        }

        private void Register(int id, string prefabName)
        {
            // Resources.Load returns null when no prefab exists at the path. The null is still
            // stored, so the failure shows up only when Create instantiates it.
            _prefabs[id] = Resources.Load<GameObject>("GearPrefabs/" + prefabName);
        }
    }
}
