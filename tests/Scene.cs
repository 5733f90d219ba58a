/*
 * Shared helpers that drive the scene through Host commands and read it back: loading, clicking a
 * cell, spawning settlers, finding objects by name, and reading highlight colours from the world
 * canvas. They all act on the single static engine, which is why parallel test runs are switched
 * off below.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The example's scene, loaded and driven by the host's commands.</summary>
static class Scene
{
    public static GameManager Manager => GameManager.instance;
    public static MapController Map => Manager.map;

    public static void Load(int seed = 7) => Host.Load(seed, 12, 8);

    public static void Run(params string[] lines)
    {
        // Host.Run returns an empty string on success. Any other text makes the assertion fail and
        // shows that text.
        foreach (string line in lines) Assert.Equal("", Host.Run(line));
    }

    public static void Click(Vector2Int pos) => Run("click " + pos.x + " " + pos.y);

    public static Player Player(string name) => Manager.transform.Find(name + " (Player)").GetComponent<Player>();

    public static Vector2Int Pos(Component component) => Manager.ToVector2Int(component.transform.position);

    /// <summary>
    /// Runs x in the outer loop and y in the inner one: (0,0), (0,1) … (0,7), (1,0) … This gives 96
    /// cells on the default 12 by 8 map.
    /// </summary>
    public static IEnumerable<Vector2Int> Cells =>
        from x in Enumerable.Range(0, Map.size.x) from y in Enumerable.Range(0, Map.size.y) select new Vector2Int(x, y);

    public static string TileName(Vector2Int pos) => Map.getTile(pos).name;

    /// <summary>A new settler of the current player on the first free tile of that kind, started.</summary>
    public static Unit SpawnSettler(string tileName) =>
        SpawnSettler(Cells.First(p => TileName(p) == tileName && Manager.GetInteractable(p) == null));

    public static Unit SpawnSettler(Vector2Int pos)
    {
        Manager.SpawnInteractable(Manager.Settler, pos);
        // One frame lets the new unit start before the caller uses it.
        Run("wait 1");
        return Manager.GetUnit(pos);
    }

    /// <summary>
    /// Searches depth first, each parent before its children, with roots in Engine.sceneRoots
    /// order. When several objects share a name, the earliest found wins.
    /// </summary>
    public static GameObject Find(string name) => Engine.sceneRoots.SelectMany(Tree).FirstOrDefault(o => o.name == name);

    public static IEnumerable<GameObject> Tree(GameObject gameObject) =>
        gameObject.transform.Cast<Transform>().SelectMany(child => Tree(child.gameObject)).Prepend(gameObject);

    public static List<Transform> Children(string name) => Find(name).transform.Cast<Transform>().ToList();

    /// <summary>
    /// Keyed by grid cell. ToDictionary throws if two highlights sit on the same cell.
    /// </summary>
    public static Dictionary<Vector2Int, Color> Highlights() => Children("WorldCanvas")
        .Where(child => child.name == "Highlight(Clone)")
        .ToDictionary(child => Pos(child), child => child.GetComponent<Image>().color);
}
