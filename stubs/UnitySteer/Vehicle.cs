// Stand-in for the rest of UnitySteer (outside code, not served by any registry): a small working replacement
// of what AutonomousVehicle calls.
using System;
using UnityEngine;

public class Vehicle : MonoBehaviour
{
	public float MaxForce = 10, MaxSpeed = 1, Mass = 1;
	public bool HasInertia, IsPlanar;
	public float Speed;

	public Vector3 Velocity => transform.forward * Speed;
	public Steering[] Steerings => GetComponents<Steering>();

	// Turns the vehicle to face a non-zero velocity, level when planar.
	public void RegenerateLocalSpace(Vector3 newVelocity)
	{
		var direction = IsPlanar ? new Vector3(newVelocity.x, 0, newVelocity.z) : newVelocity;
		if (direction.sqrMagnitude > 0)
			transform.rotation = Quaternion.LookRotation(direction, Vector3.up);
	}
}

public class Steering : MonoBehaviour
{
	public Vector3 Force;
	public float Weight = 1;
	public Vector3 WeighedForce => Force * Weight;
}

namespace UnitySteer
{
	public static class OpenSteerUtility
	{
		public static Vector3 blendIntoAccumulator(float smoothRate, Vector3 newValue, Vector3 smoothedAccumulator)
		{
			return Vector3.Lerp(smoothedAccumulator, newValue, Math.Clamp(smoothRate, 0, 1));
		}
	}
}
