/*
 * Keeps reusable instances of one prefab. Free copies wait inactive as children of root, and
 * spawning reactivates one and moves it under the Pooling object's transform. A fresh clone is
 * made only when root holds no free copy. Clone always parks new objects under root first, so
 * "child of root" means "available", and SetSpawned and SetDespawned use the parent to ignore
 * repeated calls. root is assigned by Pooling.AddPool and must exist before any spawn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SYLELIX
{
    [Serializable]
    internal class Pool
    {
        public string key;
        public GameObject prefab;
        public Transform root;
        public int spawned;
        public int despawned;

        public Pool(string key, GameObject obj)
        {
            prefab = obj;
            this.key = key;
        }

        /// <summary>
        /// Scans from the last child, so the most recently parked object is reused first. Spawned
        /// objects are moved out of root, so any inactive child found here is free.
        /// </summary>
        private GameObject despawnedObject
        {
            get
            {
                for (var i = root.childCount - 1; i >= 0; i--)
                {
                    var child = root.GetChild(i).gameObject;
                    if (!child.activeSelf)
                        return child;
                }

                return null;
            }
        }

        public GameObject Spawn()
        {
            var obj = despawnedObject;
            if (obj == null)
                obj = Clone();

            SetSpawned(obj);

            return obj;
        }

        public List<GameObject> Spawn(int count)
        {
            var list = new List<GameObject>();
            for (var i = 0; i < count; i++)
            {
                list.Add(Spawn());
            }

            return list;
        }

        public T Spawn<T>() where T : Component
        {
            return Spawn().GetComponent<T>();
        }

        public List<T> Spawn<T>(int count) where T : Component
        {
            var list = new List<T>();
            for (var i = 0; i < count; i++)
            {
                list.Add(Spawn<T>());
            }

            return list;
        }

        /// <summary>
        /// An object already under root returns early, so despawning it twice leaves the counters
        /// alone. spawned never drops below zero, and despawned mirrors root's child count.
        /// </summary>
        private void SetDespawned(GameObject obj)
        {
            if (obj.transform.parent == root)
                return; // skip

            obj.SetActive(false);
            obj.transform.SetParent(root);

            if (spawned > 0)
                spawned--;
            despawned = root.childCount;
        }

        /// <summary>
        /// Only objects currently parked in root are activated; after the move, despawned again
        /// equals the number still waiting.
        /// </summary>
        private void SetSpawned(GameObject obj)
        {
            if (obj.transform.parent != root)
                return; // skip

            obj.SetActive(true);
            obj.transform.SetParent(Pooling.Instance.transform);

            spawned++;
            despawned = root.childCount;
        }

        public void Despawn(GameObject obj)
        {
            SetDespawned(obj);
        }

        /// <summary>
        /// Copies lose the "(Clone)" suffix so they keep the prefab's name, which Pooling uses as
        /// the pool key. Each copy is registered to this pool and parked inactive under root before
        /// it is returned.
        /// </summary>
        public GameObject Clone()
        {
            var cloned_obj = MonoBehaviour.Instantiate(prefab);
            cloned_obj.name = cloned_obj.name.Replace("(Clone)", string.Empty);
            cloned_obj.SetActive(true);

            Pooling.Instance.Register(cloned_obj, this);

            spawned++;
            SetDespawned(cloned_obj);

            return cloned_obj;
        }

        public List<GameObject> Clone(int count)
        {
            var list = new List<GameObject>();
            for (var i = 0; i < count; i++)
                list.Add(Clone().gameObject);

            return list;
        }

        public List<T> Clone<T>(int count) where T : Component
        {
            var list = new List<T>();
            for (var i = 0; i < count; i++)
                list.Add(Clone().GetComponent<T>());

            return list;
        }

    }
}
