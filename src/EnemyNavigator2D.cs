using System.Collections.Generic;
using UnityEngine;
using Cell = (int x, int y);

/// <summary>
/// Steers a foe around obstacles: straight at the destination when nothing is in the way, else
/// along a breadth-first path over a grid of cells that keep clearance from every obstacle.
/// </summary>
public class EnemyNavigator2D : MonoBehaviour
{
    [Header("Obstacles")]
    public LayerMask obstacleLayers;
    public float clearance = 0.5f;

    [Header("Grid Path")]
    public float cellSize = 0.5f;
    [Tooltip("How many cells the search reaches from the start in each direction")]
    public int searchRange = 24;
    public float repathInterval = 0.5f;

    private static readonly Cell[] neighbourOffsets = { (1, 0), (-1, 0), (0, 1), (0, -1) };

    private readonly List<Vector2> path = new List<Vector2>();
    private Vector2 pathDestination;
    private float nextRepathTime;

    public Vector2 GetDirection(Vector2 position, Vector2 destination)
    {
        Vector2 toDestination = destination - position;

        if (Physics2D.Raycast(position, toDestination, toDestination.magnitude, obstacleLayers).collider == null)
        {
            return toDestination.normalized;
        }

        if (Time.time >= nextRepathTime || (destination - pathDestination).magnitude > cellSize)
        {
            FindPath(position, destination);
            pathDestination = destination;
            nextRepathTime = Time.time + repathInterval;
        }

        // A quarter cell is more than a frame's step at foe speeds, so a waypoint is never overshot.
        while (path.Count > 0 && (path[0] - position).magnitude <= cellSize * 0.25f)
        {
            path.RemoveAt(0);
        }

        return path.Count > 0 ? (path[0] - position).normalized : toDestination.normalized;
    }

    public void ClearPath()
    {
        path.Clear();
        // The next blocked request searches at once instead of walking straight until the interval.
        nextRepathTime = 0f;
    }

    private void FindPath(Vector2 start, Vector2 destination)
    {
        path.Clear();
        Cell startCell = ToCell(start);
        Cell goalCell = ToCell(destination);
        Dictionary<Cell, Cell> cameFrom = new Dictionary<Cell, Cell> { [startCell] = startCell };
        Queue<Cell> frontier = new Queue<Cell>();
        frontier.Enqueue(startCell);

        while (frontier.Count > 0)
        {
            Cell cell = frontier.Dequeue();

            if (cell == goalCell)
            {
                for (Cell step = goalCell; step != startCell; step = cameFrom[step])
                {
                    path.Insert(0, ToPosition(step));
                }

                return;
            }

            foreach (Cell offset in neighbourOffsets)
            {
                Cell next = (cell.x + offset.x, cell.y + offset.y);

                if (cameFrom.ContainsKey(next)
                    || Mathf.Abs(next.x - startCell.x) > searchRange
                    || Mathf.Abs(next.y - startCell.y) > searchRange)
                {
                    continue;
                }

                // The destination's own cell is where the target stands, so it is taken even when
                // the target stands close to a wall.
                if (next != goalCell
                    && Physics2D.OverlapCircleAll(ToPosition(next), clearance, obstacleLayers).Length > 0)
                {
                    continue;
                }

                cameFrom[next] = cell;
                frontier.Enqueue(next);
            }
        }
    }

    private Cell ToCell(Vector2 position)
    {
        return (Mathf.RoundToInt(position.x / cellSize), Mathf.RoundToInt(position.y / cellSize));
    }

    private Vector2 ToPosition(Cell cell)
    {
        return new Vector2(cell.x * cellSize, cell.y * cellSize);
    }
}
