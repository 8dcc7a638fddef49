using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places the enemies of a level and plays their turn.
/// </summary>
public class EnemyGenerator : MonoBehaviour
{
	/// <summary>
	/// An enemy is only a tile and whether it has surrendered.
	/// </summary>
	class Enemy
	{
		public int xIndex;
		public int yIndex;
		public bool hasSurrendered;
	}

	public GameObject playerObject;
	public int enemyCount = 4;

	List<Enemy> enemies = new List<Enemy>();
	PlayerControl player;

	void Start ()
	{
		player = playerObject.GetComponent<PlayerControl>();
		DungeonGenerator dungeonGenerator = GetComponent<DungeonGenerator>();

		while (enemies.Count < enemyCount)
		{
			int x = Random.Range(0, DungeonGenerator.maxDimension);
			int y = Random.Range(0, DungeonGenerator.maxDimension);
			// (0, 1) is where PlayerControl.Start puts the player.
			bool isStartOrElevator = (x == 0 && y == 1) || (x == dungeonGenerator.elevatorXIndex && y == dungeonGenerator.elevatorYIndex);
			if (DungeonGenerator.mazeRoom[x, y] == 1 && !isStartOrElevator && isTileClearOfUnits(x, y))
			{
				enemies.Add(new Enemy { xIndex = x, yIndex = y });
			}
		}
	}

	Enemy findEnemy(int xIndex, int yIndex)
	{
		return enemies.Find(enemy => enemy.xIndex == xIndex && enemy.yIndex == yIndex);
	}

	int distanceToPlayer(Enemy enemy)
	{
		return Mathf.Abs(player.xIndex - enemy.xIndex) + Mathf.Abs(player.yIndex - enemy.yIndex);
	}

	public bool isTileClearOfUnits(int xIndex, int yIndex)
	{
		return findEnemy(xIndex, yIndex) == null;
	}

	/// <summary>
	/// Every enemy within 3 + voiceStat tiles surrenders. Returns how many surrendered now.
	/// </summary>
	public int bullhornEnemies(int voiceStat)
	{
		int surrendered = 0;
		foreach (Enemy enemy in enemies)
		{
			if (!enemy.hasSurrendered && distanceToPlayer(enemy) <= 3 + voiceStat)
			{
				enemy.hasSurrendered = true;
				surrendered++;
			}
		}
		return surrendered;
	}

	/// <summary>
	/// An enemy that has surrendered is taken away; one that has not stays.
	/// </summary>
	public bool canTouchEnemy(int xIndex, int yIndex)
	{
		Enemy enemy = findEnemy(xIndex, yIndex);
		if (enemy != null && enemy.hasSurrendered)
		{
			enemies.Remove(enemy);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Enemies act only on the last action point of the player's turn: each one next to the player
	/// hits it, and each other steps toward it, along the longer distance first.
	/// </summary>
	public void enemyTurn(int actionPoints)
	{
		if (actionPoints != 1)
		{
			return;
		}

		foreach (Enemy enemy in enemies)
		{
			if (enemy.hasSurrendered || player.currentHealth <= 0)
			{
				continue;
			}

			int xDistance = player.xIndex - enemy.xIndex;
			int yDistance = player.yIndex - enemy.yIndex;
			if (distanceToPlayer(enemy) == 1)
			{
				player.takeDamage(1, ProjectileBehavior.DamageType.Melee, false);
			}
			else if (Mathf.Abs(xDistance) >= Mathf.Abs(yDistance))
			{
				if (!tryStep(enemy, getStep(xDistance), 0))
				{
					tryStep(enemy, 0, getStep(yDistance));
				}
			}
			else if (!tryStep(enemy, 0, getStep(yDistance)))
			{
				tryStep(enemy, getStep(xDistance), 0);
			}
		}
	}

	static int getStep(int distance)
	{
		return distance > 0 ? 1 : distance < 0 ? -1 : 0;
	}

	/// <summary>
	/// Moves onto an in-bounds walkable tile clear of units. A zero step finds the enemy itself
	/// there, and fails.
	/// </summary>
	bool tryStep(Enemy enemy, int xStep, int yStep)
	{
		int x = enemy.xIndex + xStep;
		int y = enemy.yIndex + yStep;
		if (x < 0 || y < 0 || x >= DungeonGenerator.maxDimension || y >= DungeonGenerator.maxDimension || DungeonGenerator.mazeRoom[x, y] == 0 || !isTileClearOfUnits(x, y))
		{
			return false;
		}

		enemy.xIndex = x;
		enemy.yIndex = y;
		return true;
	}

	public void killAllEnemies()
	{
		enemies.Clear();
	}
}
