/*
 * Runs level scripts on scenes built by Scenes: timed mob spawning within its limits, scoring on
 * kills, the health bar's facing, the swatter's animation speed and vehicle steering.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class LevelTests : SceneTest
{
	static Spawn Spawn(bool waitBeforeFirstStart)
	{
		var spawn = new Spawn
		{
			MobTypes = new[] { Scenes.Monster() }, MobTarget = Scenes.Target("Princess", new Vector3(0, 0, 10)).transform,
			SpawnZone = new GameObject("Zone").transform, WaitBeforeFirstStart = waitBeforeFirstStart, IntervalSeconds = 1, MaxSimultaneousMobs = 2, MaxMobs = 3
		};
		Scenes.Arena().Spawns = new[] { spawn };
		return spawn;
	}

	[Fact]
	public void SpawnSendsMobsAtItsTargetEveryIntervalWithinItsLimits()
	{
		var spawn = Spawn(true);
		// Frames last 0.02 s, so 45 frames make 0.9 s. That is short of the one-second interval a
		// waiting spawn leaves before its first mob; 10 more frames reach 1.1 s.
		Host.Frames(45);
		Assert.Empty(spawn.SpawnedMobs);
		Host.Frames(10);
		var mob = spawn.SpawnedMobs.Single();
		Assert.Same(spawn.MobTarget.GetComponent<MobTarget>(), mob.GetComponent<MonsterBehaviour>().Target);
		// Two more seconds would allow two more mobs, but MaxSimultaneousMobs keeps only two
		// alive.
		Host.Frames(100);
		Assert.Equal((2, 2), (spawn.TotalSpawnedMobsCount, spawn.SpawnedMobs.Count));
		Object.Destroy(mob);
		// 50 frames are one interval, enough to refill the slot the destroyed mob freed.
		Host.Frames(50);
		Assert.Equal((3, 2), (spawn.TotalSpawnedMobsCount, spawn.SpawnedMobs.Count));
		spawn.SpawnedMobs.ForEach(m => Object.Destroy(m));
		// MaxMobs of 3 stops spawning even with no mob left alive.
		Host.Frames(100);
		Assert.Equal(3, spawn.TotalSpawnedMobsCount);
	}

	[Fact]
	public void EachMonsterKilledAddsItsScoreToTheLevelsDisplay()
	{
		var spawn = Spawn(false);
		spawn.MobTypes[0].GetComponent<MonsterBehaviour>().Score = 5;
		// Without WaitBeforeFirstStart, the first mob appears in the very first frame.
		Host.Frame();
		Hit(spawn.SpawnedMobs.Single().GetComponent<MonsterBehaviour>(), Weapon(true));
		Assert.Empty(spawn.SpawnedMobs);
		Assert.Equal("5", GameObject.Find("Score").guiText.text);
	}

	[Fact]
	public void HealthBarFacesTheMainCameraTiltedBackAboutX()
	{
		Scenes.Level1();
		// Turned 90 degrees about y, the camera looks along +x. The bar is expected to face
		// straight up, with its own up pointing to -x.
		Camera.main.transform.rotation = Quaternion.Euler(0, 90, 0);
		Host.Frame();
		var bar = GameObject.Find("HealthBar").transform;
		Assert.True(bar.forward == Vector3.up);
		Assert.True(bar.rotation * Vector3.up == Vector3.left);
	}

	[Fact]
	public void SwatterPlaysItsAnimationsFaster()
	{
		Scenes.Level1();
		Host.Frame();
		Assert.Equal(1.5f, GameObject.Find("Muxoboyka").animation["swing"].speed);
	}

	[Fact]
	public void VehicleSteersByItsEnabledSteeringsWithinItsLimitsAndStopsWithoutForce()
	{
		var vehicle = new GameObject("Vehicle").AddComponent<AutonomousVehicle>();
		vehicle.MaxForce = 10;
		vehicle.MaxSpeed = 2;
		vehicle.IsPlanar = true;
		var push = vehicle.gameObject.AddComponent<Steering>();
		push.Force = new Vector3(100, 0, 0);
		var off = vehicle.gameObject.AddComponent<Steering>();
		off.Force = new Vector3(0, 0, -100);
		off.enabled = false;
		// MaxSpeed 2 caps the 100-unit push. After 50 frames (1 s) the vehicle should be at full
		// speed heading +x, and the disabled steering's -z force must leave z near 0.
		Host.Frames(50);
		Assert.Equal(2, vehicle.Speed, 3);
		Assert.True(vehicle.transform.forward == Vector3.right);
		Assert.True(vehicle.transform.position.x > 1 && Math.Abs(vehicle.transform.position.z) < 1e-3);
		// With no force left, 30 frames (0.6 s) must bring it to rest.
		push.Force = Vector3.zero;
		Host.Frames(30);
		Assert.True(vehicle.Speed < 1e-3);
	}
}
