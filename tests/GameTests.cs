using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The stand-in engine is static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds the scene "main" and plays it through the stand-in's frames and button presses.
/// </summary>
public class GameTests
{
	/// <summary>
	/// Replaces the carved maze before any Start: walls everywhere but the player's start and the
	/// given tiles, and one enemy on each of those.
	/// </summary>
	class Layout : MonoBehaviour
	{
		public int[] enemyTiles;

		void Awake ()
		{
			DungeonGenerator.mazeRoom = new int[DungeonGenerator.maxDimension, DungeonGenerator.maxDimension];
			DungeonGenerator.mazeRoom[0, 1] = 1;
			for (int i = 0; i < enemyTiles.Length; i += 2)
			{
				DungeonGenerator.mazeRoom[enemyTiles[i], enemyTiles[i + 1]] = 1;
			}
		}
	}

	string loadedLevel;

	public GameTests()
	{
		// xUnit makes a new instance for each test, so this drops objects and timers left by the
		// previous test.
		Engine.Clear();
		// This writes an empty PlayerPrefs.txt, so no saved level or health reaches
		// PlayerControl.Start.
		PlayerPrefs.DeleteAll();
		// An axis holds across frames and tests, so it is centred again here.
		Input.SetAxis("ForwardBackwardAxis", 0);
		AudioSource.playedClipNames.Clear();
		// A fixed seed makes the maze carving and enemy placement repeat from run to run.
		Random.seed = 1;
		// Records every requested level, but builds a scene only for "main", so after any other
		// name the engine stays empty.
		Engine.onLoadLevel = levelName =>
		{
			loadedLevel = levelName;
			if (levelName == "main")
			{
				Scene.build();
			}
		};
	}

	/// <summary>
	/// The arguments are x, y pairs: start(0, 2) opens (0, 2) and puts the one enemy there.
	/// </summary>
	static PlayerControl start(params int[] enemyTiles)
	{
		Scene.build();
		// This is added after the scene, so its Awake runs after DungeonGenerator's and its maze
		// replaces the carved one.
		new GameObject("Layout").AddComponent<Layout>().enemyTiles = enemyTiles;
		// Start's placement loop ends only when this many enemies stand on distinct walkable
		// tiles, so the count must match the pairs given.
		enemyGenerator().enemyCount = enemyTiles.Length / 2;
		Engine.RunFrame();
		return player();
	}

	static PlayerControl player()
	{
		return GameObject.Find("Player").GetComponent<PlayerControl>();
	}

	static EnemyGenerator enemyGenerator()
	{
		return GameObject.Find("Master").GetComponent<EnemyGenerator>();
	}

	/// <summary>
	/// The button counts as down for this one frame only, because RunFrame clears presses at its
	/// end.
	/// </summary>
	static void press(string button)
	{
		Input.PressButton(button);
		Engine.RunFrame();
	}

	/// <summary>
	/// Runs frames until frame times deltaTime reaches seconds, about 60 frames per second, so
	/// Invoke and Destroy timers due in that span fire.
	/// </summary>
	static void runSeconds(float seconds)
	{
		for (int frame = 0; frame * Time.deltaTime < seconds; frame++)
		{
			Engine.RunFrame();
		}
	}

	static string status(PlayerControl player)
	{
		return "level " + player.level + ", turn " + player.turn + ", health " + player.currentHealth + ", ammo " + player.currentAmmo
			+ ", bullhorns " + player.currentBullhorns + ", points " + player.currentActionPoints
			+ ", tile " + player.xIndex + " " + player.yIndex + " " + player.playerFacing;
	}

	/// <summary>
	/// Scans x, then y, so tiles come sorted by x and then y, such as "1 1, 2 1, 4 3, 6 5".
	/// </summary>
	static string enemyTiles()
	{
		List<string> tiles = new List<string>();
		for (int x = 0; x < DungeonGenerator.maxDimension; x++)
		{
			for (int y = 0; y < DungeonGenerator.maxDimension; y++)
			{
				if (!enemyGenerator().isTileClearOfUnits(x, y))
				{
					tiles.Add(x + " " + y);
				}
			}
		}
		return string.Join(", ", tiles);
	}

	/// <summary>
	/// Counts draws from the last OnGUI pass only, since RunFrame clears the list before each pass.
	/// </summary>
	static int drawnCount(string textureName)
	{
		return GUI.textureNames.Count(name => name == textureName);
	}

	// The game classes that the scene joins.

	[Fact]
	public void mazeConnectsStartElevatorAndEveryWalkableTile()
	{
		Scene.build();
		// One frame runs DungeonGenerator.Awake with seed 1; there is no Layout here.
		Engine.RunFrame();

		int[,] maze = DungeonGenerator.mazeRoom;
		bool[,] reached = new bool[DungeonGenerator.maxDimension, DungeonGenerator.maxDimension];
		// A flood fill from the start tile (0, 1). Neighbours are pushed unchecked, and bounds,
		// walls and repeats are rejected when popped.
		Stack<int[]> open = new Stack<int[]>();
		open.Push(new[] { 0, 1 });
		while (open.Count > 0)
		{
			int[] tile = open.Pop();
			int x = tile[0], y = tile[1];
			if (x >= 0 && y >= 0 && x < DungeonGenerator.maxDimension && y < DungeonGenerator.maxDimension && maze[x, y] == 1 && !reached[x, y])
			{
				reached[x, y] = true;
				open.Push(new[] { x + 1, y });
				open.Push(new[] { x - 1, y });
				open.Push(new[] { x, y + 1 });
				open.Push(new[] { x, y - 1 });
			}
		}

		// (9, 9) is the elevator tile that Awake sets.
		Assert.True(reached[9, 9]);
		// Walls are 0 and walkable tiles 1, so the sum counts walkable tiles; equal counts mean
		// none is cut off.
		Assert.Equal(maze.Cast<int>().Sum(), reached.Cast<bool>().Count(isReached => isReached));
	}

	[Fact]
	public void enemiesActOnTheLastPointAndStepTowardThePlayerAroundWallsAndUnits()
	{
		PlayerControl player = start(1, 1, 2, 1, 4, 3, 6, 5);
		// Opening every tile after the frame keeps the enemies where Start put them but lets them
		// move anywhere except the one wall at (3, 3).
		for (int x = 0; x < DungeonGenerator.maxDimension; x++)
		{
			for (int y = 0; y < DungeonGenerator.maxDimension; y++)
			{
				DungeonGenerator.mazeRoom[x, y] = 1;
			}
		}
		DungeonGenerator.mazeRoom[3, 3] = 0;

		// Any value but 1 returns at once, so nothing moves and health stays 6.
		enemyGenerator().enemyTurn(2);
		Assert.Equal("1 1, 2 1, 4 3, 6 5", enemyTiles());
		Assert.Equal(6, player.currentHealth);

		// (1, 1) hits; (2, 1) is blocked by it; (4, 3) goes round the wall; (6, 5) steps along x.
		enemyGenerator().enemyTurn(1);
		// For (4, 3) the x distance of -4 outweighs the y distance of -2; the step to (3, 3) hits
		// the wall, so it steps y to (4, 2). For (6, 5), x moves it to (5, 5).
		Assert.Equal("1 1, 2 1, 4 2, 5 5", enemyTiles());
		Assert.Equal(5, player.currentHealth);
	}

	// The player's jobs.

	[Fact]
	public void startReadsTheDefaultsOrTheSavedGame()
	{
		PlayerControl player = start();
		Assert.Equal("level 1, turn 0, health 6, ammo 6, bullhorns 2, points 1, tile 0 1 South", status(player));
		Assert.Equal(PlayerControl.GunType.Revolver, player.gunType);
		// The maximum is 6, though the player starts with 2.
		Assert.Equal(6, player.maxBullhorns);

		PlayerPrefs.SetInt("level", 3);
		PlayerPrefs.SetInt("gunType", 1);
		PlayerPrefs.SetInt("currentHealth", 4);
		// Without this, GameObject.Find would return the first scene's Player, which comes first
		// in the object list.
		Engine.Clear();
		player = start();
		// Keys that were not saved keep their defaults, and gunType 1 reads as Shotgun.
		Assert.Equal("level 3, turn 0, health 4, ammo 6, bullhorns 2, points 1, tile 0 1 South", status(player));
		Assert.Equal(PlayerControl.GunType.Shotgun, player.gunType);
	}

	[Fact]
	public void forwardAndBackwardMoveOntoFreeWalkableTilesAndSpendTheTurnWhenBlocked()
	{
		PlayerControl player = start(0, 2);
		DungeonGenerator.mazeRoom[1, 1] = 1;
		// The enemy south of the start surrenders, so it stands still and does not hit.
		press("Surrender");
		// Facing South, Forward runs into the enemy on (0, 2) and Backward into the wall at (0,
		// 0); each spends a turn without moving.
		press("Forward");
		press("Backward");
		press("Left");
		// Facing East, forward leads to (-1, 1), off the grid, so this too only spends the turn.
		press("Forward");
		Assert.Equal("level 1, turn 4, health 6, ammo 6, bullhorns 1, points 1, tile 0 1 East", status(player));

		press("Backward");
		// Backward while facing East goes to x + 1, the tile (1, 1) opened above.
		Assert.Equal("level 1, turn 5, health 6, ammo 6, bullhorns 1, points 1, tile 1 1 East", status(player));

		// A held axis acts once, until it is centred again.
		Engine.RunFrame();
		Input.SetAxis("ForwardBackwardAxis", -1);
		// Six frames of a held axis spend only one turn.
		runSeconds(0.1f);
		Assert.Equal(6, player.turn);
		Input.SetAxis("ForwardBackwardAxis", 0);
		Engine.RunFrame();
		Input.SetAxis("ForwardBackwardAxis", 1);
		Engine.RunFrame();
		// After centring, pushing the axis acts again, and the player is back on (0, 1).
		Assert.Equal("level 1, turn 7, health 6, ammo 6, bullhorns 1, points 1, tile 0 1 East", status(player));
	}

	[Fact]
	public void leftAndRightTurnTheCameraWithoutSpendingTheTurn()
	{
		PlayerControl player = start();
		press("Right");
		Assert.Equal("level 1, turn 0, health 6, ammo 6, bullhorns 2, points 1, tile 0 1 West", status(player));
		// West looks along +x; after two Lefts the player faces East, along -x.
		Assert.Equal(1, player.mainCamera.forward.x, 3);

		press("Left");
		press("Left");
		Assert.Equal(PlayerControl.Direction.East, player.playerFacing);
		Assert.Equal(-1, player.mainCamera.forward.x, 3);
		Assert.Equal(0, player.turn);
	}

	[Fact]
	public void fireSpawnsProjectilesAlongTheCameraAndSpendsAmmo()
	{
		PlayerControl player = start();
		press("Right");
		press("Fire");
		// Instantiate names each clone after its source with "(Clone)" appended.
		Vector3 force = GameObject.Find("bulletCubeOrange(Clone)").rigidbody.force;
		Assert.InRange(force.x, 400, 500);
		Assert.Equal(0, force.z, 3);
		// One shot spends one ammo and one turn.
		Assert.Equal("level 1, turn 1, health 6, ammo 5, bullhorns 2, points 1, tile 0 1 West", status(player));
		runSeconds(1);
		// The clone is expected to be gone within the second.
		Assert.Null(GameObject.Find("bulletCubeOrange(Clone)"));

		player.setGunType(PlayerControl.GunType.Shotgun);
		press("Fire");
		Engine.RunFrame();
		int pellets = 0;
		// GameObject.Find returns the first match, so renaming each counted pellet lets the next
		// one be found.
		for (GameObject pellet; (pellet = GameObject.Find("bulletCubeOrange(Clone)")) != null; pellets++)
		{
			pellet.name = "counted";
		}
		Assert.Equal(3, pellets);
		// Three pellets cost one ammo: 5 becomes 4.
		Assert.Equal(4, player.currentAmmo);

		player.currentAmmo = 0;
		press("Fire");
		Assert.Equal("shotgunClickSfx", AudioSource.playedClipNames.Last());
		// With no ammo, only the click plays and the turn count stays at 2.
		Assert.Equal(2, player.turn);
	}

	[Fact]
	public void sprintTradesHealthForAPointAndMakesTheNextShotPenetrate()
	{
		PlayerControl player = start();
		press("Sprint");
		// Sprinting trades 1 health for a second action point.
		Assert.Equal("level 1, turn 1, health 5, ammo 6, bullhorns 2, points 2, tile 0 1 South", status(player));

		press("Fire");
		Assert.True(player.isPenetratingShot);
		// The shot uses the extra point, leaving 1.
		Assert.Equal(1, player.currentActionPoints);
		// A second penetrating shot within the second restarts the one timer.
		press("Sprint");
		press("Fire");
		runSeconds(1);
		// After a second the penetration has ended.
		Assert.False(player.isPenetratingShot);

		player.currentHealth = 1;
		press("Sprint");
		Assert.EndsWith("\"Can't sprint any more!\"", player.lastLogMessage);
		// At 1 health sprinting is refused, and the health stays 1.
		Assert.Equal("level 1, turn 4, health 1, ammo 4, bullhorns 2, points 1, tile 0 1 South", status(player));
	}

	[Fact]
	public void surrenderTakesEnemiesInRangeAndBackwardAfterItFindsAmmo()
	{
		// 3 tiles away is in range, 4 is not.
		PlayerControl player = start(3, 1, 4, 1);
		player.currentAmmo = 5;
		press("Surrender");
		Assert.EndsWith("\"SURRENDER!\" - 1 enemies surrendering!", player.lastLogMessage);
		Assert.Equal(1, player.currentBullhorns);

		press("Backward");
		Assert.EndsWith("You move backward and find something shiny!", player.lastLogMessage);
		// The find tops ammo up from 5 to 6.
		Assert.Equal(6, player.currentAmmo);

		player.currentBullhorns = 0;
		press("Surrender");
		Assert.EndsWith("\"No Bullhorns left!\"", player.lastLogMessage);
		// With no bullhorns, only the message is shown and the turn count stays at 2.
		Assert.Equal(2, player.turn);
	}

	[Fact]
	public void arrestTakesOnlySurrenderedEnemiesAndEveryThirdRefillsHealth()
	{
		PlayerControl player = start(0, 2);
		press("Arrest");
		Assert.False(enemyGenerator().isTileClearOfUnits(0, 2));
		// The enemy that has not surrendered stays, and the player ends the turn at 5 health.
		Assert.Equal("level 1, turn 1, health 5, ammo 6, bullhorns 2, points 1, tile 0 1 South", status(player));

		press("Surrender");
		// With 2 arrests already counted, this arrest is the third, so the counter reads 0 / 3 and
		// health is refilled to 6.
		player.totalArrests = 2;
		press("Arrest");
		Assert.True(enemyGenerator().isTileClearOfUnits(0, 2));
		Assert.EndsWith("Arrest executed for 0 / 3 arrests!", player.lastLogMessage);
		Assert.Equal(6, player.currentHealth);
	}

	[Fact]
	public void lawTogglesTheKeyOverlay()
	{
		PlayerControl player = start();
		press("Law");
		Assert.Equal(1, drawnCount("keyOverlayTexture"));
		press("Law");
		Assert.Equal(0, drawnCount("keyOverlayTexture"));
		// Toggling the overlay spends no turn.
		Assert.Equal(0, player.turn);
	}

	[Fact]
	public void theElevatorSavesAndLoadsTheNextLevel()
	{
		PlayerControl player = start();
		// The elevator is the far corner, (9, 9).
		DungeonGenerator.mazeRoom[9, 9] = 1;
		// Facing West, Forward steps along +x from (8, 9) onto (9, 9).
		player.setTilePosition(8, 9);
		player.setFacing(PlayerControl.Direction.West);
		press("Forward");
		// The load happens at the end of the press frame, and the handler has already rebuilt
		// "main" with level 2 saved.
		Assert.Equal("main", loadedLevel);
		Assert.Equal(2, PlayerPrefs.GetInt("level", 0));

		// One frame lets the new scene's behaviours start. The player is found again through the
		// qualified method, because the local player hides it and points at the discarded object.
		Engine.RunFrame();
		Assert.Equal("level 2, turn 1, health 6, ammo 6, bullhorns 2, points 1, tile 0 1 South", status(GameTests.player()));
	}

	[Fact]
	public void damageStealsAnItemAndDeathWipesTheSaveAndLoadsTheMenu()
	{
		PlayerControl player = start();
		player.takeDamage(1, ProjectileBehavior.DamageType.Melee, true);
		Assert.Equal(5, player.currentHealth);
		// With the flag set, the hit also takes one item: ammo and bullhorns drop from 8 to 7.
		Assert.Equal(7, player.currentAmmo + player.currentBullhorns);

		PlayerPrefs.SetInt("level", 2);
		player.takeDamage(5, ProjectileBehavior.DamageType.Melee, false);
		Engine.RunFrame();
		Assert.Contains("YOU DIED", GUI.labels);
		// Death clears the saved level and counts one death.
		Assert.Equal(0, PlayerPrefs.GetInt("level", 0));
		Assert.Equal(1, PlayerPrefs.GetInt("deaths", 0));

		runSeconds(4);
		// Within four seconds "mainMenu" is requested, and the handler builds nothing for it.
		Assert.Equal("mainMenu", loadedLevel);
	}

	[Fact]
	public void everyThirdKillGrantsABullhornUpToTheMaximumAndFillsTheSkulls()
	{
		PlayerControl player = start();
		player.grantKill("thug");
		player.grantKill("thug");
		Engine.RunFrame();
		Assert.Equal(2, drawnCount("skullTexture"));
		// Two kills fill two skulls but grant no bullhorn.
		Assert.Equal(2, player.currentBullhorns);

		player.grantKill("thug");
		Engine.RunFrame();
		Assert.Equal(3, drawnCount("skullTexture"));
		Assert.Equal(0, drawnCount("skullEmptyTexture"));
		// The third kill fills all three skulls and adds a bullhorn, giving 3.
		Assert.Equal(3, player.currentBullhorns);

		player.currentBullhorns = player.maxBullhorns;
		player.grantKill("thug");
		player.grantKill("thug");
		player.grantKill("thug");
		// At the maximum of 6, three more kills add nothing.
		Assert.Equal(6, player.currentBullhorns);
	}
}
