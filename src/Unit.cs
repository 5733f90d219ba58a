/*
 * Base for map units that move over grid tiles within a per-turn move budget. UpdateMoveablePos
 * fills moveablePos with tiles whose path cost fits the moves left. CanMoveTo checks against that
 * list. MoveTo charges moves and sets a target that FixedUpdate eases toward. Starting a move
 * clears the list and the highlights, and stopping rebuilds both, so the list stays empty while
 * moving.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class Unit : Interacable
{
    public int movesPerTurn = 1;
    public int moves = 0;

    public UnitStats stats;

    Vector3 targetPos;

    [HideInInspector]
    public GameObject mesh;

    bool isMoving;

    List<Vector2Int> moveablePos;

    public abstract void OnAction(Button button);

    void Start()
    {
        targetPos = transform.position;
        mesh = transform.GetComponentInChildren<MeshRenderer>().gameObject;
        moveablePos = new List<Vector2Int>();
        UpdateMoveablePos();
    }

    void OnDestroy()
    {
        GameManager.instance.map.DeleteHighlights();
    }

    void FixedUpdate()
    {
        // Each fixed step covers 20% of the remaining distance, snapping once within 0.01.
        // isMoving makes OnStartMoving and OnStopMoving fire only on transitions.
        if (Vector3.Distance(transform.position, targetPos) > 0.01f)
        {
            transform.position = Vector3.Lerp(transform.position, targetPos, 0.2f);
            if (!isMoving) OnStartMoving();
        }
        else
        {
            transform.position = targetPos;
            if (isMoving) OnStopMoving();
        }
    }

    public override void StartTurn()
    {
        if (player.focus == this)
        {
            GameManager.instance.map.SpawnHighlights(this);
        }
    }

    public void MoveTo(Vector3 pos)
    {
        // oldPos is the previous target, which gives the facing direction.
        Vector3 oldPos = targetPos;
        targetPos = pos;
        UpdateRotation(oldPos);

        // Charges the rounded-up straight-line distance. A diagonal step of length 1.414 costs 2
        // moves.
        float deltaTiles = Vector2Int.Distance(GameManager.instance.ToVector2Int(pos), GameManager.instance.ToVector2Int(transform.position));
        moves += Mathf.CeilToInt(deltaTiles);
    }

    public void SetColor(Color color)
    {
        // Colours the second material of the first child Renderer, so that renderer needs at least
        // two materials.
        GetComponentInChildren<Renderer>().materials[1].color = color;
    }

    public override void OnFocus()
    {
        if (GameManager.instance.currentPlayer == player)
        {
            base.OnFocus();

            // Highlights appear only for the owner's units with at least one move left.
            if (MovesLeft(1)) GameManager.instance.map.SpawnHighlights(this);
        }
    }

    public override void OnUnfocus()
    {
        base.OnUnfocus();
        GameManager.instance.map.DeleteHighlights();
    }

    /// <summary>
    /// With movesPerTurn 1 and moves 0, MovesLeft(1) is true but MovesLeft(1.414) is false.
    /// </summary>
    protected bool MovesLeft(float requiredMoves)
    {
        return movesPerTurn - moves >= requiredMoves;
    }

    void OnStartMoving()
    {
        isMoving = true;
        GameManager.instance.map.DeleteHighlights();
        moveablePos.Clear();
    }

    void OnStopMoving()
    {
        isMoving = false;
        UpdateMoveablePos();
        GameManager.instance.map.SpawnHighlights(this);
    }

    public void UpdateMoveablePos()
    {
        // Searches the (2*fpt+1) square minus the unit's own tile.
        int fpt = stats.fpt;

        // Checks every cell in a square of radius fpt. With fpt 1, that is eight neighbours.
        MapController Map = GameManager.instance.map;

        for (int i = -fpt; i <= fpt; i++)
        {
            for (int j = -fpt; j <= fpt; j++)
            {
                int x = (int)(transform.localPosition.x + i);
                int y = (int)(transform.localPosition.z + j);
                if (i != 0 || j != 0)
                {
                    if(x >= 0 && x < Map.size.x && y >= 0 && y < Map.size.y)
                    {
                        GameObject cell = Map.tiles[x, y];
                        if (cell != null && Map.TileStandable(new Vector2Int(x,y)))
                        {
                            // A neighbour is added only if a path exists and its cost fits the
                            // moves left. With one move, a diagonal neighbour costs 1.414 and is
                            // left out.
                            Vector2Int start = new Vector2Int((int)transform.position.x, (int)transform.position.z);
                            Vector2Int target = new Vector2Int(x, y);
                            Stack<Vector2Int> path = GameManager.instance.pathfinder.FindPath(start, target);
                            if (path != null)
                            {
                                // totalCost empties the path stack, which is not used again.
                                if (MovesLeft(GameManager.instance.pathfinder.totalCost(path)))
                                {
                                    moveablePos.Add(new Vector2Int(x, y));
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    public bool CanMoveTo(Vector3 pos)
    {
        if (MovesLeft(1))
        {
            for (int i = 0; i < moveablePos.Count; i++)
            {
                // Needs exact float equality, so pos must lie on whole-number x and z.
                if (pos.x == moveablePos[i].x && pos.z == moveablePos[i].y)
                    return true;
            }
        }
        
        return false;
    }

    void UpdateRotation(Vector3 oldPos)
    {
        // Reduces the delta to per-axis signs. The eight directions then map to four yaw angles,
        // with diagonals sharing one. A zero delta leaves the rotation unchanged.
        Vector3 delta = targetPos - oldPos;
        if (delta.x > 0) delta.x = 1;
        if (delta.x < 0) delta.x = -1;
        if (delta.z > 0) delta.z = 1;
        if (delta.z < 0) delta.z = -1;

        if(delta.Equals(new Vector3(-1,0,0)))
        {
            mesh.transform.rotation = Quaternion.Euler(Vector3.zero);
        }
        else if (delta.Equals(new Vector3(-1, 0, 1)))
        {
            mesh.transform.rotation = Quaternion.Euler(Vector3.zero);
        }
        else if (delta.Equals(new Vector3(1, 0, 0)))
        {
            mesh.transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
        }
        else if (delta.Equals(new Vector3(1, 0, -1)))
        {
            mesh.transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
        }
        else if (delta.Equals(new Vector3(0, 0, -1)))
        {
            mesh.transform.rotation = Quaternion.Euler(new Vector3(0, 270, 0));
        }
        else if (delta.Equals(new Vector3(-1, 0, -1)))
        {
            mesh.transform.rotation = Quaternion.Euler(new Vector3(0, 270, 0));
        }
        else if (delta.Equals(new Vector3(0, 0, 1)))
        {
            mesh.transform.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
        }
        else if (delta.Equals(new Vector3(1, 0, 1)))
        {
            mesh.transform.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
        }
    }

    /// <summary>
    /// Returns the live list, so callers see later Clear and Add calls.
    /// </summary>
    public List<Vector2Int> GetMoveablePos()
    {
        return moveablePos;
    }
}
