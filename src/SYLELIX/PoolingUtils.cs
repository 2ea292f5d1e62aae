/*
 * Extension methods that route spawn, despawn and prewarm calls on any prefab or component through
 * Pooling.Instance.GetPool. A null object or a non-positive count gives null or an empty list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SYLELIX
{
    public static class PoolingUtils
    {
        public static T Spawn<T>(this T obj, Transform parent = null) where T : Component
        {
            if (obj == null)
                return null;

            var clone = Pooling.Instance.GetPool(obj).Spawn<T>();

            // Without a parent, the spawned object stays under the Pooling object's transform,
            // where Pool.SetSpawned placed it.
            if (parent != null)
                Util.ReparentAndReset(clone.transform, parent);

            return clone;
        }

        public static GameObject Spawn(this GameObject obj, Transform parent = null)
        {
            if (obj == null)
            {
                return null;
            }

            var clone = Pooling.Instance.GetPool(obj).Spawn();

            if (parent != null)
                Util.ReparentAndReset(clone.transform, parent);

            return clone;
        }

        /// <summary>
        /// Count overloads take no parent, so every returned object stays under the Pooling object.
        /// A spawned object missing the component gives a null entry.
        /// </summary>
        public static List<T> Spawn<T>(this T obj, int count) where T : Component
        {
            if (obj == null || count <= 0)
                return new List<T>();

            return Pooling.Instance.GetPool(obj).Spawn<T>(count);
        }

        public static List<GameObject> Spawn(this GameObject obj, int count)
        {
            if (obj == null || count <= 0)
                return new List<GameObject>();

            return Pooling.Instance.GetPool(obj).Spawn(count);
        }

        public static void Despawn<T>(this T obj) where T : Component
        {
            if (obj == null)
                return;

            Pooling.Instance.GetPool(obj).Despawn(obj.gameObject);
        }

        /// <summary>
        /// The pool is looked up the same way as for spawning, so an object never spawned from a
        /// pool is still accepted: it is grouped by name and parked under that pool's root.
        /// </summary>
        public static void Despawn(this GameObject obj)
        {
            if (obj == null)
                return;

            Pooling.Instance.GetPool(obj).Despawn(obj);
        }

        /// <summary>
        /// Prewarms by creating count inactive instances under the pool's root without spawning
        /// them, so later spawns reuse them instead of instantiating.
        /// </summary>
        public static List<T> Pool<T>(this T obj, int count) where T : Component
        {
            if (obj == null || count <= 0)
                return new List<T>();

            return Pooling.Instance.GetPool(obj).Clone<T>(count);
        }

        public static List<GameObject> Pool(this GameObject obj, int count)
        {
            if (obj == null || count <= 0)
                return new List<GameObject>();

            return Pooling.Instance.GetPool(obj).Clone(count);
        }
    }
}
