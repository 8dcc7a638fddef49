using UnityEngine;

/// <summary>
/// Carves each level's maze. mazeRoom is indexed [x, y]: 1 is walkable and 0 a wall.
/// </summary>
public class DungeonGenerator : MonoBehaviour
{
	public static int maxDimension = 11;
	public static float tileSize = 0.32f;
	public static int[,] mazeRoom;

	public int elevatorXIndex;
	public int elevatorYIndex;

	// Runs before any Start, since PlayerControl and EnemyGenerator read the maze there.
	void Awake ()
	{
		mazeRoom = new int[maxDimension, maxDimension];
		carve(1, 1);
		// PlayerControl.Start puts the player here, in the outer wall.
		mazeRoom[0, 1] = 1;

		elevatorXIndex = maxDimension - 2;
		elevatorYIndex = maxDimension - 2;
	}

	/// <summary>
	/// Opens the tile, then in random order each closed odd tile two steps away and the wall
	/// between, so every walkable tile can be reached.
	/// </summary>
	void carve(int x, int y)
	{
		int[] xSteps = { 2, -2, 0, 0 };
		int[] ySteps = { 0, 0, 2, -2 };
		int[] order = { 0, 1, 2, 3 };

		mazeRoom[x, y] = 1;
		for (int i = order.Length - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			int swap = order[i];
			order[i] = order[j];
			order[j] = swap;
		}

		foreach (int step in order)
		{
			int nextX = x + xSteps[step];
			int nextY = y + ySteps[step];
			if (nextX > 0 && nextY > 0 && nextX < maxDimension - 1 && nextY < maxDimension - 1 && mazeRoom[nextX, nextY] == 0)
			{
				mazeRoom[x + xSteps[step] / 2, y + ySteps[step] / 2] = 1;
				carve(nextX, nextY);
			}
		}
	}
}
