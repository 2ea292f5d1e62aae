/*
 * Self-typed pooling base: each concrete T shares one static Pool<T>. Spawn takes an instance from
 * that pool and Despawn gives this one back.
 */
using UnityEngine;

namespace MelvaTia.JuicyBlocks.Utils {
  public abstract class PooledObject<T> : IPooledObject where T : PooledObject<T> {
    protected PooledObject () {
    }

    public static Pool<T> Pool {
      get { return s_Pool; }
    }

    public bool IsSpawned {
      get; private set;
    }

    public static T Spawn () {
      return Pool.Take();
    }

    public void Despawn () {
      s_Pool.Give((T)this);
    }

    /// <summary>
    /// Overrides that skip the base call leave IsSpawned unchanged.
    /// </summary>
    public virtual void OnSpawned () {
      IsSpawned = true;
    }

    public virtual void OnDespawned () {
      IsSpawned = false;
    }

    private static Pool<T> s_Pool = new Pool<T>(0);
  }
}
