/*
 * A unit that turns its tile into its biome's village tile and then removes itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class Settler : Unit
{
    public void Settle() {
        Vector2Int pos = GameManager.instance.ToVector2Int(transform.position);
        Biom biom = GameManager.instance.map.getBiom(pos);
        Tile village = biom.village;
        // If the biome has no village tile, only a warning is logged and the settler stays.
        if(village != null) {
            
            GameManager.instance.map.SwitchTile(village, pos);
            // SwitchTile has already moved focus to the new tile before the settler is destroyed.
            GameManager.instance.Despawn(this);
        } else Debug.LogWarning("Village for the biom: " + biom.name + " not assigned");
    }

    public override void OnAction(Button button) {
        if(MovesLeft(1)) {
            if(button.gameObject.name.Equals("Settle")) {
                Tile before = GameManager.instance.map.getTile(GameManager.instance.ToVector2Int(transform.position));
                // Resource tiles ask for confirmation first; GlobalUIHandler.ContinueReplace then
                // resets the tile and calls Settle.
                if(before.IsRecource) {

                    GameManager.instance.GlobalUI.ReplaceTile(before, this);

                } else {
                    Settle();
                }
            }
        }
    }
}
