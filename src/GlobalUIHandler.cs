/*
 * Holds the screen menus: a pause menu toggled by the Cancel button, a confirmation prompt for
 * settling on a resource tile, a resource panel filled with one button per tile, and the turn
 * counter text.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

public class GlobalUIHandler : MonoBehaviour
{
    [SerializeField]
    TextMeshProUGUI turnInfo = null;
    public GameObject pauseMenu = null;
    public Transform ResearchMenu;
    public ReplaceMenuHandler ReplaceMenu = null;
    public GameObject RecourceUI = null;

    private Settler replaceSource;

    /// <summary>
    /// True if any of the four panels is open.
    /// </summary>
    public bool menuActive {
        get {
            if(pauseMenu.activeSelf) return true;
            else if(ReplaceMenu.gameObject.activeSelf) return true;
            else if(RecourceUI.activeSelf) return true;
            else if(ResearchMenu.gameObject.activeSelf) return true;
            return false;
        }
    }

    private void Update() {
        // Cancel closes an open pause menu, or opens it when no other panel is showing. While
        // another panel is open, it does nothing.
        if(Input.GetButtonDown("Cancel") && (pauseMenu.activeSelf || !menuActive)) {
            pauseMenu.SetActive(!pauseMenu.activeSelf);
        }
    }

    public void Continue() {
        pauseMenu.SetActive(!pauseMenu.activeSelf);
    }

    public void Settings() {

    }

    public void Exit() {
        Application.Quit();
    }

    public void ReplaceTile(Tile tile, Settler source) {
        ReplaceMenu.text = "This action will remove " + tile.name + " from this tile.";
        ReplaceMenu.gameObject.SetActive(true);
        // Kept so that ContinueReplace knows which settler to settle once the player confirms.
        replaceSource = source;
    }

    public void ContinueReplace() {
        if(ReplaceMenu.gameObject.activeSelf) {
            // The tile under the settler is first reset to its biome's base tile, and then Settle
            // turns it into the village.
            GameManager.instance.map.ReplaceToBase(GameManager.instance.ToVector2Int(replaceSource.transform.position));
            ReplaceMenu.gameObject.SetActive(false);
            replaceSource.Settle();
        }
    }

    public void ShowRecourceUI(Tile tile) {
        Debug.Log("test)");
        // Each call appends one button to the panel's first child; HideRecourceUI destroys all of
        // them.
        GameObject but = Instantiate(GameManager.instance.ButtonPrefab, RecourceUI.transform.GetChild(0));
        but.GetComponentInChildren<Button>().onClick.AddListener(delegate{tile.Actions.Invoke();});
        but.transform.Find("Icon").GetComponent<Image>().sprite = tile.recourceIcon;
        RecourceUI.SetActive(true);
    }

    public void HideRecourceUI() {
        foreach(Transform child in RecourceUI.transform.GetChild(0)) {
            Destroy(child.gameObject);
        }
        RecourceUI.SetActive(false);
    }

    public void SetTurnInfo(int current, int max) {
        // Example: 4 and 30 give "Turn 4 / 30".
        turnInfo.text = "Turn " + current + " / " + max;
    }
}
