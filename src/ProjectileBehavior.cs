/*
 * Declares only DamageType, whose one value, Melee, is what enemy hits pass.
 */
using UnityEngine;

public class ProjectileBehavior : MonoBehaviour
{
	public enum DamageType
	{
		Melee
	};
}
