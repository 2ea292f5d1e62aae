/*
 * Keeps the live pooled objects of one kind for a grid and raises events as they are added or
 * despawned. During play, items are flagged and then despawned together by CheckForDespawns, which
 * waits until it has finished iterating before removing them from the list. DespawnAll empties the
 * whole list in one pass.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using MelvaTia.JuicyBlocks.Utils;

namespace MelvaTia.JuicyBlocks.Games.Grids
{
    public interface IGridObjectList
    {
        void CheckForDespawns();
        void DespawnAll();
    }

    public class GridObjectList<T>
        :
        List<T>,
        IGridObjectList
    where
        T : GridObject<T>
    {

        /// <summary>
        /// Starts with a capacity equal to the pool's current count.
        /// </summary>
        public GridObjectList(Grid grid)
            : base(PooledObject<T>.Pool.Count)
        {
        }

        public event EventHandler<EventArgs<T>> ItemSpawned;
        public event EventHandler<EventArgs<T>> ItemDespawned;

        private Boolean BulkDespawning { get; set; }

        /// <summary>
        /// Hides List.Add with new, so adding through a List&lt;T&gt; reference raises no
        /// ItemSpawned event.
        /// </summary>
        public new void Add(T item)
        {
            base.Add(item);
            if (ItemSpawned != null) ItemSpawned(this, new EventArgs<T>(item));
        }

        public new void AddRange(IEnumerable<T> items)
        {
            base.AddRange(items);
            if (ItemSpawned != null)
            {
                foreach (T item in items)
                {
                    ItemSpawned(this, new EventArgs<T>(item));
                }
            }
        }

        public void Despawn(T item)
        {
            // During a bulk pass the list is being enumerated, so removal waits for the RemoveAll
            // at the end of CheckForDespawns.
            if (!BulkDespawning)
            {
                Remove(item);
            }
            item.Despawn();
            if (ItemDespawned != null) ItemDespawned(this, new EventArgs<T>(item));
        }

        public void CheckForDespawns()
        {
            if (BulkDespawning)
            {
                Debug.LogError("Already despawning!");
                return;
            }
            BulkDespawning = true;
            foreach (T item in this)
            {
                if (item.IsReadyToDespawn)
                {
                    Despawn(item);
                }
            }
            // Drops every item that Despawn left no longer spawned.
            RemoveAll(i => !i.IsSpawned);
            BulkDespawning = false;
        }

        public void DespawnAll()
        {
            if (BulkDespawning)
            {
                Debug.LogError("Already despawning!");
                return;
            }
            BulkDespawning = true;
            foreach (T item in this)
            {
                item.Despawn();
                if (ItemDespawned != null) ItemDespawned(this, new EventArgs<T>(item));
            }
            Clear();
            BulkDespawning = false;
        }
    }
}
