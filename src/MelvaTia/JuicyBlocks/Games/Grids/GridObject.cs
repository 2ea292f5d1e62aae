/*
 * Base for pooled objects that belong to a grid. Spawn takes an object from the pool, clears its
 * despawn flag and binds it to a grid, and OnDespawned unbinds it again. Every config shortcut
 * goes through Grid, so these shortcuts only work while the object is spawned.
 */
using System;
using MelvaTia.JuicyBlocks.Utils;

namespace MelvaTia.JuicyBlocks.Games.Grids
{
    public abstract class GridObject<T> : PooledObject<T>
        where T : GridObject<T>
    {
        protected GridObject() {}

        public Grid Grid { get; private set; }
        public Game Game { get { return Grid.Game; } }
        public GameConfig GameConfig { get { return Game.Config; } }
        public GridConfig GridConfig { get { return Grid.Config; } }
        public MatchesConfig MatchesConfig { get { return GridConfig.m_Matches; } }
        public CombosConfig CombosConfig { get { return GridConfig.m_Combos; } }
        public ClearsConfig ClearsConfig { get { return GridConfig.m_Clears; } }
        public ChainsConfig ChainsConfig { get { return GridConfig.m_Chains; } }

        /// <summary>
        /// Set by SetReadyToDespawn, so GridObjectList.CheckForDespawns despawns flagged items
        /// later rather than at once.
        /// </summary>
        public Boolean IsReadyToDespawn { get; private set; }
        public virtual void SetReadyToDespawn()
        {
            IsReadyToDespawn = true;
        }

        public static T Spawn(Grid grid)
        {
            T item = PooledObject<T>.Spawn();
            item.IsReadyToDespawn = false;
            item.Grid = grid;
            return item;
        }

        public override void OnDespawned()
        {
            base.OnDespawned();
            Grid = null;
            IsReadyToDespawn = false;
        }
    }
}
