/*
 * Runs a first-person player who moves one tile at a time through a grid maze. Update reads
 * buttons and axes each frame to move, turn, fire, use bullhorns, sprint and arrest; most of these
 * actions call checkEndTurn, which lets the enemy generator act and then spends an action point.
 * Stats carry across scene loads through PlayerPrefs: Start loads them, stepping onto the elevator
 * tile saves them and reloads the scene, and death wipes them except for a death counter. OnGUI
 * draws the HUD from the same counters, and delayed Invoke calls clear short-lived flags such as
 * the penetrating shot and the full skull and handcuff rows.
 */
using UnityEngine;

public class PlayerControl : MonoBehaviour
{
	public enum Direction
	{
		North,
		South,
		East,
		West
	};
	public enum GunType
	{
		Revolver,
		Shotgun
	};
	public enum PlayerInput
	{
		Null,
		Bullhorn,
		Sprint,
		Fire,
		Law,
		Arrest,
		Forward,
		Backward,
		Left,
		Right
	};
	
	public GameObject masterObject;
	
	public GameObject bulletCubeOrange;
	
	public Transform mainCamera;
	GameObject playerGun;
	public GameObject revolverSprite;
	public GameObject shotgunSprite;

	public Font customFont;
	public Texture heartTexture;
	public Texture bulletTexture;
	public Texture shellTexture;
	public Texture bullhornTexture;
	public Texture skullTexture;
	public Texture skullEmptyTexture;
	public Texture handcuffsTexture;
	public Texture handcuffsEmptyTexture;
	public Texture keyOverlayTexture;
	public Texture blackDotTexture;

	public AudioClip footstepLight1;
	public AudioClip footstepLight2;
	public AudioClip footstepLight3;
	public AudioClip footstepLight4;
	public AudioClip revolverSfx;
	public AudioClip revolverClickSfx;
	public AudioClip shotgunSfx1;
	public AudioClip shotgunSfx2;
	public AudioClip shotgunSfx3;
	public AudioClip shotgunClickSfx;
	public AudioClip bulletDropSfx;
	public AudioClip bulletImpactSfx1;
	public AudioClip bulletImpactSfx2;
	public AudioClip bulletImpactSfx3;
	public AudioClip deathSfx;
	
	public int level;
	public int turn;
	public GunType gunType;
	public int currentHealth;
	public int maxHealth;
	/// <summary>
	/// Kills needed to earn one bullhorn; grantKill and the skull row in OnGUI both count kills
	/// modulo this value.
	/// </summary>
	int killsPerBullhorn = 3;
	/// <summary>
	/// Arrests needed for a full health refill; the Arrest handler and the handcuff row in OnGUI
	/// both count arrests modulo this value.
	/// </summary>
	int arrestsPerHealthRefill = 3;
	/// <summary>
	/// Ammo added when Backward directly follows a bullhorn use, capped at maxAmmo.
	/// </summary>
	int bullhornChainAmmo = 2;
	public int currentActionPoints;
	public int maxActionPoints;
	public int currentAmmo;
	public int maxAmmo;
	public int damage;
	public int currentBullhorns;
	public int maxBullhorns;
	public int voiceStat;
	public int totalKills;
	public int totalArrests;
	
	public Direction playerFacing;
	
	/// <summary>
	/// Grid indices into DungeonGenerator.mazeRoom; the world position is index times tileSize,
	/// with xIndex on x and yIndex on z.
	/// </summary>
	public int xIndex;
	public int yIndex;

	/// <summary>
	/// Kill and arrest totals that last filled their HUD row, so each multiple of the threshold
	/// fills the row only once.
	/// </summary>
	int lastTotalKills;
	int lastTotalArrests;

	bool isKillsFilled;
	bool isArrestsFilled;
	
	bool isPlayerDead;
	float deathFadeTime = 4f;
	
	public string lastLogMessage = string.Empty;

	/// <summary>
	/// The previous accepted action, used to chain combos: Sprint then Fire makes a penetrating
	/// shot, and Bullhorn then Backward grants ammo.
	/// </summary>
	PlayerInput lastValidInput;
	EnemyGenerator enemyGenerator;
	
	float alphaFadeValue;

	/// <summary>
	/// Allows only one action per axis push: set false by each move or turn and true again only
	/// once both axes read zero. Fire, bullhorn, sprint, law and arrest need it true but leave it
	/// unchanged.
	/// </summary>
	bool canTakeAxisInput = true;

	bool isTheLaw;
	public bool isPenetratingShot;

	// Use this for initialization
	void Start ()
	{
		lastValidInput = PlayerInput.Null;

		loadPlayerData();
		
		switch (gunType)
		{
		case GunType.Revolver:
			playerGun = revolverSprite;
			break;
		case GunType.Shotgun:
			playerGun = shotgunSprite;
			break;
		}
		
		playerFacing = Direction.South;
		
		xIndex = 0;
		yIndex = 1;

		// The enemy generator must sit on the same masterObject, because every move and turn check
		// below uses it.
		enemyGenerator = masterObject.GetComponent<EnemyGenerator>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Once dead, all input is ignored while the fade and the delayed menu load run.
		if (isPlayerDead)
		{
			return;
		}
		
		if (Input.GetAxis("ForwardBackwardAxis") == 0 && Input.GetAxis("LeftRightAxis") == 0)
		{
			canTakeAxisInput = true;
		}

		// Holding the stick past zero counts as a press, but canTakeAxisInput allows only one step
		// until the stick goes back to centre.
		if (Input.GetButtonDown("Forward") || Input.GetAxis("ForwardBackwardAxis") > 0)
		{
			if (currentActionPoints > 0 && canTakeAxisInput)
			{
				canTakeAxisInput = false;
				// A target tile must be in bounds, be floor (mazeRoom value 1) and be free of
				// units. North is y-1, South y+1, East x-1 and West x+1, which matches the camera
				// yaw that setFacing sets.
				switch (playerFacing)
				{
				case Direction.North:
					if (yIndex - 1 >= 0 && DungeonGenerator.mazeRoom[xIndex, yIndex - 1] == 1 && enemyGenerator.isTileClearOfUnits(xIndex, yIndex - 1))
					{
						setTilePosition(xIndex, yIndex - 1);
					}
					break;
				case Direction.South:
					if (yIndex + 1 < DungeonGenerator.maxDimension && DungeonGenerator.mazeRoom[xIndex, yIndex + 1] == 1 && enemyGenerator.isTileClearOfUnits(xIndex, yIndex + 1))
					{
						setTilePosition(xIndex, yIndex + 1);
					}
					break;
				case Direction.East:
					if (xIndex - 1 >= 0 && DungeonGenerator.mazeRoom[xIndex - 1, yIndex] == 1 && enemyGenerator.isTileClearOfUnits(xIndex - 1, yIndex))
					{
						setTilePosition(xIndex - 1, yIndex);
					}
					break;
				case Direction.West:
					if (xIndex + 1 < DungeonGenerator.maxDimension && DungeonGenerator.mazeRoom[xIndex + 1, yIndex] == 1 && enemyGenerator.isTileClearOfUnits(xIndex + 1, yIndex))
					{
						setTilePosition(xIndex + 1, yIndex);
					}
					break;
				}

				// The footstep, log line and turn cost sit outside the direction switch, so they
				// happen even when the target tile is blocked and the player stays put.
				audio.PlayOneShot(getRandomFootstepLightSFX());
				
				lastValidInput = PlayerInput.Forward;
				checkEndTurn();
				
				setLastLogMessage("You move forward.");
			}
		}
		if (Input.GetButtonDown("Backward") || Input.GetAxis("ForwardBackwardAxis") < 0)
		{
			if (currentActionPoints > 0 && canTakeAxisInput)
			{
				canTakeAxisInput = false;
				// Moves to the tile opposite the facing direction, so each case mirrors the
				// Forward case.
				switch (playerFacing)
				{
				case Direction.North:
					if (yIndex + 1 < DungeonGenerator.maxDimension && DungeonGenerator.mazeRoom[xIndex, yIndex + 1] == 1 && enemyGenerator.isTileClearOfUnits(xIndex, yIndex + 1))
					{
						setTilePosition(xIndex, yIndex + 1);
					}
					break;
				case Direction.South:
					if (yIndex - 1 >= 0 && DungeonGenerator.mazeRoom[xIndex, yIndex - 1] == 1 && enemyGenerator.isTileClearOfUnits(xIndex, yIndex - 1))
					{
						setTilePosition(xIndex, yIndex - 1);
					}
					break;
				case Direction.East:
					if (xIndex + 1 < DungeonGenerator.maxDimension && DungeonGenerator.mazeRoom[xIndex + 1, yIndex] == 1 && enemyGenerator.isTileClearOfUnits(xIndex + 1, yIndex))
					{
						setTilePosition(xIndex + 1, yIndex);
					}
					break;
				case Direction.West:
					if (xIndex - 1 >= 0 && DungeonGenerator.mazeRoom[xIndex - 1, yIndex] == 1 && enemyGenerator.isTileClearOfUnits(xIndex - 1, yIndex))
					{
						setTilePosition(xIndex - 1, yIndex);
					}
					break;
				}

				// Bullhorn-then-Backward combo. Example with maxAmmo 6: ammo 3 passes 3 <= 4 and
				// becomes 5; ammo 5 fails 5 <= 4 and is set to 6.
				if (lastValidInput == PlayerInput.Bullhorn)
				{
					if (currentAmmo <= maxAmmo - bullhornChainAmmo)
					{
						currentAmmo += bullhornChainAmmo;
					}
					else
					{
						currentAmmo = maxAmmo;
					}

					audio.PlayOneShot(bulletDropSfx);
					
					setLastLogMessage("You move backward and find something shiny!");
				}
				else
				{
					audio.PlayOneShot(getRandomFootstepLightSFX());
					
					setLastLogMessage("You move backward.");
				}
				
				lastValidInput = PlayerInput.Backward;
				checkEndTurn();
			}
		}
		if (Input.GetButtonDown("Right") || Input.GetAxis("LeftRightAxis") > 0)
		{
			// Turning costs no action point and does not call checkEndTurn, so enemies do not act
			// on a turn in place.
			if (canTakeAxisInput)
			{
				canTakeAxisInput = false;
				// Turning right goes North to East to South to West and back to North.
				switch (playerFacing)
				{
				case Direction.North:
					setFacing(Direction.East);
					break;
				case Direction.South:
					setFacing(Direction.West);
					break;
				case Direction.East:
					setFacing(Direction.South);
					break;
				case Direction.West:
					setFacing(Direction.North);
					break;
				}
				
				lastValidInput = PlayerInput.Right;
				
				setLastLogMessage("You turn right.");
				
				audio.PlayOneShot(getRandomFootstepLightSFX());
			}
		}
		if (Input.GetButtonDown("Left") || Input.GetAxis("LeftRightAxis") < 0)
		{
			if (canTakeAxisInput)
			{
				canTakeAxisInput = false;
				// Turning left goes the reverse way around that cycle.
				switch (playerFacing)
				{
				case Direction.North:
					setFacing(Direction.West);
					break;
				case Direction.South:
					setFacing(Direction.East);
					break;
				case Direction.East:
					setFacing(Direction.North);
					break;
				case Direction.West:
					setFacing(Direction.South);
					break;
				}
				
				lastValidInput = PlayerInput.Left;
				
				
				audio.PlayOneShot(getRandomFootstepLightSFX());
				
				setLastLogMessage("You turn left.");
			}
		}
		if (Input.GetButtonDown("Fire") && currentActionPoints > 0 && canTakeAxisInput)
		{		
			// With no ammo only a click sound and a log line happen: no action point is spent and
			// no enemy turn runs.
			if (currentAmmo > 0)
			{
				// Sprint then Fire switches the penetrating shot on, and the timer switches it off
				// one second after the last such shot.
				if (lastValidInput == PlayerInput.Sprint)
				{
					if (isPenetratingShot == false)
					{
						toggleisPenetratingShot();
					}
					
					CancelInvoke("toggleisPenetratingShot");
					Invoke("toggleisPenetratingShot", 1f);
					
					setLastLogMessage("You fire a Penetrating Shot!");
				}
				else
				{
					setLastLogMessage("You fire!");
				}
				
				// The shot is spawned before checkEndTurn, so its projectile already exists while
				// the enemies take their turn.
				switch (gunType)
				{
				case GunType.Revolver:
					fireRevolverShot();
					break;
				case GunType.Shotgun:
					fireShotgunShot();
					break;
				}
				
				lastValidInput = PlayerInput.Fire;
				checkEndTurn();
				
				// Ammo is taken off after the enemy turn has run.
				currentAmmo--;
			}
			else
			{
				switch (gunType)
				{
				case GunType.Revolver:
					audio.PlayOneShot(getRandomRevolverClickSfx());
					break;
				case GunType.Shotgun:
					audio.PlayOneShot(getRandomShotgunClickSfx());
					break;
				}
				setLastLogMessage("\"No ammo left!\"");
			}
		}
		if (Input.GetButtonDown("Surrender") && currentActionPoints > 0 && canTakeAxisInput)
		{
			if (currentBullhorns > 0)
			{
				currentBullhorns--;
				
				lastValidInput = PlayerInput.Bullhorn;
				
				// The voice stat is passed in, and the generator reports how many enemies
				// surrendered for the log line.
				int enemiesSurrendered = enemyGenerator.bullhornEnemies(voiceStat);
				checkEndTurn();
				
				setLastLogMessage("\"SURRENDER!\" - " + enemiesSurrendered + " enemies surrendering!");
			}
			else
			{
				setLastLogMessage("\"No Bullhorns left!\"");
			}
		}
		if (Input.GetButtonDown("Sprint") && currentActionPoints > 0 && canTakeAxisInput)
		{
			// Requiring more than one health means a sprint can never bring health to zero.
			if (currentHealth > 1)
			{
				lastValidInput = PlayerInput.Sprint;
				
				currentHealth--;
				// Adds two points, then checkEndTurn takes one, for a net gain of one. Example: 1
				// AP becomes 3, enemyTurn receives 3, and the player is left with 2.
				currentActionPoints += 2;
				
				checkEndTurn();
				
				setLastLogMessage("You get ready to sprint!");
			}
			else
			{
				setLastLogMessage("\"Can't sprint any more!\"");
			}
		}
		// Toggling the key overlay needs no action points and costs no turn.
		if (Input.GetButtonDown("Law") && canTakeAxisInput)
		{
			isTheLaw = !isTheLaw;
			
			lastValidInput = PlayerInput.Law;
		}
		if (Input.GetButtonDown("Arrest") && currentActionPoints > 0 && canTakeAxisInput)
		{
			bool isArrested = false;
			
			// An arrest needs an in-bounds floor tile in the facing direction that is not clear of
			// units; canTouchEnemy then decides whether the arrest succeeds.
			switch (playerFacing)
			{
			case Direction.North:
				if (yIndex - 1 >= 0 && DungeonGenerator.mazeRoom[xIndex, yIndex - 1] == 1 && enemyGenerator.isTileClearOfUnits(xIndex, yIndex - 1) == false)
				{
					isArrested = enemyGenerator.canTouchEnemy(xIndex, yIndex - 1);
				}
				break;
			case Direction.South:
				if (yIndex + 1 < DungeonGenerator.maxDimension && DungeonGenerator.mazeRoom[xIndex, yIndex + 1] == 1 && enemyGenerator.isTileClearOfUnits(xIndex, yIndex + 1) == false)
				{
					isArrested = enemyGenerator.canTouchEnemy(xIndex, yIndex + 1);
				}
				break;
			case Direction.East:
				if (xIndex - 1 >= 0 && DungeonGenerator.mazeRoom[xIndex - 1, yIndex] == 1 && enemyGenerator.isTileClearOfUnits(xIndex - 1, yIndex) == false)
				{
					isArrested = enemyGenerator.canTouchEnemy(xIndex - 1, yIndex);
				}
				break;
			case Direction.West:
				if (xIndex + 1 < DungeonGenerator.maxDimension && DungeonGenerator.mazeRoom[xIndex + 1, yIndex] == 1 && enemyGenerator.isTileClearOfUnits(xIndex + 1, yIndex) == false)
				{
					isArrested = enemyGenerator.canTouchEnemy(xIndex + 1, yIndex);
				}
				break;
			}
			
			lastValidInput = PlayerInput.Arrest;
			// The reach costs a turn whether or not anything was arrested, and the generic log
			// line is replaced when an arrest succeeds.
			checkEndTurn();
			
			setLastLogMessage("You reach forward.");
			
			if (isArrested)
			{
				totalArrests++;
				// The count wraps, so with a threshold of 3 the third arrest logs "0 / 3" and then
				// refills health.
				setLastLogMessage("Arrest executed for " + totalArrests % arrestsPerHealthRefill + " / " + arrestsPerHealthRefill + " arrests!");

				if (totalArrests % arrestsPerHealthRefill == 0)
				{
					refillHealth();
				}
			}
		}
	}

	public void toggleisPenetratingShot()
	{
		isPenetratingShot = !isPenetratingShot;
	}
	
	/// <summary>
	/// Runs after each costed action. It clears the HUD fill flags early, hands the enemy generator
	/// the action points held before this action's cost, then spends one point. When points reach
	/// zero they reset to the maximum. Example with maxActionPoints 1: enemyTurn(1), 1 drops to 0,
	/// and is refilled to 1.
	/// </summary>
	void checkEndTurn()
	{
		resetIsKillsFilled();
		resetisArrestsFilled();

		enemyGenerator.enemyTurn(currentActionPoints);
		
		currentActionPoints--;
		
		if (currentActionPoints <= 0)
		{
			currentActionPoints = maxActionPoints;
		}

		turn++;
	}
	
	float getRandomFireCone(bool useNegativeRange)
	{
		// The integer Random.Range excludes its upper bound, so this yields 0.02, 0.03 or 0.04.
		// When negatives are allowed, a coin flip makes half of the results negative.
		float returnValue = Random.Range(2, 5) * 0.01f;
		
		if (useNegativeRange && Random.Range(0, 2) > 0)
		{
			returnValue *= -1;
		}
		
		return returnValue;
	}

	public void fireRevolverShot()
	{
		audio.PlayOneShot(getRandomRevolverSfx());
		GameObject.Find("Main Camera").GetComponent<CameraBehavior>().startRevolverFireCameraShake();
		
		GameObject revolverShot;
		// Spawn point is the player tile centre with a small random offset. The height uses the
		// non-negative cone negated, so it is always 0.02 to 0.04 below the camera.
		revolverShot = (GameObject) Instantiate(bulletCubeOrange,
		                                        new Vector3(xIndex * DungeonGenerator.tileSize + getRandomFireCone(true), -1 * getRandomFireCone(false), yIndex * DungeonGenerator.tileSize + getRandomFireCone(true)), 
		                                        Quaternion.identity);
		// Force follows the camera's forward vector with a random strength from 400 to 499; the
		// projectile is removed after one second whether or not it hits anything.
		revolverShot.rigidbody.AddForce(mainCamera.transform.forward * Random.Range(400, 500));
		Destroy(revolverShot, 1f);
	}

	public void fireShotgunShot()
	{		
		audio.PlayOneShot(getRandomShotgunSfx());
		GameObject.Find("Main Camera").GetComponent<CameraBehavior>().startShotgunFireCameraShake();

		// Three pellets are spawned through Invoke with tiny delays; each one gets its own random
		// offset and force.
		Invoke("fireSingleShot", 0f);
		Invoke("fireSingleShot", 0.001f);
		Invoke("fireSingleShot", 0.002f);
	}

	public void fireSingleShot()
	{
		GameObject shotgunShot;
		shotgunShot = (GameObject) Instantiate(bulletCubeOrange,
		                                       new Vector3(xIndex * DungeonGenerator.tileSize + getRandomFireCone(true), -1 * getRandomFireCone(false), yIndex * DungeonGenerator.tileSize + getRandomFireCone(true)), 
		                                       Quaternion.identity);
		// Pellet force is 500 to 599, stronger than the revolver range.
		shotgunShot.rigidbody.AddForce(mainCamera.transform.forward * Random.Range(500, 600));
		Destroy(shotgunShot, 1f);
	}
	
	/// <summary>
	/// The parameters share the field names, so the fields are set through this. before the camera,
	/// gun sprite and minimap are moved to match.
	/// </summary>
	public void setTilePosition(int xIndex, int yIndex)
	{
		this.xIndex = xIndex;
		this.yIndex = yIndex;
		
		mainCamera.position = new Vector3(this.xIndex * DungeonGenerator.tileSize, 0, this.yIndex * DungeonGenerator.tileSize);

		updateGun();

		GameObject.Find("_MinimapCamera").GetComponent<MinimapCamera>().setMinimapCamera(playerFacing, xIndex, yIndex);

		// Reaching the elevator tile ends the floor: level and turn go up, the log line is set
		// before saving so it appears in the next scene, and the scene reload rebuilds the maze.
		if (masterObject.GetComponent<DungeonGenerator>().elevatorXIndex == xIndex && masterObject.GetComponent<DungeonGenerator>().elevatorYIndex == yIndex)
		{
			level++;
			turn++;

			setLastLogMessage("You've reached the elevator!");
			enemyGenerator.killAllEnemies();

			savePlayerData();

			Application.LoadLevel("main");
		}
	}
	
	public void savePlayerData()
	{
		PlayerPrefs.SetString("lastLogMessage", lastLogMessage);
		PlayerPrefs.SetInt("level", level);
		PlayerPrefs.SetInt("turn", turn);
		// The enum is stored as its integer value, and loadPlayerData casts it back.
		PlayerPrefs.SetInt("gunType", (int) gunType);
		PlayerPrefs.SetInt("currentHealth", currentHealth);
		PlayerPrefs.SetInt("maxHealth", maxHealth);
		PlayerPrefs.SetInt("currentActionPoints", currentActionPoints);
		PlayerPrefs.SetInt("maxActionPoints", maxActionPoints);
		PlayerPrefs.SetInt("currentAmmo", currentAmmo);
		PlayerPrefs.SetInt("maxAmmo", maxAmmo);
		PlayerPrefs.SetInt("damage", damage);
		PlayerPrefs.SetInt("currentBullhorns", currentBullhorns);
		PlayerPrefs.SetInt("maxBullhorns", maxBullhorns);
		PlayerPrefs.SetInt("voiceStat", voiceStat);
		PlayerPrefs.SetInt("totalKills", totalKills);
		PlayerPrefs.SetInt("totalArrests", totalArrests);
	}
	
	public void loadPlayerData()
	{
		// Each default applies when the key is missing, which is the case on a first run and after
		// death wipes PlayerPrefs. The default log line uses level and turn as they stand before
		// the lines below load them.
		lastLogMessage = PlayerPrefs.GetString("lastLogMessage", getLastLogMessage("Press L to toggle THE [L]AW."));
		level = PlayerPrefs.GetInt("level", 1);
		turn = PlayerPrefs.GetInt("turn", 0);
		gunType = (GunType) PlayerPrefs.GetInt("gunType", 0);
		currentHealth = PlayerPrefs.GetInt("currentHealth", 6);
		maxHealth = PlayerPrefs.GetInt("maxHealth", 6);
		currentActionPoints = PlayerPrefs.GetInt("currentActionPoints", 1);
		maxActionPoints = PlayerPrefs.GetInt("maxActionPoints", 1);
		currentAmmo = PlayerPrefs.GetInt("currentAmmo", 6);
		maxAmmo = PlayerPrefs.GetInt("maxAmmo", 6);
		damage = PlayerPrefs.GetInt("damage", 1);
		currentBullhorns = PlayerPrefs.GetInt("currentBullhorns", 2);
		maxBullhorns = PlayerPrefs.GetInt("maxBullhorns", 6);
		voiceStat = PlayerPrefs.GetInt("voiceStat", 0);
		totalKills = PlayerPrefs.GetInt("totalKills", 0);
		totalArrests = PlayerPrefs.GetInt("totalArrests", 0);
	}

	/// <summary>
	/// Keeps the gun sprite just off the tile centre, turned and shifted per facing, so it stays in
	/// view at a fixed height of -0.07. It depends on playerGun having been chosen in Start.
	/// </summary>
	public void updateGun()
	{
		float xOffset = 0;
		float yOffset = 0;
		
		// Determine player gun offset
		switch (playerFacing)
		{
		case Direction.North:
			// Each case pairs a yaw with x and z offsets of 0.04 and 0.06 whose signs follow the
			// facing.
			playerGun.transform.rotation = Quaternion.Euler(new Vector3(0, 270, 0));
			xOffset = -0.04f;
			yOffset = -0.06f;
			break;
		case Direction.South:
			playerGun.transform.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
			xOffset = 0.04f;
			yOffset = 0.06f;
			break;
		case Direction.East:
			playerGun.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
			xOffset = -0.06f;
			yOffset = 0.04f;
			break;
		case Direction.West:
			playerGun.transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
			xOffset = 0.06f;
			yOffset = -0.04f;
			break;
		}
		
		// Set final gun position
		playerGun.transform.position = new Vector3(xIndex * DungeonGenerator.tileSize + xOffset, -0.07f, yIndex * DungeonGenerator.tileSize + yOffset);
	}

	AudioClip getRandomFootstepLightSFX()
	{
		// The integer Random.Range excludes 4, so each of the four clips is picked with equal
		// chance.
		switch (Random.Range(0, 4))
		{
		case 0: return footstepLight1;
		case 1: return footstepLight2;
		case 2: return footstepLight3;
		case 3: return footstepLight4;
		default: return null;
		}
	}

	AudioClip getRandomRevolverSfx()
	{
		return revolverSfx;
	}

	AudioClip getRandomShotgunSfx()
	{
		switch (Random.Range(0, 3))
		{
		case 0: return shotgunSfx1;
		case 1: return shotgunSfx2;
		case 2: return shotgunSfx3;
		default: return null;
		}
	}
	
	public AudioClip getRandomBulletImpactSfx()
	{
		switch (Random.Range(0, 3))
		{
		case 0: return bulletImpactSfx1;
		case 1: return bulletImpactSfx2;
		case 2: return bulletImpactSfx3;
		default: return null;
		}
	}

	AudioClip getRandomRevolverClickSfx()
	{
		return revolverClickSfx;
	}
	
	AudioClip getRandomShotgunClickSfx()
	{
		return shotgunClickSfx;
	}

	/// <summary>
	/// Sets the camera yaw to match the grid steps: South is yaw 0, looking along +z (y+1); East is
	/// 270, looking along -x. It then re-places the gun and minimap.
	/// </summary>
	public void setFacing(Direction facing)
	{
		playerFacing = facing;
		
		switch (playerFacing)
		{
		case Direction.North:
			mainCamera.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
			break;
		case Direction.South:
			mainCamera.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
			break;
		case Direction.East:
			mainCamera.rotation = Quaternion.Euler(new Vector3(0, 270, 0));
			break;
		case Direction.West:
			mainCamera.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
			break;
		}
		
		updateGun();

		GameObject.Find("_MinimapCamera").GetComponent<MinimapCamera>().setMinimapCamera(playerFacing, xIndex, yIndex);
	}

	/// <summary>
	/// The damage parameter shadows the field of the same name; only the parameter's value is taken
	/// off health here.
	/// </summary>
	public void takeDamage(int damage, ProjectileBehavior.DamageType damageType, bool stealItem)
	{
		GameObject.Find("Main Camera").GetComponent<CameraBehavior>().startDamageCameraShake();

		currentHealth -= damage;
		
		if (stealItem)
		{
			// A stealing hit takes one ammo or one bullhorn at even odds. If the chosen item is
			// already at zero, nothing is taken.
			switch (Random.Range(0, 2))
			{
			case 0:
				// Steal Ammo
				if (currentAmmo > 0)
				{
					currentAmmo--;
				}
				break;
			case 1:
				// Steal Bullhorn
				if (currentBullhorns > 0)
				{
					currentBullhorns--;
				}
				break;
			}
		}
		
		if (currentHealth <= 0)
		{
			isPlayerDead = true;
			currentHealth = 0;
			
			audio.PlayOneShot(deathSfx);

			// Every saved stat is wiped so the next run starts from the defaults in
			// loadPlayerData; only the incremented death count is kept.
			int deathCount = PlayerPrefs.GetInt("deaths", 0) + 1;
			PlayerPrefs.DeleteAll();
			PlayerPrefs.SetInt("deaths", deathCount);

			// Uses the same delay as the screen fade in OnGUI, so the menu loads as the screen
			// reaches black.
			Invoke("loadNextLevel", deathFadeTime);
		}
	}

	public void loadNextLevel()
	{
		Application.LoadLevel("mainMenu");
	}
	
	public void refillHealth()
	{
		currentHealth = maxHealth;
	}
	
	public void refillAmmo()
	{
		currentAmmo = maxAmmo;
	}
	
	public void refillBullhorns()
	{
		currentBullhorns = maxBullhorns;
	}
	
	public void grantKill(string unitName)
	{
		totalKills++;
		
		// The count wraps. With a threshold of 3 the third kill logs "0 / 3" and grants a bullhorn
		// unless the player already holds maxBullhorns.
		setLastLogMessage("You kill [" + unitName + "] for " + totalKills % killsPerBullhorn + " / " + killsPerBullhorn + " kills!"); 
		
		if (totalKills % killsPerBullhorn == 0 && currentBullhorns < maxBullhorns)
		{
			currentBullhorns++;
		}
	}
	
	public void OnGUI()
	{
		if (!isPlayerDead)
		{
			// Resets the GUI matrix to identity so the HUD is drawn in raw screen pixels.
			GUI.matrix = Matrix4x4.TRS (new Vector3(0, 0, 0), Quaternion.identity, new Vector3(1, 1, 1));
			
			GUIStyle scoreStyle = new GUIStyle();
			scoreStyle.font = customFont;
			scoreStyle.fontSize = 32;
			scoreStyle.normal.textColor = Color.cyan;
			
			Texture ammoTexture = null;
			switch (gunType)
			{
			case GunType.Revolver:
				ammoTexture = bulletTexture;
				break;
			case GunType.Shotgun:
				ammoTexture = shellTexture;
				break;
			}
			
			// Action Log
			if (currentHealth > 0)
			{
				GUI.Label(new Rect (48, Screen.height - 64, 128, 64), lastLogMessage, scoreStyle);
			}
			else
			{
				scoreStyle.normal.textColor = Color.red;
				
				GUI.Label(new Rect (128, 16, 128, 64), "Turn " + turn + ": You died!", scoreStyle);
			}
			
			// Health
			for (int i = 1; i <= currentHealth; i++)
			{
				GUI.DrawTexture(new Rect(32 * i, 32, 64, 64), 
				                heartTexture);
			}
			
			// Ammo
			for (int i = 1; i <= currentAmmo; i++)
			{
				GUI.DrawTexture(new Rect(32 * i, 80, 64, 64), 
				                ammoTexture);
			}
			
			// Bullhorn
			for (int i = 1; i <= currentBullhorns; i++)
			{
				GUI.DrawTexture(new Rect(32 * i, 136, 64, 64), 
				                bullhornTexture);
			}
			
			// Skulls
			if (!isKillsFilled && totalKills > 0 && totalKills != lastTotalKills && totalKills % killsPerBullhorn == 0)
			{
				isKillsFilled = true;
				lastTotalKills = totalKills;
				Invoke("resetIsKillsFilled", 2f);
			}

			if (isKillsFilled)
			{
				for (int i = 0; i < killsPerBullhorn; i++)
				{
					GUI.DrawTexture(new Rect(i * 32 + 256, 136, 64, 64), 
					                skullTexture);
				}
			}
			else
			{
				for (int i = 0; i < killsPerBullhorn; i++)
				{
					GUI.DrawTexture(new Rect(i * 32 + 256, 136, 64, 64), 
					                skullEmptyTexture);
				}
			}

			// Partial progress is drawn over the empty row: x = 32*i + 224 puts i = 1 at 256, the
			// first slot of the row.
			for (int i = 1; i <= totalKills % killsPerBullhorn; i++)
			{
				GUI.DrawTexture(new Rect(32 * i + 224, 136, 64, 64), 
				                skullTexture);
			}

			
			// Handcuffs
			if (!isArrestsFilled && totalArrests > 0 && totalArrests != lastTotalArrests && totalArrests % arrestsPerHealthRefill == 0)
			{
				isArrestsFilled = true;
				lastTotalArrests = totalArrests;
				Invoke("resetisArrestsFilled", 2f);
			}

			if (isArrestsFilled)
			{
				for (int i = 0; i < arrestsPerHealthRefill; i++)
				{
					GUI.DrawTexture(new Rect(i * 32 + 256, 32, 64, 64), 
					                handcuffsTexture);
				}
			}
			else
			{
				for (int i = 0; i < arrestsPerHealthRefill; i++)
				{
					GUI.DrawTexture(new Rect(i * 32 + 256, 32, 64, 64), 
					                handcuffsEmptyTexture);
				}
			}
			
			for (int i = 1; i <= totalArrests % arrestsPerHealthRefill; i++)
			{
				GUI.DrawTexture(new Rect(32 * i + 224, 32, 64, 64), 
				                handcuffsTexture);
			}

			if (isTheLaw)
			{
				GUI.DrawTexture(new Rect(0, Screen.height - 512, 512, 512), 
				                keyOverlayTexture);
			}
		}
		else
		{
			GUIStyle scoreStyle = new GUIStyle();
			scoreStyle.font = customFont;
			scoreStyle.fontSize = 128;
			scoreStyle.normal.textColor = Color.red;
			
			// The death screen repeats each GUI pass until the delayed menu load runs.
			GUI.Label(new Rect (Screen.width/2 - 256, Screen.height/2 - 64, 128, 64), "YOU DIED", scoreStyle);
			
			// Alpha grows by elapsed time divided by deathFadeTime, reaching fully black in about
			// four seconds. OnGUI runs for several events a frame, so only the repaint counts.
			if (Event.current.type == EventType.Repaint)
			{
				alphaFadeValue += Mathf.Clamp01(Time.deltaTime / deathFadeTime);
			}
			GUI.color = new Color(0f, 0f, 0f, alphaFadeValue);
			GUI.DrawTexture (new Rect(0, 0, Screen.width, Screen.height), blackDotTexture);
			
			// Requested on every OnGUI call while dead, not just once.
			GameObject.Find("Main Camera").GetComponent<CameraBehavior>().startDeathCameraShake();
		}
	}

	void resetIsKillsFilled()
	{
		isKillsFilled = false;
	}

	void resetisArrestsFilled()
	{
		isArrestsFilled = false;
	}

	public void setLastLogMessage(string message)
	{
		lastLogMessage = getLastLogMessage(message);
	}

	public string getLastLogMessage(string message)
	{
		// Prefixes level and turn. Example: level 2, turn 15 and "You fire!" give "L-T 2-15: You
		// fire!".
		return "L-T " + level + "-" + turn + ": " + message;
	}

	/// <summary>
	/// Sets damage by weapon: 1 for the revolver and 2 for the shotgun.
	/// </summary>
	public void setGunType(GunType gunType)
	{
		this.gunType = gunType;
		
		switch (this.gunType)
		{
		case GunType.Revolver:
			damage = 1;
			break;
		case GunType.Shotgun:
			damage = 2;
			break;
		}
	}
}
