/*
 * Unit stats; fpt is the movement search radius Unit uses.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitStats", menuName = "Custom/UnitStats")]
public class UnitStats : ScriptableObject
{
    public int fpt = 0;
    public float defense = 0f;
    public float attack = 0f;
}
