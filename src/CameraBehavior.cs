/*
 * Shakes the camera by moving it to a random point inside a sphere around its parent each frame
 * until the shake time runs out, then puts it back. Each start call replaces the time and
 * strength, so a weaker shake cuts short a stronger one.
 */
using UnityEngine;

/// <summary>
/// Shakes the camera around its parent, the player's camera rig.
/// </summary>
public class CameraBehavior : MonoBehaviour
{
	float shakeTimeLeft;
	float shakeStrength;

	public void startRevolverFireCameraShake()
	{
		startShake(0.1f, 0.01f);
	}

	public void startShotgunFireCameraShake()
	{
		startShake(0.2f, 0.02f);
	}

	public void startDamageCameraShake()
	{
		startShake(0.3f, 0.03f);
	}

	public void startDeathCameraShake()
	{
		startShake(0.5f, 0.05f);
	}

	void startShake(float time, float strength)
	{
		shakeTimeLeft = time;
		shakeStrength = strength;
	}

	void Update ()
	{
		if (shakeTimeLeft > 0)
		{
			shakeTimeLeft -= Time.deltaTime;
			// The strength is the sphere's radius: a damage shake moves up to 0.03 units for 0.3
			// s, about 18 frames at 1/60 s.
			transform.localPosition = Random.insideUnitSphere * shakeStrength;
		}
		else
		{
			transform.localPosition = Vector3.zero;
		}
	}
}
