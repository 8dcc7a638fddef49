using UnityEngine;

/// <summary>
/// Looks down on the player's tile, turned as the main camera is.
/// </summary>
public class MinimapCamera : MonoBehaviour
{
	float height = 2f;

	/// <summary>
	/// The yaw agrees with PlayerControl.setFacing: South 0°, West 90°, North 180°, East 270°.
	/// </summary>
	public void setMinimapCamera(PlayerControl.Direction facing, int xIndex, int yIndex)
	{
		float yaw = 0;
		switch (facing)
		{
		case PlayerControl.Direction.West:
			yaw = 90;
			break;
		case PlayerControl.Direction.North:
			yaw = 180;
			break;
		case PlayerControl.Direction.East:
			yaw = 270;
			break;
		}

		transform.position = new Vector3(xIndex * DungeonGenerator.tileSize, height, yIndex * DungeonGenerator.tileSize);
		transform.rotation = Quaternion.Euler(new Vector3(90, yaw, 0));
	}
}
