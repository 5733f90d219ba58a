/*
 * Runs the match: on start it builds the map, creates a pathfinder over it and one Player object
 * per entry in playerNames, each given a settler on a random standable tile. Every unit or
 * building lives as a child of its owner's transform at world position (x, 0, y), so grid lookups
 * scan those children and compare positions. NextTurn rotates the current player and counts
 * rounds, and other scripts reach the manager through the static instance.
 */
using System;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; any later GameManager only logs a warning and leaves this field
    /// unchanged.
    /// </summary>
    public static GameManager instance;

    private void Awake() {
        if(instance != null) {
            Debug.LogWarning("More than one instance of GameManager found!");
            return;
        }

        instance = this;
    }

    public string[] playerNames;

    public MapController map;
    public Pathfinder pathfinder;

    [HideInInspector]
    public int currentTurn;
    public readonly int maxTurn = 30;
    private Player _currentPlayer;
    private Player[] players;

    public Player currentPlayer {
        get {
            return _currentPlayer;
        }
    }
    

    // UI and other
    [Header("UI/UX")]
    public GlobalUIHandler GlobalUI;

    public GameObject InfoSign;

    public GameObject TileFrame;

    public GameObject ButtonPrefab;


    // Prefabs
    [Header("Unit Prefabs")]
    public Unit Settler;

    /// <summary>
    /// Order matters: the map must be built before the pathfinder is created from it and before
    /// SpawnPlayers asks it for standable tiles.
    /// </summary>
    private void Start() {
        currentTurn = 1;
        GlobalUI.SetTurnInfo(currentTurn, maxTurn);

        map.Build();
        pathfinder = new Pathfinder(map);
        SpawnPlayers();
    }

    private void SpawnPlayers() {
        players = new Player[playerNames.Length];
        
        for(int  i = 0; i < playerNames.Length; i++) {
            players[i] = new GameObject(playerNames[i] + " (Player)").AddComponent<Player>();
            players[i].transform.parent = transform;

            Vector2Int pos;
            // Draws random cells until one whose tile is standable is found.
            do {
                pos = new Vector2Int(UnityEngine.Random.Range(0, map.size.x), UnityEngine.Random.Range(0, map.size.y));
            } while(!map.getTile(pos).standable);
            SpawnInteractable(Settler, pos, players[i]);
        }

        // Player 0 takes the first turn.
        _currentPlayer = players[0];
    }

    public void SpawnInteractable(Interacable interactablePrefab, Vector2Int pos, Player player = null) {
        // Without an explicit owner, the new object goes to the player whose turn it is.
        if(player == null) player = _currentPlayer;
        
        // It is parented under its owner so that GetInteractable and GetUnit find it by scanning
        // that player's children.
        Interacable myInteractable = Instantiate(interactablePrefab.gameObject, player.transform).GetComponent<Interacable>();
        myInteractable.transform.position = new Vector3(pos.x, 0, pos.y);

        player.AddInteractable(myInteractable);
    }

    public void NextTurn() {
        int playerIndex = 0;
        if(players.Length > 1) {
            // Example with three players: index 2 plus one is 3, which wraps to 0.
            playerIndex = GetPlayerIndex(_currentPlayer) + 1;
            if(playerIndex >= players.Length) playerIndex = 0;

            // Clearing focus calls OnUnfocus on the old selection, which hides its UI and the map
            // highlights.
            _currentPlayer.focus = null;
            _currentPlayer = players[playerIndex];
        }

        // A new round starts whenever play wraps back to player 0. With a single player this
        // happens on every call.
        if(playerIndex == 0) {
            currentTurn++;
            GlobalUI.SetTurnInfo(currentTurn, maxTurn);
        }
        _currentPlayer.StartTurn();
    }

    public void Despawn(Interacable interactable) {
        interactable.player.RemoveInteractable(interactable);
        Destroy(interactable.gameObject);
    }

    /// <summary>
    /// Scans every player's children in order and returns the first whose position equals (x, 0,
    /// y), or null if none matches.
    /// </summary>
    public Interacable GetInteractable(Vector2Int pos) {
        for(int i = 0; i < players.Length; i++) {
            foreach(Transform child in players[i].transform) {
                Interacable interactable = child.GetComponent<Interacable>();
                if(interactable != null) {
                    if(interactable.transform.position == new Vector3(pos.x, 0 , pos.y)) return interactable;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Uses the same scan as GetInteractable but only matches children that carry a Unit component.
    /// </summary>
    public Unit GetUnit(Vector2Int pos) {
        for(int i = 0; i < players.Length; i++) {
            foreach(Transform child in players[i].transform) {
                Unit unit = child.GetComponent<Unit>();
                if(unit != null) {
                    if(unit.transform.position == new Vector3(pos.x, 0 , pos.y)) return unit;
                }
            }
        }
        return null;
    }

    public Vector2Int ToVector2Int(Vector3 pos) {
        // The casts truncate toward zero, so (3.9, 0, 2.1) gives (3, 2); the y value is dropped.
        return new Vector2Int((int) pos.x, (int) pos.z);
    }

    public Vector3 ToVector3(Vector2Int pos) {
        return new Vector3(pos.x, 0, pos.y);
    }

    private int GetPlayerIndex(Player player) {
        for(int i = 0; i < players.Length; i++) {
            if(player.Equals(players[i])) return i;
        }
        // Reached when the player is not in the array; ToString puts the player's name into the
        // message.
        throw new Exception(player + " is not in the players array!");
    }
}
