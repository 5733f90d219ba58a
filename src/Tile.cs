/*
 * Asset describing one tile type: its prefab, standability, village and resource flags, icon, and
 * the events run for it.
 */
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(fileName = "Tile", menuName = "Custom/Tile")]
public class Tile : ScriptableObject
{
    [HideInInspector] public GameObject tilePrefab;
    [HideInInspector] public bool standable;
    [HideInInspector] public int prop;
    [HideInInspector] public bool isVallage;
    [HideInInspector] public Sprite recourceIcon;

    /// <summary>
    /// TileHandler shows the resource UI once per persistent listener here, so with no listeners
    /// nothing shows.
    /// </summary>
    [Space]
    public UnityEvent Actions;

    [HideInInspector] public bool randomRotation = true;

    [HideInInspector] public bool IsRecource = false;
    [HideInInspector] public bool advanced = false;
    [HideInInspector] public float countPerHoundred = 0;
    [HideInInspector] public int distance = 0;
}
