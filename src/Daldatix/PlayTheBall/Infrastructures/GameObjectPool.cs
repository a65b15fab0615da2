/*
 * Recycles instances of one prefab by parking inactive copies as children of a holder object that
 * survives scene loads. Allocate takes the first parked child, or instantiates a new copy when
 * none is parked, detaches and activates it, then runs the optional onAllocate callback. Release
 * runs onReclaim, deactivates the object and parks it again, or destroys it outright once capacity
 * children are already parked. Dispose destroys the holder and, with it, every parked instance.
 */
using System;
using UnityEngine;

namespace Daldatix.PlayTheBall.Infrastructures
{
    /// <summary>
    /// 指定预制件，可以分配与释放游戏对象实例。
    /// <para>
    /// 如果已经存在已释放的游戏对象，则可以直接复用；否则将会创建该同一预制件的一个新的游戏对象实例。
    /// </para>
    /// </summary>
    public class GameObjectPool : IDisposable
    {
        private Action<GameObject> _onAllocate;
        private Action<GameObject> _onReclaim;
        /// <summary>
        /// Its child count is the number of parked instances; handed-out objects are detached from
        /// it.
        /// </summary>
        private Transform           _gameObjects;           // 已分配的游戏对象实例。

        private bool                _disposed;

        /// <summary>
        /// 当前池中可持有的最大的实例数量。
        /// </summary>
        public int capacity { get; set; } = 30;

        /// <summary>
        /// 获取游戏对象对应的预制件。
        /// </summary>
        public GameObject prefab { get; private set; }

        public GameObjectPool(GameObject prefab, Action<GameObject> onAllocate = null, Action<GameObject> onReclaim = null)
        {
            this.prefab = prefab;
            _onAllocate = onAllocate;
            _onReclaim = onReclaim;
            _gameObjects = new GameObject(string.Format("Pool [{0}]", prefab)).transform;
            UnityEngine.Object.DontDestroyOnLoad(_gameObjects);
        }

        /// <summary>
        /// 创建指定数量的实例。
        /// </summary>
        public void Preallocate(int count)
        {
            // Counting starts at the parked total, so Preallocate(10) with 4 parked creates 6
            // more, and a count at or below that total creates none; capacity does not limit it.
            for (int i = _gameObjects.childCount; i < count; ++i)
            {
                GameObject gobj = GameObject.Instantiate(prefab);
                gobj.SetActive(false);
                gobj.transform.SetParent(_gameObjects, false);
            }
        }

        /// <summary>
        /// 从池中分配一个游戏对象实例。
        /// </summary>
        public GameObject Allocate()
        {
            GameObject gobj = null;

            if (_gameObjects.childCount == 0)
            {
                // A fresh copy keeps the prefab's own active state and is not parented; onAllocate
                // still runs on it.
                gobj = GameObject.Instantiate(prefab);
            }
            else
            {
                gobj = _gameObjects.GetChild(0).gameObject;
                // With worldPositionStays false the local transform is kept, so callers set the
                // position after allocating.
                gobj.transform.SetParent(null, false);
                gobj.SetActive(true);
            }

            _onAllocate?.Invoke(gobj);
            return gobj;
        }

        /// <summary>
        /// 从池中分配一个游戏对象的指定组件。
        /// </summary>
        public TComponent Allocate<TComponent>()
            where TComponent : Component
        {
            GameObject gobj = Allocate();
            // If the component is missing this returns null, but the object has still been taken
            // from the pool.
            return gobj.GetComponent<TComponent>();
        }

        /// <summary>
        /// 释放（回收）指定的游戏对象实例。
        /// </summary>
        public void Release(GameObject gobj)
        {
            // With capacity 30 and 30 parked, the next released object is destroyed, and onReclaim
            // does not run for it.
            if(_gameObjects.childCount >= capacity)
            {
                GameObject.Destroy(gobj);
                return;
            }

            _onReclaim?.Invoke(gobj);

            gobj.SetActive(false);
            gobj.transform.SetParent(_gameObjects, false);
        }

        #region IDisposable implementation

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            // The flag is set first so that repeated Dispose calls or the finalizer do nothing
            // more.
            _disposed = true;

            // Unity's null check is false for a destroyed transform, so a holder destroyed
            // elsewhere is skipped. The finalizer's thread can't call Unity, so only Dispose does.
            if (disposing && _gameObjects)
            {
                GameObject.Destroy(_gameObjects.gameObject);
                _gameObjects = null;
            }
        }
        ~GameObjectPool()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
