/*
 * Owns a player's objects, its one selected object and its researched technologies. GameManager
 * calls StartTurn when this player's turn begins.
 */
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour
{
    private readonly List<Interacable> _interactables = new List<Interacable>();
    public List<Interacable> Interactables {
        get {
            return _interactables;
        }
    }

    List<Technologies> researchedTech = new List<Technologies>();

    private Interacable _focus;
    public Interacable focus {
        get {
            return _focus;
        }
        set {
            // Only a change fires callbacks: the old selection gets OnUnfocus before the new one
            // gets OnFocus, and null clears the selection without any OnFocus.
            if(_focus != value) {
                if(_focus != null) _focus.OnUnfocus();
                _focus = value;
                if(_focus != null) _focus.OnFocus();
            }
        }
    }

    public void StartTurn() {
        // Moves are reset before each object's StartTurn runs.
        ResetMoves();
        foreach(Interacable interactable in _interactables) {
            interactable.StartTurn();
        }
    }

    public void ResetMoves() {
        for(int i = 0; i < _interactables.Count; i++) {
            Unit unit = _interactables[i].GetComponent<Unit>();
            if(unit != null) {
                // Each unit's moves go back to 0, and its reachable positions are recalculated.
                unit.moves = 0;
                unit.UpdateMoveablePos();
            }
        }
    }

    public void AddInteractable(Interacable i) {
        // Sets the owner back-reference that Despawn and highlight colouring rely on.
        i.player = this;
        _interactables.Add(i);
    }

    public void RemoveInteractable(Interacable i) {
        _interactables.Remove(i);
    }

    public override string ToString()
    {
        return base.ToString() + " [name: " + name + "]";
    }

    public void Research(Technologies technologiy) {
        // Adding only when absent keeps each technology in the list once.
        if(!IsResearched(technologiy)) researchedTech.Add(technologiy);
    }

    public bool IsResearched(Technologies technology) {
        return researchedTech.Contains(technology);
    }
}
