/*
 * Finds grid paths over the MapController's tiles and measures their length. The constructor fills
 * a node grid with each tile's standability. FindPath then expands from the start to its eight
 * neighbours, choosing the open node with the lowest fCost each time. It returns a stack with the
 * start on top, or null. totalCost then pops that stack to sum the Euclidean step lengths.
 * openList and closedList are rebuilt at the start of every FindPath call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Pathfinder
{
	private Node[,] nodes;
	private List<Node> openList;
	private List<Node> closedList;

	private MapController map;

	public Pathfinder(MapController map)
	{
		this.map = map;
		nodes = new Node[map.size.x, map.size.y];
		for(int i = 0; i < map.size.x; i++)
        {
			for(int j = 0; j < map.size.y; j++)
            {
				nodes[i,j] = new Node(new Vector2Int(i,j), map.TileStandable(new Vector2Int(i, j)));
            }
        }
	}

	public Stack<Vector2Int> FindPath(Vector2Int startPos, Vector2Int targetPos)
    {
		// Both ends must be standable, or no search is made.
		if (!map.TileStandable(startPos) || !map.TileStandable(targetPos)) return null;

		openList = new List<Node>();
		closedList = new List<Node>();

		openList.Add(nodes[startPos.x, startPos.y]);

		// Caps the search at 1000 expansions. A target not reached within that many closed nodes
		// yields null.
		for(int i = 0; i < 1000; i++)
        {
			if (openList.Count == 0) return null;

			Node current = GetLowestF(openList);
			Close(current);

			if(current.pos == targetPos)
            {
				// Walks parent links back from the target, pushing each position. The start ends
				// up on top, so popping yields the path in walking order.
				Stack<Vector2Int> path = new Stack<Vector2Int>();
				current = nodes[targetPos.x, targetPos.y];
				path.Push(current.pos);
				while(current.pos != startPos)
                {
					path.Push(current.parent.pos);
					current = current.parent;
                }
				return path;
            }
			else
			{
				List<Node> childs = new List<Node>();
				List<Vector2Int> directions = new List<Vector2Int>{
					new Vector2Int(0, -1), new Vector2Int(0, 1),
					new Vector2Int(-1, 0), new Vector2Int(1, 0),
					new Vector2Int(-1, -1), new Vector2Int(-1, 1),
					new Vector2Int(1, -1), new Vector2Int(1, 1)
				};

				foreach(Vector2Int dir in directions)
                {
					Vector2Int next = current.pos + dir;
					if(next.x >= 0 && next.x <= map.size.x-1 && next.y >= 0 && next.y <= map.size.y-1)
                    {
						// Each in-bounds neighbour gets a fresh Node in the grid, with walkability
						// read again from the map.
						nodes[next.x, next.y] = new Node(next, map.TileStandable(next), current);

						if(!nodes[next.x, next.y].walkable) continue;

						// Closed nodes are matched by position with a linear scan.
						if (closedList.Exists(node => node.pos == next))
							continue;

						childs.Add(nodes[next.x,next.y]);
					}
                }

                foreach (Node child in childs)
                {
					child.parent = current;
					// Every step costs 1, diagonal or straight. The heuristic is squared distance.
					// For a target at (3,4), the child (1,1) gets g=1 and h=4+9=13, so f=14.
					child.gCost = current.gCost + 1;
					child.hCost = Mathf.Pow(child.pos.x - targetPos.x, 2f) + Mathf.Pow(child.pos.y - targetPos.y , 2f);

					openList.Add(child);
                }

			}
		}

		return null;
    }

	/// <summary>
	/// Pops the whole stack, leaving the path empty.
	/// </summary>
	public float totalCost(Stack<Vector2Int> path)
    {
		if (path.Count == 0) return 0;

		Vector2Int first = path.Pop();
		float totalCost = 0f;
		while(path.Count > 0)
        {
			Vector2Int second = path.Pop();
			// Diagonal steps add sqrt(2), about 1.414, and straight steps add 1.
			totalCost += Mathf.Sqrt(Mathf.Pow(second.x-first.x, 2f) + Mathf.Pow(second.y-first.y, 2f));
			first = second;
		}
		return totalCost;
    }

	private void Close(Node node)
    {
		openList.Remove(node);
		closedList.Add(node);
    }

	/// <summary>
	/// Ties keep the earliest entry. The list must be non-empty, which FindPath checks before
	/// calling.
	/// </summary>
	Node GetLowestF(List<Node> list)
    {
		int LowestId = 0;

		for(int i = 0; i < list.Count; i++)
        {
			if (list[i].fCost < list[LowestId].fCost)
				LowestId = i;
        }

		return list[LowestId];
    }

	class Node
    {
		public Vector2Int pos;
		public bool walkable;

		public Node parent = null;

		public float gCost = 0;
		public float hCost = 0;

		public Node(Vector2Int pos, bool walkable = true, Node parent = null)
        {
			this.pos = pos;
			this.walkable = walkable;
        }

		/// <summary>
		/// Sum of step count so far and the squared-distance estimate; GetLowestF picks by it.
		/// </summary>
		public float fCost
        {
			get { return gCost + hCost; }
        }

		public override string ToString()
		{
			return "gCost: " + gCost + " | hCost: " + hCost + " | fCost: " + fCost + " | parent: " + parent + " | pos: " + pos;
			}
    }
}
