/*
 * Checks the scene right after loading and a few systems tested on their own. It covers the filled
 * map, one settler per player, the turn label, the too-small-map error, Horses placement and
 * plains borders, turn switching, the pause menu, the pathfinder and its cost, tweens, per-player
 * research and per-unit colouring. Every test begins with Load, so the expected counts follow from
 * the default 12 by 8 map.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using static Scene;

public class StartTests
{
    [Fact]
    public void StartFillsTheMapAndPlacesASettlerForEachPlayer()
    {
        Load();
        // 96 tiles is 12 times 8.
        Assert.Equal(96, Find("Tiles").transform.childCount);
        Assert.All(Cells, p => Assert.StartsWith("(Tile) ", Map.tiles[p.x, p.y].name));
        foreach (string name in new[] { "Red", "Blue" })
        {
            Unit settler = Assert.IsType<Settler>(Assert.Single(Player(name).Interactables));
            Assert.True(Map.TileStandable(Pos(settler)));
        }
        Assert.Equal("Turn 1 / 30", Find("TurnInfo").GetComponent<TextMeshProUGUI>().text);

        // A 1 by 1 map is rejected. The message is compared word for word, as the game writes it.
        var tooSmall = Assert.Throws<Exception>(() => Host.Load(7, 1, 1));
        Assert.Equal("The size of the map is to small to fit the amount of bioms!", tooSmall.Message);
    }

    [Fact]
    public void ResourcesKeepTheirBiomAndDistanceAndBordersCloseThePlains()
    {
        Load();
        Vector2Int[] horses = Cells.Where(p => TileName(p) == "Horses").ToArray();
        Assert.NotEmpty(horses);
        Assert.All(horses, p => Assert.Equal("Plains", Map.getBiom(p).name));
        // Every pair of Horses tiles is at least 3 apart in straight-line distance.
        Assert.All(horses, p => Assert.All(horses.Where(o => o != p), o => Assert.True(Vector2Int.Distance(p, o) >= 3)));

        // Looks at the 8 surrounding cells. The cell itself is skipped automatically, because its
        // biom equals its own.
        bool TouchesOtherBiom(Vector2Int p) => Cells.Any(o =>
            Math.Abs(o.x - p.x) <= 1 && Math.Abs(o.y - p.y) <= 1 && Map.getBiom(o) != Map.getBiom(p));
        Vector2Int[] plainsEdge = Cells.Where(p => Map.getBiom(p).name == "Plains" && TouchesOtherBiom(p)).ToArray();
        Assert.NotEmpty(plainsEdge);
        Assert.All(plainsEdge, p => Assert.Equal("PlainsBorder", TileName(p)));
    }

    [Fact]
    public void NextTurnSwitchesPlayersCountsTurnsAndGivesMovesBack()
    {
        Load();
        Player red = Player("Red"), blue = Player("Blue");
        Unit settler = (Unit)red.Interactables[0];
        // A used move is set by hand so the test can see it reset after a full round.
        settler.moves = 1;

        Run("press NextTurn");
        Assert.Same(blue, Manager.currentPlayer);
        // The turn number stays at 1 after Blue's turn starts and only goes up when play returns
        // to Red.
        Assert.Equal("Turn 1 / 30", Find("TurnInfo").GetComponent<TextMeshProUGUI>().text);
        Run("press NextTurn");
        Assert.Same(red, Manager.currentPlayer);
        Assert.Equal("Turn 2 / 30", Find("TurnInfo").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal(0, settler.moves);
    }

    [Fact]
    public void CancelOpensThePauseMenuContinueClosesItExitQuits()
    {
        Load();
        GameObject pauseMenu = Find("PauseMenu");
        Run("key Cancel");
        Assert.True(pauseMenu.activeSelf);
        Run("press Continue");
        Assert.False(pauseMenu.activeSelf);
        Run("key Cancel", "press Exit");
        Assert.True(Application.quitAsked);
    }

    [Fact]
    public void PathfinderGoesRoundWaterAndRefusesWhatIsNotStandable()
    {
        Load();
        Tile water = Map.Bioms.SelectMany(b => b.tiles).First(t => t.name == "Water");
        Vector2Int right = new Vector2Int(1, 0), up = new Vector2Int(0, 1);
        // The start cell needs a 3 by 2 block of standable cells, so a detour through the row
        // above exists once the middle of the bottom row turns to water.
        Vector2Int start = Cells.First(p => p.x + 2 < Map.size.x && p.y + 1 < Map.size.y
            && new[] { p, p + right, p + right + right, p + up, p + right + up, p + right + right + up }.All(Map.TileStandable));
        Map.SwitchTile(water, start + right);
        var pathfinder = new Pathfinder(Map);

        Vector2Int[] path = pathfinder.FindPath(start, start + right + right).ToArray();
        Assert.Equal(start, path.First());
        Assert.Equal(start + right + right, path.Last());
        Assert.DoesNotContain(start + right, path);
        for (int i = 1; i < path.Length; i++)
            Assert.True(Math.Max(Math.Abs(path[i].x - path[i - 1].x), Math.Abs(path[i].y - path[i - 1].y)) == 1);
        // A goal on water gives null rather than a path.
        Assert.Null(pathfinder.FindPath(start, start + right));

        // A wall of water open only at the top: the search backs out of the dead end before it.
        foreach (Vector2Int p in Cells) Map.SwitchTile(p.x == 6 && p.y < 7 ? water : Map.getTile(start), p);
        // (6,7) is the only gap in column 6 on the 8-row map, so any path from (0,0) to (11,0)
        // must pass through it.
        Assert.Contains(new Vector2Int(6, 7), pathfinder.FindPath(new Vector2Int(0, 0), new Vector2Int(11, 0)));

        // A stack built from this array pops (0,0) first. The steps (0,0) to (1,0) cost 1 and
        // (1,0) to (2,1) cost √2, for 2.41421 to 5 decimals.
        var steps = new System.Collections.Generic.Stack<Vector2Int>(new[] { new Vector2Int(2, 1), new Vector2Int(1, 0), new Vector2Int(0, 0) });
        Assert.Equal(1 + Math.Sqrt(2), pathfinder.totalCost(steps), 5);
    }

    [Fact]
    public void TweensReturnToTheirScaleAndTheInfoSignMovesAndTurns()
    {
        Load();
        GameObject button = UnityEngine.Object.Instantiate(Manager.ButtonPrefab, Find("UI").transform);
        // A frame lets the new button start before its tween is called.
        Run("wait 1");
        button.GetComponent<TweanHandler>().InOut(0.5f);
        Run("wait 3");
        // After 3 frames the button has shrunk. Ten frames later it is back at scale 1.
        Assert.True(button.transform.localScale.x < 1);
        Run("wait 10");
        Assert.True(button.transform.localScale == new Vector3(1, 1, 1));

        Transform sign = UnityEngine.Object.Instantiate(Manager.InfoSign, Find("Tiles").transform).transform.GetChild(0);
        Run("wait 1");
        // The sign's first child, sampled one frame apart by 10 frames, should have risen and
        // turned about y.
        Vector3 position = sign.localPosition, angles = sign.eulerAngles;
        Run("wait 10");
        Assert.True(sign.localPosition.y > position.y);
        Assert.NotEqual(angles.y, sign.eulerAngles.y);
    }

    [Fact]
    public void ResearchIsKeptPerPlayerAndSetColorColoursOneUnit()
    {
        Load();
        Player red = Player("Red"), blue = Player("Blue");
        red.Research(Technologies.Riding);
        Assert.True(red.IsResearched(Technologies.Riding));
        Assert.False(red.IsResearched(Technologies.Sailing));
        Assert.False(blue.IsResearched(Technologies.Riding));

        var redSettler = (Unit)red.Interactables[0];
        redSettler.SetColor(Color.red);
        // The change shows on the unit's own second material. The prefab's shared material keeps
        // its colour, and so does Blue's settler.
        Assert.Equal(Color.red, redSettler.GetComponentInChildren<Renderer>().materials[1].color);
        Assert.NotEqual(Color.red, ((Unit)blue.Interactables[0]).GetComponentInChildren<Renderer>().materials[1].color);
        Assert.NotEqual(Color.red, Manager.Settler.GetComponentInChildren<Renderer>().sharedMaterials[1].color);
    }
}
