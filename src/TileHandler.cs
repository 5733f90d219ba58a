/*
 * Places a tile's prefab in the scene and reacts to focus. Start spawns the visual as a child and
 * gives non-village tiles a collider from the prefab mesh. Focus adds a frame and a small bounce.
 * It shows the resource UI only for tiles inside one of the current player's villages. Info signs
 * and frames are created at most once each until destroyed.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using System.Linq;

public class TileHandler : Interacable
{
    public Tile tileInfo;

    GameObject InfoSign;
    GameObject TileFrame;

    void Start()
    {
        Instantiate(tileInfo.tilePrefab, transform);

        // Village tiles get no MeshCollider.
        if (!tileInfo.isVallage)
            gameObject.AddComponent<MeshCollider>().sharedMesh = tileInfo.tilePrefab.GetComponent<MeshFilter>().sharedMesh;

        transform.tag = "Tile";
    }

    public void SpawnInfoSign()
    {
        if (InfoSign == null)
        {
            InfoSign = Instantiate(GameManager.instance.InfoSign, transform);
            InfoSign.GetComponentInChildren<SpriteRenderer>().sprite = tileInfo.recourceIcon;
            // Raises the sign one unit and zeroes its world rotation, whatever the tile's own
            // rotation.
            InfoSign.transform.position += Vector3.up;
            InfoSign.transform.eulerAngles = Vector3.zero;
        }
    }
    public void DespawnInfoSign()
    {
        Destroy(InfoSign);
    }

    public void SpawnTileFrame()
    {
        if (TileFrame == null)
        {
            TileFrame = Instantiate(GameManager.instance.TileFrame, transform);
        }
    }
    public void DespawnTileFrame()
    {
        Destroy(TileFrame);
    }

    public override void OnFocus()
    {
        base.OnFocus();
        SpawnTileFrame();

        float offset = 0.02f;
        // Chains three 0.1 s tweens: up to y=0.02, down to -0.02, then back to 0 with a bounce.
        LeanTween.moveY(gameObject, offset, 0.1f).setEaseOutQuint().setOnComplete(()=> LeanTween.moveY(gameObject, -offset, 0.1f).setEaseOutQuint().setOnComplete(() => LeanTween.moveY(gameObject, 0, 0.1f).setEaseOutBounce()));
        bool IsInVillage = true;
        // Ends true only if a village among the current player's interactables contains this tile.
        // An empty list leaves it true.
        foreach (var interacable in GameManager.instance.currentPlayer.Interactables)
        {
            IsInVillage = true;
            if (interacable is VillageController village)
            {
                if (village.Contains(this))
                {
                    break;
                }
            }
            IsInVillage = false;
        }
        if (IsInVillage)
        {
            // Calls ShowRecourceUI once for each persistent listener on Actions, always with this
            // tile.
            int len = tileInfo.Actions.GetPersistentEventCount();
            for (int i = 0; i < len; i++)
            {
                GameManager.instance.GlobalUI.ShowRecourceUI(tileInfo);
            }
        }
    }
    public override void OnUnfocus()
    {
        DespawnTileFrame();
        GameManager.instance.GlobalUI.HideRecourceUI();
    }
}
