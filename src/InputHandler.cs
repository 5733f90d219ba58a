using UnityEngine;

/// <summary>
/// Turns a left click into a move of the focused unit, or a new focus for the current player.
/// </summary>
public class InputHandler : MonoBehaviour
{
    private void Update() {
        if(!Input.GetMouseButtonDown(0)) return;

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if(Physics.Raycast(ray, out RaycastHit hit)) {
            Player player = GameManager.instance.currentPlayer;
            Unit unit = player.focus as Unit;
            if(unit != null && hit.transform.tag == "Tile" && unit.CanMoveTo(hit.transform.position)) {
                unit.MoveTo(hit.transform.position);
            } else {
                player.focus = hit.transform.GetComponentInParent<Interacable>();
            }
        }
    }
}
