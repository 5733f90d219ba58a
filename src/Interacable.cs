/*
 * Base class for anything a player owns and can select. Child canvases are collected in Awake and
 * hidden, shown on focus, and hidden again on unfocus, which also clears the map's move
 * highlights.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class Interacable : MonoBehaviour
{
    [HideInInspector]
    public Player player;

    protected void ShowUI(bool b) {
        if(ui.Count > 0) {
            foreach(GameObject u in ui) {
                u.SetActive(b);
            }
        }
    }

    private List<GameObject> ui = new List<GameObject>();

    public bool hideUI = true;
    public bool cameraTarget = false;

    private void Awake() {
        // Gets all canvases
        foreach(Transform child in transform) {
            if(child.GetComponent<Canvas>() != null) ui.Add(child.gameObject);
        }
        ShowUI(false);
    }

    /// <summary>
    /// Called by Player.StartTurn for each owned object; does nothing unless overridden.
    /// </summary>
    public virtual void StartTurn() {}
    
    public virtual void OnFocus() {
        ShowUI(true);
    }

    public virtual void OnUnfocus() {
        if(ui.Count > 0) ShowUI(false);
        GameManager.instance.map.DeleteHighlights();
    }
}
