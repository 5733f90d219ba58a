/*
 * Runs a village: its territory, its production counters, its UI labels and its unit spawning.
 * Start must create _tiles before setting size, because the size setter runs OnSizeChange, which
 * clears and refills it. The village then registers with the current player. Each turn adds
 * production, refreshes the labels and puts info signs on resource tiles in the territory.
 * TileHandler relies on Contains to decide whether to show resource UI.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class VillageController : Interacable
{
    public int initialSize = 1;
    [Header("UI"), Space]
    [SerializeField] private Transform General = null;
    [SerializeField] private Transform BuildBtn = null;
    [SerializeField] private Transform BuildMenu = null;

    TextMeshProUGUI citizensLabel;
    TextMeshProUGUI productionLabel;
    TextMeshProUGUI perTurnLabel;

    int citizens = 1;
    int productionCoins = 1;
    int perTurnProduction = 1;

    List<Vector2Int> _tiles;
    public List<Vector2Int> tiles
    {
        get { return _tiles; }
    }

    int _size;
    public int size {
        get { return _size; }
        set { _size = value; OnSizeChange(); }
    }

    void Start()
    {
        // Label update
        citizensLabel = General.Find("Citizens").GetComponent<TextMeshProUGUI>();
        productionLabel = General.Find("Production").GetComponent<TextMeshProUGUI>();
        perTurnLabel = General.Find("PerTurn").GetComponent<TextMeshProUGUI>();

        // Must exist before size is assigned below.
        _tiles = new List<Vector2Int>();
        size = initialSize;    
        UpdateUI();

        // The village on the map belongs to the player who founded it.
        GameManager.instance.currentPlayer.AddInteractable(this);
    }

    void OnSizeChange()
    {
        GameManager.instance.map.SpawnBorders(this);

        _tiles.Clear();
        Vector2Int center = GameManager.instance.ToVector2Int(transform.position);
        GameObject[,] tiles = GameManager.instance.map.tiles;
        int xMax = tiles.GetUpperBound(0);
        int yMax = tiles.GetUpperBound(1);
        // Claims the square of side 2*size+1 around the village, clipped at the map edge.
        for (int x = tiles.GetLowerBound(0); x <= xMax; x++)
        {
            for (int y = tiles.GetLowerBound(1); y <= yMax; y++)
            {
                GameObject tile = tiles[x,y];
                Vector2Int tilePos = GameManager.instance.ToVector2Int(tile.transform.position);
                // A square territory: size 1 at (5,5) claims x and y 4 to 6, nine tiles. At corner
                // (0,0) it claims only four.
                if (tilePos.x <= center.x + size && tilePos.x >= center.x - size && tilePos.y <= center.y + size && tilePos.y >= center.y - size)
                {
                    _tiles.Add(tilePos);
                }
            }
        }
    }

    public void Spawn(Interacable interacable)
    {
        // Nothing spawns while a unit stands on the village tile.
        if (GameManager.instance.GetUnit(GameManager.instance.ToVector2Int(transform.position)) != null) return;

        Unit unit = (Unit)interacable;
        // A new unit starts with its moves used up. With movesPerTurn 1, moves becomes 1 and
        // MovesLeft(1) is false until reset.
        if (unit != null) unit.moves = unit.movesPerTurn;
        GameManager.instance.SpawnInteractable(interacable, GameManager.instance.ToVector2Int(transform.position), null);
    }

    public override void StartTurn()
    {
        productionCoins += perTurnProduction;
        UpdateUI();

        // SpawnInfoSign skips tiles that already have a sign, so repeated turns do not stack
        // signs.
        foreach (var tile in _tiles)
        {
            TileHandler tileHandler = GameManager.instance.map.tiles[tile.x, tile.y].GetComponent<TileHandler>();
            if (tileHandler.tileInfo.IsRecource)
                tileHandler.SpawnInfoSign();
        }
    }

    public bool Contains(TileHandler tile)
    {
        foreach (var pos in tiles)
        {
            // Compares grid positions, so tile height and rotation do not matter.
            if (GameManager.instance.ToVector2Int(tile.transform.position) == pos)
            {
                return true;
            }
        }
        return false;
    }
    void UpdateUI()
    {
        // Label update
        citizensLabel = General.Find("Citizens").GetComponent<TextMeshProUGUI>();
        productionLabel = General.Find("Production").GetComponent<TextMeshProUGUI>();
        perTurnLabel = General.Find("PerTurn").GetComponent<TextMeshProUGUI>();

        // The plural s is added only above 1, so 0 reads "0 Citizen".
        citizensLabel.text = citizens + " Citizen";
        if (citizens > 1) citizensLabel.text += "s";

        productionLabel.text = productionCoins + " Production Coin";
        if (productionCoins > 1) productionLabel.text += "s";

        if (perTurnProduction > 1) perTurnLabel.text = perTurnProduction + " Coins per Turn";
        else perTurnLabel.text = perTurnProduction + " Coin per Turn";
    }

    public override void OnFocus()
    {
        base.OnFocus();
        // Focusing shows the build button with the build menu closed.
        BuildBtn.gameObject.SetActive(true);
        BuildMenu.gameObject.SetActive(false);
    }
}
