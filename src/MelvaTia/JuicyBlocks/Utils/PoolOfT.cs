/*
 * Keeps reusable T instances split into spawned and despawned lists, growing on demand but never
 * shrinking. Every constructor fills the pool through CreateItems, which builds items with the
 * Instantiator and hands each to Give, so new items start despawned. Take moves a despawned item
 * to the spawned list, doubling the pool first when none is free, and Give moves it back. When an
 * item maps to a GameObject, Take activates it under Parent and Give deactivates it under a
 * "Despawned" holder. Items implementing IPooledObject are told of both moves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelvaTia.JuicyBlocks.Utils {
  /// <summary>
  /// Simple pool that returns instances of T. Objects are represented
  /// as GameObjects or MonoBehaviours.
  /// </summary>
  public class Pool<T> : Pool where T : class{
    public Pool (int count, Instantiator<T> instantiator) {
      m_SpawnedItems = new List<T>(count);
      m_DespawnedItems = new List<T>(count);
      m_Instantiator = instantiator;
      CreateItems(count);
    }

    public Pool (int count, Func<T> instantiator) {
      m_SpawnedItems = new List<T>(count);
      m_DespawnedItems = new List<T>(count);
      m_Instantiator = Instantiator<T>.FromFunc(instantiator);
      CreateItems(count);
    }

    /// <summary>
    /// Parent is set before CreateItems so the first items already go under the Despawned holder;
    /// the other constructors leave it null, so despawned objects are parented to the scene root.
    /// </summary>
    public Pool (int count, T prefab, Transform parent) {
      m_SpawnedItems = new List<T>(count);
      m_DespawnedItems = new List<T>(count);
      m_Instantiator = Instantiator<T>.FromPrefab(prefab);
      Parent = parent;
      CreateItems(count);
    }

    public Pool (int count) {
      m_SpawnedItems = new List<T>(count);
      m_DespawnedItems = new List<T>(count);
      m_Instantiator = Instantiator<T>.Default;
      CreateItems(count);
    }

    public IEnumerable<T> AllItems () {
      foreach (var item in m_SpawnedItems) {
        yield return item;
      }
      foreach (var item in m_DespawnedItems) {
        yield return item;
      }
    }

    public Instantiator<T> Instantiator {
      get { return m_Instantiator; }
      // Null is replaced by Default rather than stored.
      set { m_Instantiator = value ?? Instantiator<T>.Default; }
    }

    public Transform Parent {
      get { return m_Parent; }
      set {
        // A new Despawned holder is built under the new parent and the despawned objects are moved
        // into it before the old holder is destroyed, so they are not destroyed along with it.
        if (m_Parent != value) {
          var oldDespawnedParent = m_DespawnedParent;
          m_Parent = value;

          m_DespawnedParent = new GameObject("Despawned", value != null ? value.GetType() : typeof(Transform)).transform;
          m_DespawnedParent.SetParent(m_Parent, false);

          foreach (var item in m_DespawnedItems) {
            GameObject go = GetGameObject(item);
            if (go != null) {
              go.transform.SetParent(m_DespawnedParent, false);
            }
          }

          if (oldDespawnedParent != null) {
            GameObject.Destroy(oldDespawnedParent.gameObject);
          }
        }
      }
    }

    public int Count {
      get { return m_SpawnedItems.Count + m_DespawnedItems.Count; }
      set {
        // Count only grows: a smaller value throws, and an equal value makes CreateItems do
        // nothing.
        if (value < Count) {
          throw new ArgumentException("Cannot shrink pool");
        }
        CreateItems(value);
      }
    }

    public void Reserve (int count) {
      if (Count < count) {
        Count = count;
      }
    }

    public int SpawnedCount {
      get { return m_SpawnedItems.Count; }
    }

    public int DespawnedCount {
      get { return m_DespawnedItems.Count; }
    }

    private void CreateItems (int newCount) {
      if (newCount <= Count) {
        return;
      }

      // Both lists get room for every item, since either one may end up holding all of them.
      m_SpawnedItems.Capacity = newCount;
      m_DespawnedItems.Capacity = newCount;

      while (Count < newCount) {
        Give(Instantiator.CreateInstance());
      }
    }

    public T Take () {
      // Expand the pool if needed.
      if (DespawnedCount == 0) {
        // With no free item the pool doubles, e.g. 3 items all taken grow it to 6, and an empty
        // pool grows to 2.
        CreateItems(2 * Mathf.Max(Count, 1));
      }
      // Items come from the end of the despawned list, so the most recently given item is reused
      // first.
      var item = m_DespawnedItems[m_DespawnedItems.Count - 1];
      m_SpawnedItems.Add(item);
      m_DespawnedItems.RemoveAt(m_DespawnedItems.Count - 1);
      {
        GameObject go = GetGameObject(item);
        if (go != null) {
          go.SetActive(true);
          go.SendMessageToChildren("OnSpawned");
          if (m_Parent != null) {
            go.transform.SetParent(m_Parent, false);
          }
        }
      }
      {
        var pooledObject = item as IPooledObject;
        if (pooledObject != null) {
          pooledObject.OnSpawned();
        }
      }
      return item;
    }

    public void Give (T item) {
      Register(this, item);
      // Every reference to item leaves the spawned list, and it enters the despawned list only
      // once, so giving it twice leaves one entry, though deactivation and OnDespawned run again.
      m_SpawnedItems.RemoveAll((t) => object.ReferenceEquals(t, item));
      if (!m_DespawnedItems.Contains(item)) {
        m_DespawnedItems.Add(item);
      }
      {
        GameObject go = GetGameObject(item);
        if (go != null) {
          go.SetActive(false);
          go.transform.SetParent(m_DespawnedParent, false);
          go.SendMessageToChildren("OnDespawned");
        }
      }
      {
        var pooledObject = item as IPooledObject;
        if (pooledObject != null) {
          pooledObject.OnDespawned();
        }
      }
    }

    public void GiveAll () {
      while (m_SpawnedItems.Count > 0) {
        Give(m_SpawnedItems[m_SpawnedItems.Count - 1]);
      }
    }

    protected override void Give (System.Object item) {
      Give((T)item);
    }

    private List<T> m_SpawnedItems;
    private List<T> m_DespawnedItems;
    private Instantiator<T> m_Instantiator;
    private Transform m_Parent;
    private Transform m_DespawnedParent;
  }
}
