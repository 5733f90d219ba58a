/*
 * Plays the scene through host commands (clicks on cells, button presses and frame waits) and
 * checks how the game answers. The tests cover settler selection and move highlights, a single
 * move per turn, settling into villages, village income and borders, building a settler, the focus
 * frame and bounce, and the resource menu. Every test begins with Load, which rebuilds the scene
 * with the default seed and map size. The helpers find suitable cells by scanning the map rather
 * than using fixed coordinates, so the tests only depend on what the seed produces.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Scene;

public class PlayTests
{
    /// <summary>
    /// Only the four orthogonal steps, so the first test expects no diagonal cell among the
    /// highlights.
    /// </summary>
    static readonly Vector2Int[] Straight = { new Vector2Int(1, 0), new Vector2Int(-1, 0), new Vector2Int(0, 1), new Vector2Int(0, -1) };

    static bool OnMap(Vector2Int p) => p.x >= 0 && p.y >= 0 && p.x < Map.size.x && p.y < Map.size.y;

    /// <summary>
    /// Returns the first empty cell more than 2 away from pos on both axes, so a click there
    /// selects nothing and lies outside any 3 by 3 area around pos. Cells scans x first, then y, so
    /// for pos (1,1) the first candidate is (4,4) if it is free.
    /// </summary>
    static Vector2Int FarFrom(Vector2Int pos) =>
        Cells.First(p => Math.Abs(p.x - pos.x) > 2 && Math.Abs(p.y - pos.y) > 2 && Manager.GetInteractable(p) == null);

    [Fact]
    public void ClickingASettlerShowsItsActionAndHighlightsItsMoves()
    {
        Load();
        Unit settler = (Unit)Player("Red").Interactables[0];
        Vector2Int pos = Pos(settler);
        Vector2Int[] neighbours = Straight.Select(d => pos + d).Where(OnMap).ToArray();
        // Requires the seed to leave at least one neighbour that cannot be stood on, so the test
        // also covers a cell the highlights must skip.
        Assert.Contains(neighbours, p => !Map.TileStandable(p));
        Vector2Int enemy = neighbours.First(Map.TileStandable);
        // An enemy settler on a standable neighbour, which is expected to be highlighted red
        // instead of blue.
        Manager.SpawnInteractable(Manager.Settler, enemy, Player("Blue"));

        Click(pos);
        Assert.True(Find("Settle").activeInHierarchy);
        var highlights = Highlights();
        // Both sides are sorted by their string form, because dictionary order is not defined and
        // Vector2Int has no ordering.
        Assert.Equal(neighbours.Where(Map.TileStandable).OrderBy(p => p.ToString()), highlights.Keys.OrderBy(p => p.ToString()));
        Assert.Equal(Color.red, highlights[enemy]);
        Assert.All(highlights.Where(h => h.Key != enemy), h => Assert.Equal(Color.blue, h.Value));

        Click(FarFrom(pos));
        Assert.Empty(Highlights());
        Assert.False(Find("Settle").activeInHierarchy);
    }

    [Fact]
    public void ClickingAHighlightMovesTheSettlerOnceThisTurn()
    {
        Load();
        Unit settler = (Unit)Player("Red").Interactables[0];
        Click(Pos(settler));
        Vector2Int target = Highlights().Keys.First();

        Click(target);
        Run("wait 30");
        Assert.Equal(target, Pos(settler));
        // moves counts the moves used this turn: 1 after this step, and reset to 0 after a full
        // round in the NextTurn test. With it used up, the second click below only moves the
        // focus.
        Assert.Equal(1, settler.moves);
        Assert.Empty(Highlights());

        // A free, standable neighbour of the new position, which the settler could reach if it had
        // a move left.
        Vector2Int next = Straight.Select(d => target + d).First(p => OnMap(p) && Map.TileStandable(p) && Manager.GetInteractable(p) == null);
        Click(next);
        Assert.Equal(target, Pos(settler));
        Assert.Equal(next, Pos((TileHandler)Manager.currentPlayer.focus));
    }

    [Fact]
    public void SettleFoundsAVillageAsksBeforeAResourceAndNeedsAVillageTile()
    {
        Load();
        Unit settler = SpawnSettler("Grass");
        Vector2Int pos = Pos(settler);
        Click(pos);
        Run("press Settle");
        Assert.Equal("Village", TileName(pos));
        Assert.Null(Manager.GetUnit(pos));
        Assert.DoesNotContain(settler, Manager.currentPlayer.Interactables);

        pos = Pos(SpawnSettler("Horses"));
        Click(pos);
        Run("press Settle");
        Assert.Equal("This action will remove Horses from this tile.", Find("Label").GetComponent<TextMeshProUGUI>().text);
        Run("press Yes");
        Assert.Equal("Village", TileName(pos));
        Assert.False(Find("ReplaceMenu").activeSelf);

        settler = SpawnSettler("Hills");
        Click(Pos(settler));
        // Settling on Hills is refused with a console message. Console.Out is swapped for a
        // StringWriter to capture that message, and the finally block restores it even when Run's
        // assertion throws.
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try { Run("press Settle"); }
        finally { Console.SetOut(console); }
        Assert.Contains("Village for the biom: Hills not assigned", log.ToString());
        Assert.Same(settler, Manager.GetUnit(Pos(settler)));
    }

    /// <summary>Settles the current player beside a Horses tile; returns the village's and the Horses' positions.</summary>
    static (Vector2Int village, Vector2Int horses) SettleBesideHorses()
    {
        // A free Horses tile that has at least one settleable cell beside it, so the following
        // First cannot fail.
        Vector2Int horses = Cells.First(h => TileName(h) == "Horses" && Manager.GetInteractable(h) == null && Cells.Any(p => Beside(p, h)));
        Vector2Int village = Cells.First(p => Beside(p, horses));
        SpawnSettler(village);
        Click(village);
        Run("press Settle");
        return (village, horses);
    }

    /// <summary>
    /// Beside means within one step on both axes (the 3 by 3 square), but not the Horses cell
    /// itself, on one of the three tile kinds, and empty.
    /// </summary>
    static bool Beside(Vector2Int p, Vector2Int horses) => p != horses && Math.Abs(p.x - horses.x) <= 1 && Math.Abs(p.y - horses.y) <= 1
        && new[] { "Grass", "Forest", "PlainsBorder" }.Contains(TileName(p)) && Manager.GetInteractable(p) == null;

    [Fact]
    public void AVillageBelongsToItsPlayerAndEarnsEachTurn()
    {
        Load();
        Player red = Manager.currentPlayer;
        (Vector2Int pos, Vector2Int horses) = SettleBesideHorses();
        // Two NextTurn presses give the turn back to Red, and the wait lets the scene update
        // before the labels are read.
        Run("press NextTurn", "press NextTurn", "wait 5");

        VillageController village = Assert.Single(red.Interactables.OfType<VillageController>());
        Assert.Same(Map.tiles[pos.x, pos.y].transform, village.transform.parent);
        Assert.Equal("1 Citizen", Label("Citizens"));
        Assert.Equal("2 Production Coins", Label("Production"));
        Assert.Equal("1 Coin per Turn", Label("PerTurn"));
        foreach (Vector2Int p in Cells)
        {
            // Only Horses tiles inside the village's 3 by 3 area should get an info sign; every
            // other cell must have none.
            bool claimed = Math.Abs(p.x - pos.x) <= 1 && Math.Abs(p.y - pos.y) <= 1;
            Assert.Equal(claimed && TileName(p) == "Horses", Map.tiles[p.x, p.y].transform.Find("InfoSign(Clone)") != null);
        }
        Assert.True(Map.tiles[horses.x, horses.y].transform.Find("InfoSign(Clone)") != null);
        // 12 is the number of outer edges of a 3 by 3 square: 3 on each of its 4 sides.
        Assert.Equal(12, Children("WorldCanvas").Count(c => c.name.StartsWith("Village Border")));
    }

    static string Label(string name) => Find(name).GetComponent<TextMeshProUGUI>().text;

    [Fact]
    public void AVillageBuildsOneSettlerOnItsTile()
    {
        Load();
        Vector2Int pos = SettleBesideHorses().village;
        Click(pos);
        Assert.True(Find("Build").activeInHierarchy);
        Run("press Build", "press Settler");
        Unit settler = Manager.GetUnit(pos);
        Assert.Same(Manager.currentPlayer, settler.player);
        // A freshly built unit starts with its moves already used up.
        Assert.Equal(settler.movesPerTurn, settler.moves);
        // A second build on the same tile must not add another unit there.
        Run("press Settler");
        Assert.Single(Manager.currentPlayer.Interactables.OfType<Unit>(), u => Pos(u) == pos);
    }

    [Fact]
    public void AFocusedTileShowsAFrameAndBouncesBack()
    {
        Load();
        Vector2Int first = FarFrom(Pos((Unit)Player("Red").Interactables[0]));
        Transform tile = Map.tiles[first.x, first.y].transform;
        Click(first);
        Assert.NotNull(tile.Find("TileFrame(Clone)"));
        Run("wait 2");
        // Two frames after the click the tile is raised. Twenty frames later it is back at exactly
        // 0.
        Assert.True(tile.position.y > 0);
        Run("wait 20");
        Assert.Equal(0f, tile.position.y);

        Click(FarFrom(first));
        Assert.Null(tile.Find("TileFrame(Clone)"));
    }

    [Fact]
    public void AResourceInTheVillageOpensItsMenu()
    {
        Load();
        (Vector2Int village, Vector2Int horses) = SettleBesideHorses();
        // Gives the new village one frame before the resource is clicked.
        Run("wait 1");
        Click(horses);
        GameObject resourceUI = Find("ResourceUI");
        Assert.True(resourceUI.activeSelf);
        Transform button = Assert.Single(Children("Buttons"));
        Assert.Same(Map.getTile(horses).recourceIcon, button.Find("Icon").GetComponent<Image>().sprite);
        Run("press ResourceButton(Clone)");
        Assert.True(Find("ResearchMenu").activeSelf);

        // Closing the menu also removes its buttons, not just the panel.
        Click(FarFrom(village));
        Assert.False(resourceUI.activeSelf);
        Assert.Empty(Children("Buttons"));
    }
}
