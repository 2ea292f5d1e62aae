/*
 * Tests for object pooling: the Spawn, Despawn and Pool extensions, the Pool class with prefab,
 * function and default makers, PooledObject's shared pool, and the static give-back helpers.
 * Counters reads a pool's spawned and despawned counts by reflection from the Pooling component on
 * a spawned object's parent. Each test starts with Host.Reset so pools from earlier tests are
 * gone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MelvaTia.JuicyBlocks.Utils;
using SYLELIX;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PoolTests
{
    public class Bead : PooledObject<Bead> { }

    /// <summary>
    /// Finds the component whose type is named Pooling on the parent of the spawned object, then
    /// reads the two counters of its first pool.
    /// </summary>
    static (int, int) Counters(Component spawned)
    {
        var pooling = spawned.transform.parent.GetComponents<Component>().Single(c => c.GetType().Name == "Pooling");
        var pool = Lib.Get<IList>(pooling, "pools")[0];
        return (Lib.Get<int>(pool, "spawned"), Lib.Get<int>(pool, "despawned"));
    }

    [Fact]
    public void PoolingPrewarmsSpawnsReusesAndDespawns()
    {
        Host.Reset();
        var prefab = Lib.Add<CanvasGroup>("Bullet");
        var parent = new GameObject("Parent").transform;
        var warm = prefab.Pool(2);
        // Prewarmed copies are inactive, keep the prefab's name and sit under a holder named after
        // the prefab.
        Assert.True(warm.All(w => !w.gameObject.activeSelf && w.name == "Bullet" && w.transform.parent.name == "Bullet"));

        var a = prefab.Spawn(parent);
        var b = prefab.Spawn();
        var c = prefab.Spawn();
        // Spawning takes the most recently pooled copy first, so the order is warm[1] then
        // warm[0]; the third spawn has to make a new copy.
        Assert.Equal(new[] { warm[1], warm[0] }, new[] { a, b });
        Assert.DoesNotContain(c, warm);
        Assert.True(a.gameObject.activeSelf && a.transform.parent == parent);
        Assert.Equal((3, 0), Counters(b));

        a.Despawn();
        // A second despawn must not be counted again, so the counts are (2, 1), not (1, 2).
        a.Despawn();
        Assert.False(a.gameObject.activeSelf);
        Assert.Equal((2, 1), Counters(b));
        Assert.Same(a, prefab.Spawn());
    }

    [Fact]
    public void PoolingTakesNullsAndCountsAndGroupsStrangersByName()
    {
        Host.Reset();
        var prefab = Lib.Add<CanvasGroup>("Bullet");
        Assert.Null(((CanvasGroup)null).Spawn());
        Assert.Empty(prefab.Spawn(0));
        Assert.Empty(prefab.gameObject.Pool(-1));
        Assert.Equal(2, prefab.gameObject.Spawn(2).Count);

        var stranger = new GameObject("Bullet");
        // An object that was never spawned is pooled by its name, so a later spawn of the
        // same-named prefab returns it.
        stranger.Despawn();
        Assert.False(stranger.activeSelf);
        Assert.Same(stranger, prefab.gameObject.Spawn());
    }

    [Fact]
    public void PoolOfPrefabTakesGivesAndGrows()
    {
        Host.Reset();
        var prefab = Lib.Add<Text>("Item");
        var parent = Lib.Add<Image>("List").rectTransform;
        var pool = new Pool<Text>(2, prefab, parent);
        Assert.Equal((0, 2), (pool.SpawnedCount, pool.DespawnedCount));
        // Prewarmed items wait inactive under a child named Despawned inside the given parent.
        Assert.True(pool.AllItems().All(i => !i.gameObject.activeSelf && i.transform.parent.name == "Despawned" && i.transform.parent.parent == parent));

        var items = new[] { pool.Take(), pool.Take(), pool.Take() };
        // Taking three from two prewarmed items makes the pool grow, and the test expects four
        // items in total.
        Assert.Equal((3, 4), (pool.SpawnedCount, pool.Count));
        Assert.True(items.All(i => i.transform.parent == parent && i.gameObject.activeSelf));

        pool.Give(items[0]);
        Assert.Equal(2, pool.SpawnedCount);
        pool.GiveAll();
        Assert.Equal((0, 4), (pool.SpawnedCount, pool.DespawnedCount));
        Assert.False(items[2].gameObject.activeSelf);
    }

    [Fact]
    public void PoolMakesItemsFromAFuncOrTheDefaultAndPooledObjectsUseTheirs()
    {
        Host.Reset();
        int made = 0;
        var lists = new Pool<List<int>>(1, () => new List<int> { ++made });
        Assert.Equal(1, lists.Take().Single());
        Assert.Equal(2, lists.Take().Single());

        Assert.Equal("New GameObject", new Pool<GameObject>(1).Take().name);
        Assert.NotNull(new Pool<Text>(1).Take().GetComponent<Text>());
        // With Instantiator set to null, the pool is still expected to make a Bead on Take.
        Assert.IsType<Bead>(new Pool<Bead>(1) { Instantiator = null }.Take());
        Assert.Throws<ArgumentException>(() => Instantiator<Bead>.FromPrefab(new Bead()));

        // Bead.Spawn uses the pool shared by the PooledObject type.
        var bead = Bead.Spawn();
        Assert.True(bead.IsSpawned);
        Assert.Equal(1, Bead.Pool.SpawnedCount);
        bead.Despawn();
        Assert.False(bead.IsSpawned);
        Assert.Same(bead, Bead.Spawn());
    }

    [Fact]
    public void PoolTakesBackAComponentItItHandedOut()
    {
        Host.Reset();
        var pool = new Pool<Text>(2);
        var (a, b) = (pool.Take(), pool.Take());
        // TryGive and GiveOrDestroy find the pool that handed out a component and return the
        // component to it.
        Assert.True(MelvaTia.JuicyBlocks.Utils.Pool.TryGive(a));
        MelvaTia.JuicyBlocks.Utils.Pool.GiveOrDestroy(b);
        Host.Frame();
        // After a frame, b is still alive and inactive, so GiveOrDestroy pooled it instead of
        // destroying it.
        Assert.True(b != null && !b.gameObject.activeSelf);
        Assert.Equal((0, 2), (pool.SpawnedCount, pool.DespawnedCount));
    }
}
