/*
 * Asset grouping a biome's tiles, border tile, village tile and count.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Biom", menuName = "Custom/Biom")]
public class Biom : ScriptableObject
{
    public Tile[] tiles;
    public Tile borderTile;
    public Tile village;
    public int count = 0;
}
