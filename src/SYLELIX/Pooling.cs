/*
 * Finds or creates the Pool for any object and remembers which pool every object it has seen
 * belongs to, so clones resolve to the pool they came from.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SYLELIX
{
    internal class Pooling : SingletonMono<Pooling>
    {
        [SerializeField]
        private List<Pool> pools = new List<Pool>();

        private Dictionary<string, Pool> keyDictionary = new Dictionary<string, Pool>();
        private Dictionary<GameObject, Pool> objectDictionary = new Dictionary<GameObject, Pool>();

        /// <summary>
        /// Each pool gets its own empty child object under this one, named after the key, which
        /// serves as that pool's root for parked instances.
        /// </summary>
        private Pool AddPool(string key, GameObject obj)
        {
            var pool = new Pool(key, obj);
            pool.root = new GameObject(key).transform;
            Util.ReparentAndReset(pool.root, transform);
            pools.Add(pool);
            return pool;
        }

        // must be a clone to be registered
        public void Register(GameObject obj, Pool pool)
        {
            objectDictionary[obj] = pool;
        }

        // must return a pool
        public Pool GetPool(GameObject obj)
        {
            // an object might be cloned from another pool
            // we want to return the parent pool
            if (objectDictionary.ContainsKey(obj))
                return objectDictionary[obj];

            // pool by prefab
            var key = obj.name;
            // An object not seen before is grouped by name. It joins an existing pool with that
            // key, or else becomes the prefab of a new pool, so two different prefabs sharing a
            // name share one pool whose prefab is whichever came first.
            if (!keyDictionary.ContainsKey(key))
            {
                var pool = AddPool(key, obj);
                keyDictionary[key] = pool;
            }

            objectDictionary[obj] = keyDictionary[key];

            return keyDictionary[key];
        }

        public Pool GetPool<T>(T obj) where T : Component
        {
            return GetPool(obj.gameObject);
        }
    }
}
