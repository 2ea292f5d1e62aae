/*
 * Non-generic base for pools. It keeps a process-wide map from each pooled item to the pool that
 * owns it, so code holding only an item can give it back. Subclasses register their items and
 * implement Give. GiveOrDestroy returns an item to its owning pool, or destroys it when no pool
 * has it registered.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


namespace MelvaTia.JuicyBlocks.Utils
{
	public abstract class Pool
	{
		private static Dictionary<object, Pool> s_ItemsToPools = new Dictionary<object, Pool>(1000);

		protected abstract void Give(object item);

		protected static void Register(Pool pool, object item)
		{
			// The indexer overwrites, so registering an item with a second pool moves its
			// ownership there.
			s_ItemsToPools[item] = pool;
		}

		protected static void Unregister(Pool pool, object item)
		{
			// Removes the entry by item alone, whatever pool it maps to.
			s_ItemsToPools.Remove(item);
		}

		public static bool TryGive(object item)
		{
			Pool pool;
			if (!s_ItemsToPools.TryGetValue(item, out pool))
			{
				return false;
			}
			else
			{
				pool.Give(item);
				return true;
			}
		}

		public static void GiveOrDestroy(UnityEngine.Object item)
		{
			if (!TryGive(item))
			{
				// For a component, the whole GameObject is destroyed, not just the component.
				UnityEngine.Object.Destroy(GetGameObjectOrSelf(item) as UnityEngine.Object);
			}
		}

		protected static object GetGameObjectOrSelf(object item)
		{
			// An object that is neither a GameObject nor a Component is returned as it is.
			return GetGameObject(item) ?? item;
		}

		protected static GameObject GetGameObject(object item)
		{
			var go = item as GameObject;
			if (go == null)
			{
				var c = item as Component;
				if (c != null)
				{
					go = c.gameObject;
				}
			}
			return go;
		}
	}
}
