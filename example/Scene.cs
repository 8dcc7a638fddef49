/*
 * Builds the scene "main" by linking objects and components, and adds placeholder assets named
 * after PlayerControl's fields. Nothing runs here: on the next RunFrame every Awake runs before
 * any Start, so the maze exists when the generators and the player read it.
 */
using System.Reflection;
using UnityEngine;

/// <summary>
/// The scene "main", built in code, since engine scenes are not written here.
/// </summary>
public static class Scene
{
	public static void build()
	{
		GameObject master = new GameObject("Master");
		master.AddComponent<DungeonGenerator>();
		EnemyGenerator enemyGenerator = master.AddComponent<EnemyGenerator>();

		GameObject player = new GameObject("Player");
		player.AddComponent<AudioSource>();
		PlayerControl playerControl = player.AddComponent<PlayerControl>();
		// EnemyGenerator.Start reads this link, so it must be set before the next frame.
		enemyGenerator.playerObject = player;
		playerControl.masterObject = master;
		playerControl.mainCamera = player.transform;
		playerControl.bulletCubeOrange = new GameObject("bulletCubeOrange");
		// Instantiate copies every component but the Transform, so each clone carries a Rigidbody
		// whose force the tests read.
		playerControl.bulletCubeOrange.AddComponent<Rigidbody>();
		playerControl.revolverSprite = new GameObject("revolverSprite");
		playerControl.shotgunSprite = new GameObject("shotgunSprite");

		// The font, textures and clips are blank placeholders named after their fields.
		foreach (FieldInfo field in typeof(PlayerControl).GetFields())
		{
			// Only public fields of these three types are filled. Each placeholder takes its
			// field's name, which is what the sound and draw records show, such as
			// "shotgunClickSfx".
			if (field.FieldType == typeof(Font) || field.FieldType == typeof(Texture) || field.FieldType == typeof(AudioClip))
			{
				Object placeholder = (Object) System.Activator.CreateInstance(field.FieldType);
				placeholder.name = field.Name;
				field.SetValue(playerControl, placeholder);
			}
		}

		GameObject mainCamera = new GameObject("Main Camera");
		// As a child, its shake offsets are relative to the player's position.
		mainCamera.transform.parent = player.transform;
		mainCamera.AddComponent<CameraBehavior>();

		new GameObject("_MinimapCamera").AddComponent<MinimapCamera>();
	}
}
