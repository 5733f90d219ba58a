/*
 * Generates and holds the tile grid. Build seeds each biome at random empty cells, grows the
 * biomes outward one ring per pass until the cell counter reaches the cell total, scatters
 * advanced resource tiles, and then swaps tiles on biome edges for border tiles. Tiles are plain
 * GameObjects with a TileHandler at local position (x, 0, y). The tiles array is the grid that
 * reads use, while each new tile is written into next until next is cloned over tiles. The world
 * canvas is sized to the map and carries move highlights and village borders.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapController : MonoBehaviour
{
    [Space]
    [Header("UI")]
    [SerializeField]
    private GameObject Highlight = null;
    [SerializeField]
    private Color positiv = Color.blue;
    [SerializeField]
    private Color negativ = Color.red;
    [Space]
    [SerializeField]
    private GameObject borderPrefab = null;

    public Canvas worldCanvas;

    public Transform tilesParent;

    public Vector2Int size;
    public Biom[] Bioms;

    [HideInInspector]
    public GameObject[,] tiles;

    List<GameObject> Highlights = new List<GameObject>();

    /// <summary>
    /// Cell count, compared with currentTiles to end the growth loop.
    /// </summary>
    int totalTiles;

    /// <summary>
    /// Incremented by every SpawnTile call, including resource and border replacements.
    /// </summary>
    int currentTiles = 0;

    private void Awake() {
        // Each biome seed needs its own empty cell, so the total seed count must not exceed the
        // number of cells.
        if(!EnoughSize()) throw new System.Exception("The size of the map is to small to fit the amount of bioms!");

        if(tilesParent == null) tilesParent = transform;

        RectTransform rect = worldCanvas.GetComponent<RectTransform>();
        // One canvas unit per tile, so canvas coordinates line up with grid cells.
        rect.sizeDelta = size;
    }

    public void Build() {
        Clear();

        tiles = new GameObject[size.x, size.y];
        // next starts as an empty grid of the same size, and SpawnTile writes into it.
        next = (GameObject[,])tiles.Clone();

        totalTiles = size.x * size.y;

        // Seeds the map
        for(int i = 0; i < Bioms.Length; i++) {
            // Each biome places count seeds using its first tile, redrawing until it finds an
            // empty cell.
            for(int j = 0; j < Bioms[i].count; j++) {
                Vector2Int rnd = new Vector2Int(Random.Range(0, size.x), Random.Range(0, size.y));
                while(next[rnd.x, rnd.y] != null) rnd = new Vector2Int(UnityEngine.Random.Range(0, size.x), UnityEngine.Random.Range(0, size.y));
                SpawnTile(Bioms[i].tiles[0], rnd);
            }
        }

        // If no tile exists under tilesParent, nothing can grow, so generation stops here.
        if(tilesParent.childCount == 0) return;
        // Snapshot: tiles now holds the seeds for the first growth pass.
        tiles = (GameObject[,]) next.Clone();

        //Generate the map
        while(currentTiles < totalTiles) {
            // For every tile
            for(int i = 0; i < size.x; i++) {
                for(int j = 0; j < size.y; j++) {
                    // Only cells filled in the snapshot grow during a pass. Tiles spawned during
                    // the pass land in next and grow after the next clone, so biomes spread one
                    // ring per pass.
                    if(tiles[i, j] != null) {
                        // The biome is found from the name of the tile at this object's grid
                        // position.
                        Biom tileBiom = getBiom(tiles[i, j]);
                    
                        // Generates weights for the tiles
                        int sumOfWeight = 0;
                        for(int k = 0; k < tileBiom.tiles.Length; k++) {
                            // Sums the weights of all tiles in the biome.
                            sumOfWeight += tileBiom.tiles[k].prop;
                        }

                        // Generates a random number between [0, sumOfWeight-1]
                        int rnd = UnityEngine.Random.Range(0, sumOfWeight);

                        // Weighted pick: subtract each weight until the remainder falls inside
                        // one. Example: props 5, 3 and 2 sum to 10; rnd 7 is not under 5 and
                        // becomes 2, which is under 3, so index 1 is chosen.
                        int pos = 0;

                        for (int k = 0; k < tileBiom.tiles.Length; k++) {
                            if (rnd < tileBiom.tiles[k].prop) {
                                pos = k;
                                break;
                            }
                            rnd -= tileBiom.tiles[k].prop;
                        }

                        // The one chosen tile fills every empty 4-neighbour. The first cell in
                        // scan order that reaches an empty neighbour decides that neighbour's
                        // biome.
                        Tile tile = tileBiom.tiles[pos];
                        if(i < size.x - 1) {
                            if(next[i+1, j] == null) {
                                SpawnTile(tile, new Vector2Int(i+1, j));
                            }
                        }
                        if(i > 0) {
                            if(next[i-1, j] == null) {
                                SpawnTile(tile, new Vector2Int(i-1, j));
                            }
                        }
                        if(j < size.y - 1) {
                            if(next[i, j+1] == null) {
                                SpawnTile(tile, new Vector2Int(i, j+1));
                            }
                        }
                        if(j > 0) {
                            if(next[i, j-1] == null) {
                                SpawnTile(tile, new Vector2Int(i, j-1));
                            }
                        }
                    }
                }
            }

            // Publishes this pass's new tiles for the next pass.
            tiles = (GameObject[,]) next.Clone();
        }

        // Checks for recources
        foreach(Biom biom in Bioms) {
            foreach(Tile tile in biom.tiles) {
                // Only advanced tiles are scattered as resources.
                if(!tile.advanced) continue;

                List<Vector2Int> positions = new List<Vector2Int>();
                // Attempts per tile are countPerHoundred per 100 cells; for example, 2 on a 20 by
                // 20 map gives 8, and the cast truncates.
                int tilesToSpawn = (int) (tile.countPerHoundred / 100f * size.x * size.y);

                for(int i = 0; i < tilesToSpawn; i++) {
                    Vector2Int randPos;
                    // Redraws until the cell is at least distance away from every accepted
                    // position. Cells in another biome are then dropped, so fewer than
                    // tilesToSpawn may be placed.
                    do {
                        randPos = new Vector2Int(Random.Range(0, size.x), Random.Range(0, size.y));
                    } while(!KeepsDistance(randPos, positions, tile.distance));

                    
                    if(getBiom(randPos) == biom) positions.Add(randPos);
                }

                foreach(Vector2Int p in positions) {
                    // Written into tiles directly, so that the later border pass sees the resource
                    // tile.
                    Destroy(tiles[p.x, p.y]);
                    tiles[p.x, p.y] = SpawnTile(tile, p);
                }
            }
        }

        // Adds the borders
        foreach(Biom biom in Bioms) {
            // Biomes without a border tile keep their edges unchanged.
            if(biom.borderTile == null) continue;

            List<Vector2Int> OuterPositions = new List<Vector2Int>();
            for(int x = 0; x < size.x; x++) {
                for(int y = 0; y < size.y; y++) {
                    if(biom == getBiom(tiles[x, y])) {
                        bool isOuter = false;
                        // A cell is outer when any of its up to eight in-bounds neighbours belongs
                        // to another biome. The inner break ends the yoff loop, and the !isOuter
                        // test ends the xoff loop.
                        for(int xoff = -1; xoff <= 1 && !isOuter; xoff++) {
                            for(int yoff = -1; yoff <= 1; yoff++) {
                                if(xoff == 0 && yoff == 0) continue;
                                Vector2Int fetcher = new Vector2Int(x + xoff, y + yoff);
                                if(fetcher.x >= 0 && fetcher.x <= size.x-1 && fetcher.y >= 0 && fetcher.y <= size.y-1) {
                                    if(biom != getBiom(tiles[fetcher.x , fetcher.y])) {
                                        isOuter = true;
                                        break;
                                    }
                                }
                            }
                        }
                        if(isOuter) OuterPositions.Add(GameManager.instance.ToVector2Int(tiles[x, y].transform.position));
                    }
                }
            }

            // Positions are gathered before any tile is replaced, so replacements cannot change
            // the neighbour test for cells still being scanned.
            foreach(Vector2Int p in OuterPositions) {
                Destroy(tiles[p.x, p.y]);
                tiles[p.x, p.y] = SpawnTile(biom.borderTile, p);
            }
        }
    }

    bool KeepsDistance(Vector2Int pos, List<Vector2Int> others, int distance){
        foreach(Vector2Int other in others) {
            // Uses Euclidean distance; for example, with distance 3, (2, 2) is rejected against
            // (0, 0) because 2.83 is under 3. With no other positions it returns true.
            if(Vector2Int.Distance(pos, other) < distance) return false;
        }
        return true;
    }

    GameObject[,] next;

    public void ReplaceToBase(Vector2Int pos) {
        // Swaps the tile for its biome's first tile, the same tile that was used to seed the
        // biome.
        Biom biom = getBiom(pos);
        Destroy(tiles[pos.x, pos.y]);
        tiles[pos.x, pos.y] = SpawnTile(biom.tiles[0], pos);
    }

    public bool TileStandable(Vector2Int pos) {
        return getTile(pos).standable;
    }

    /// <summary>
    /// Every placed tile passes through here. It stores the object in next only, so callers outside
    /// generation also assign tiles themselves.
    /// </summary>
    GameObject SpawnTile(Tile tile, Vector2Int pos) {
        GameObject obj = new GameObject("(Tile) " + tile.name);
        obj.transform.parent = tilesParent;
        obj.transform.localPosition = new Vector3(pos.x, 0, pos.y);
        obj.AddComponent<TileHandler>().tileInfo = tile;

        if(tile.randomRotation) {
            // Random.Range with ints excludes 4, which gives 0, 90, 180 or 270 degrees about y.
            obj.transform.eulerAngles = new Vector3(obj.transform.eulerAngles.x, Random.Range(0, 4) * 90, obj.transform.eulerAngles.z);
        }

        next[pos.x, pos.y] = obj;
        currentTiles++;
        return obj;
    }

    void Clear() {
        for(int i = 0; i < tilesParent.childCount; i++) {
            Transform child = tilesParent.GetChild(i);
            Destroy(child.gameObject);
        }
    }

    public Tile getTile(Vector2Int pos) {
        return tiles[pos.x, pos.y].GetComponent<TileHandler>().tileInfo;
    }

    public Biom getBiom(Vector2Int pos) {
        // Finds the biome whose tile list holds a tile with the same name as the tile at pos;
        // returns null when there is none.
        return getBiom(tiles[pos.x, pos.y].GetComponent<TileHandler>().tileInfo);
    }

    public Biom getBiom(GameObject tile) {
        // Uses the object's world x and z, truncated, as the grid index, and then reads the tile
        // stored in tiles there.
        Vector2Int pos = new Vector2Int((int) tile.transform.position.x, (int) tile.transform.position.z);
        return getBiom(pos);
    }

    Biom getBiom(Tile tile) {
        string tileName = tile.name;
        for(int i = 0; i < Bioms.Length; i++) {
            for(int j = 0; j < Bioms[i].tiles.Length; j++) {
                // Matched by name, so a tile counts as part of the first biome that lists a tile
                // with the same name.
                if(Bioms[i].tiles[j].name.Equals(tileName)) {
                    return Bioms[i];
                }
            }
        }
        return null;
    }

    public void SpawnHighlights(Unit unit) {
        SpawnHighlights(unit.GetMoveablePos());
    }

    public void SpawnHighlights(List<Vector2Int> positions) {
        foreach(Vector2Int pos in positions) {
            // Cells out of bounds and cells that already have a highlight are skipped.
            if(pos.x >= 0 && pos.x < size.x && pos.y >= 0 && pos.y < size.y) {
                if(!HighlightAtPos(pos)) {
                    Interacable interactable = GameManager.instance.GetInteractable(pos);
                    Color color;
                    // Empty cells get positiv and cells with another player's object get negativ;
                    // cells holding the current player's own objects get no highlight.
                    if(interactable == null) color = positiv;
                    else if(interactable.player != GameManager.instance.currentPlayer) color = negativ;
                    else continue;

                    GameObject highlight = Instantiate(Highlight, worldCanvas.transform);
                    // Offset by half a cell to centre the highlight on the tile.
                    highlight.GetComponent<RectTransform>().anchoredPosition = new Vector2(pos.x + 0.5f, pos.y + 0.5f);
                    highlight.GetComponent<Image>().color = color;
                    

                    Highlights.Add(highlight);
                }
            }
        }
    }

    public void DeleteHighlights() {
        foreach(GameObject highlight in Highlights) {
            Destroy(highlight);
        }
        Highlights.Clear();
    }

    bool HighlightAtPos(Vector2Int pos) {
        for(int i = 0; i < Highlights.Count; i++) {
            Vector3 highPos = Highlights[i].transform.position;
            // Compares the truncated world x and z of each existing highlight with pos.
            Vector2Int p = new Vector2Int((int)highPos.x, (int)highPos.z);
            if(p == pos) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Draws the outline of the square of side 2 * size + 1 centred on the village, with one border
    /// piece per edge cell and two per corner cell.
    /// </summary>
    public void SpawnBorders(VillageController village) {
        // Loops through all sides
        for(int x = -village.size; x <= village.size; x++) {
            for(int y = -village.size; y <= village.size; y++) {
                // absPos puts world x and z into a Vector3's x and y to match the canvas plane;
                // relPos then recovers the loop offsets as its x and z.
                Vector3 absPos = new Vector3(village.transform.position.x + x, village.transform.position.z + y);
                Vector3 relPos = new Vector3(absPos.x, 0f, absPos.y) - village.transform.position;
                // Skips interior cells: at least one offset must have magnitude size.
                if(Mathf.Pow(relPos.x, 2) != Mathf.Pow(village.size, 2) && Mathf.Pow(relPos.z, 2) != Mathf.Pow(village.size, 2)) continue;
                // Corner cell: both offsets have magnitude size. For example, at the top-right
                // corner the two pieces sit half a cell up and half a cell right, at 0 and 90
                // degrees.
                if(Mathf.Pow(relPos.x, 2) == Mathf.Pow(village.size, 2) && Mathf.Pow(relPos.z, 2) == Mathf.Pow(village.size, 2)) {
                    Vector3[] eulerAngles = new Vector3[2];
                    Vector3[] offsets = new Vector3[2];
                    
                    // Covers the corners
                    if(relPos.x == village.size && relPos.z == village.size) {
                        eulerAngles[0] = Vector3.zero;
                        eulerAngles[1] = new Vector3(0f, 90f, 0f);
                        offsets[0] = new Vector3(0f, 0.5f, 0f);
                        offsets[1] = new Vector3(0.5f, 0f, 0f);
                    } else if(relPos.x == -village.size && relPos.z == -village.size) {
                        eulerAngles[0] = new Vector3(0f, 90f, 0f);
                        eulerAngles[1] = Vector3.zero;
                        offsets[0] = new Vector3(-0.5f, 0f, 0f);
                        offsets[1] = new Vector3(0f, -0.5f, 0f);
                    } else if(relPos.x == village.size && relPos.z == -village.size) {
                        eulerAngles[0] = new Vector3(0f, 90f, 0f);
                        eulerAngles[1] = Vector3.zero;
                        offsets[0] = new Vector3(0.5f, 0f, 0f);
                        offsets[1] = new Vector3(0f, -0.5f, 0f);
                    } else if(relPos.x == -village.size && relPos.z == village.size) {
                        eulerAngles[0] = Vector3.zero;
                        eulerAngles[1] = new Vector3(0f, 90f, 0f);
                        offsets[0] = new Vector3(0f, 0.5f, 0f);
                        offsets[1] = new Vector3(-0.5f, 0f, 0f);
                    }

                    for(int i = 0; i < 2; i++) {
                        GameObject border = Instantiate(borderPrefab, worldCanvas.transform);
                        // The -0.01 on z moves pieces slightly off the canvas plane.
                        border.transform.localPosition = absPos + new Vector3(0f, 0f, -0.01f) + offsets[i];
                        border.transform.eulerAngles = eulerAngles[i];
                        border.name = "Village Border " + relPos.ToString();

                    }
                } else {
                    Vector3 offset = Vector3.zero;
                    // Edge cell: one piece half a cell outward, along y for the top and bottom
                    // edges and along x for the left and right edges.
                    if(Mathf.Pow(relPos.x, 2) != Mathf.Pow(village.size, 2)) {
                        if(relPos.z == village.size) {
                            offset.y = 0.5f;
                        } else if(relPos.z == -village.size) {
                            offset.y = -0.5f;
                        }
                    } else if(Mathf.Pow(relPos.z, 2) != Mathf.Pow(village.size, 2)) {
                        if(relPos.x == village.size) {
                            offset.x = 0.5f;
                        } else if(relPos.x == -village.size) {
                            offset.x = -0.5f;
                        }
                    }

                    GameObject border = Instantiate(borderPrefab, worldCanvas.transform);
                    border.transform.localPosition = absPos + new Vector3(0f, 0f, -0.01f) + offset;
                    // Pieces on the top and bottom edges keep 0 degrees; pieces on the left and
                    // right edges are turned 90 degrees about y.
                    if(offset == new Vector3(0f, 0.5f, 0f) || offset == new Vector3(0f, -0.5f, 0f)) {
                        border.transform.eulerAngles = Vector3.zero;
                    } else if(offset == new Vector3(0.5f, 0f, 0f) || offset == new Vector3(-0.5f, 0f, 0f)) {
                        border.transform.eulerAngles = new Vector3(0f, 90f, 0f);
                    }
                    border.name = "Village Border " + relPos.ToString();
                }
            }
        }
    }

    public void SwitchTile(Tile newTile, Vector2Int pos) {
        // The rotation is captured before the old tile is destroyed, so a tile without random
        // rotation keeps the old orientation.
        Vector3 rot = tiles[pos.x, pos.y].transform.eulerAngles;

        Destroy(tiles[pos.x, pos.y]);
        tiles[pos.x, pos.y] = SpawnTile(newTile, pos);
        
        if(!newTile.randomRotation) tiles[pos.x, pos.y].transform.eulerAngles = rot;
        // Focusing the new tile runs OnUnfocus on the previous selection; the assignment implies
        // that TileHandler is an Interacable.
        GameManager.instance.currentPlayer.focus = tiles[pos.x, pos.y].GetComponent<TileHandler>();
    }

    bool EnoughSize() {
        // Example: counts of 4, 4 and 2 need at least 10 cells.
        int totalCount = 0;
        for(int i = 0; i < Bioms.Length; i++) {
            totalCount += Bioms[i].count;
        }
        return totalCount <= size.x * size.y;
    }
}
