/*
 * Plays single monsters against targets in an arena: chasing, eating, changing targets, dying into
 * a ragdoll, taking damage by weapon or impact speed, and reacting to other mobs and to ragdoll
 * parts. It also covers a target's health events and its shrinking away. Contacts are sent as
 * messages by hand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class MonsterTests : SceneTest
{
	static MonsterBehaviour Monster(Vector3 position)
	{
		// Instantiates the prefab from Scenes.Monster, so the copy is named Monster(Clone), the
		// name the destroy log uses later.
		return ((GameObject)Object.Instantiate(Scenes.Monster(), position, Quaternion.identity)).GetComponent<MonsterBehaviour>();
	}

	static MonsterBehaviour MonsterInArena(Vector3 target)
	{
		Scenes.Arena();
		Scenes.Target("Princess", target);
		var monster = Monster(Vector3.zero);
		// By the end of this frame the monster has its target and is moving.
		Host.Frame();
		return monster;
	}

	[Fact]
	public void MonsterTurnsToItsTargetRunsAtItAndRoars()
	{
		// A target at (10, 0, 10) lies halfway between +x and +z, so the monster should face (1,
		// 0, 1) normalized. 400 frames give 8 s of running before the roar is checked.
		var monster = MonsterInArena(new Vector3(10, 0, 10));
		Assert.Equal("Princess", monster.Target.name);
		Assert.True(monster.animation.IsPlaying("walk"));
		Assert.True(monster.transform.forward == new Vector3(1, 0, 1).normalized);
		Assert.True(monster.rigidbody.velocity.z > 0);
		Host.Frames(400);
		Assert.Contains(monster.audio.Played, clip => clip.name == "roar");
	}

	[Fact]
	public void MonsterEatsTheTargetItTouchesUntilItLeaves()
	{
		var monster = MonsterInArena(new Vector3(0, 0, 1));
		var target = monster.Target;
		// Touching the target starts eating: 76 frames (1.52 s) bring it to 2 hit points. Once the
		// contact ends, the same time costs the target nothing.
		var touch = new Collision(target.GetComponent<Collider>());
		monster.gameObject.SendMessage("OnCollisionEnter", touch);
		Assert.True(monster.animation.IsPlaying("eat"));
		Host.Frames(76);
		Assert.Equal(2, target.HitPoints);
		Assert.Contains(monster.audio.Played, clip => clip.name == "eat");
		monster.gameObject.SendMessage("OnCollisionExit", touch);
		Assert.True(monster.animation.IsPlaying("walk"));
		Host.Frames(76);
		Assert.Equal(2, target.HitPoints);
	}

	[Fact]
	public void MonsterTakesAnotherTargetWhenItsTargetDiesAndLeavesWithNone()
	{
		var monster = MonsterInArena(new Vector3(0, 0, 1));
		var first = monster.Target;
		var second = Scenes.Target("Treasure", new Vector3(0, 0, -5));
		// After a trigger from the first target, which has one hit point, the monster should move
		// on to Treasure within 140 frames (2.8 s). With no target left it removes itself and logs
		// why.
		first.HitPoints = 1;
		monster.gameObject.SendMessage("OnTriggerEnter", first.GetComponent<Collider>());
		Host.Frames(140);
		Assert.Same(second, monster.Target);
		Assert.True(monster.animation.IsPlaying("walk"));
		Object.Destroy(second.gameObject);
		Host.Frames(2);
		Assert.False(monster);
		Assert.Contains("No target for Monster(Clone) - destroying", Log);
	}

	[Fact]
	public void AWeaponInHandKillsTheMonsterIntoARagdollWithItsPoseSkinAndSpeed()
	{
		var monster = MonsterInArena(new Vector3(0, 0, 10));
		var dead = false;
		monster.Dead += (sender, e) => dead = true;
		// The velocity is read before the hit so the test can check that the ragdoll carries it
		// on.
		var velocity = monster.rigidbody.velocity;
		Hit(monster, Weapon(true));
		var ragdoll = GameObject.Find("ragdoll(Clone)");
		Assert.True(dead);
		Assert.True(ragdoll.transform.position == monster.transform.position);
		Assert.True(ragdoll.rigidbody.velocity == velocity);
		Assert.Same(monster.transform.GetChild(0).renderer.material, ragdoll.transform.GetChild(0).renderer.material);
		Assert.NotNull(GameObject.Find("BloodSpot(Clone)"));
		// The monster is gone one frame after the hit. The ragdoll has already played hit and
		// death, and one collision adds another hit; after 1000 frames (20 s) the ragdoll is gone
		// too.
		Host.Frame();
		Assert.False(monster);
		ragdoll.SendMessage("OnCollisionEnter", new Collision());
		Assert.Equal(new[] { "hit", "death", "hit" }, ragdoll.audio.Played.Select(clip => clip.name));
		Host.Frames(1000);
		Assert.False(ragdoll);
	}

	[Fact]
	public void HitsCountOnlyWeaponsInHandAndTheSpeedOfOtherBodies()
	{
		var monster = MonsterInArena(new Vector3(0, 0, 10));
		// Starting at 10 HP: a weapon not held does nothing, and a body at speed 4 only splashes
		// blood. A body at speed 9 takes 1.2 HP, leaving 8.8, and brings a blood spot and the hit
		// sound.
		monster.HP = 10;
		Hit(monster, Weapon(false));
		Assert.Null(GameObject.Find("BloodSplash(Clone)"));
		Hit(monster, Body(4));
		Assert.NotNull(GameObject.Find("BloodSplash(Clone)"));
		Assert.Equal((10f, false), (monster.HP, monster.audio.Played.Any(clip => clip.name == "hit")));
		Hit(monster, Body(9));
		Assert.Equal(8.8f, monster.HP, 3);
		Assert.NotNull(GameObject.Find("BloodSpot(Clone)"));
		Assert.Contains(monster.audio.Played, clip => clip.name == "hit");
	}

	[Fact]
	public void NotIlluminatedLevelAndSkinUseTheNotIlluminatedMaterial()
	{
		var monster = MonsterInArena(new Vector3(0, 0, 10));
		((GameLevel)Object.FindObjectOfType(typeof(GameLevel))).NotIlluminatedLevel = true;
		Hit(monster, Weapon(true));
		Assert.Same(monster.NotIlliminatedMaterial, GameObject.Find("ragdoll(Clone)").transform.GetChild(0).renderer.material);
		monster.IsNotIlluminatedSkin = true;
		Assert.Same(monster.NotIlliminatedMaterial, monster.transform.GetChild(0).renderer.material);
		monster.NotIlliminatedMaterial = null;
		Assert.Throws<Exception>(() => monster.IsNotIlluminatedSkin = true);
	}

	[Fact]
	public void AMobNearerToTheTargetMakesItStepBackAndAside()
	{
		var far = MonsterInArena(new Vector3(0, 0, 10));
		var near = Monster(new Vector3(0, 0, 5));
		Host.Frame();
		// Both monsters start still so that any push shows. The nearer one ignores the farther
		// one, while the farther one is sent back along -z, away from the target, and sideways.
		far.rigidbody.velocity = near.rigidbody.velocity = Vector3.zero;
		Hit(near, far.GetComponent<Collider>());
		Assert.True(near.rigidbody.velocity == Vector3.zero);
		Hit(far, near.GetComponent<Collider>());
		Assert.True(far.rigidbody.velocity.z < 0 && far.rigidbody.velocity.x != 0);
	}

	[Fact]
	public void TouchingARagdollPartAttacksAndKnocksTheRagdollAway()
	{
		var monster = MonsterInArena(new Vector3(0, 0, -10));
		// The collider sits on a child named arm while the Rigidbody is on the parent, and the
		// push lands on the parent. After 16 frames (0.32 s) the ragdoll flies off along +z, away
		// from the monster, and 16 more end the attack.
		var ragdoll = new GameObject("ragdoll");
		ragdoll.transform.position = new Vector3(0, 0, 2);
		var arm = new GameObject("arm");
		arm.transform.parent = ragdoll.transform;
		var body = ragdoll.AddComponent<Rigidbody>();
		Hit(monster, arm.AddComponent<Collider>());
		Assert.True(monster.animation.IsPlaying("attack"));
		Host.Frames(16);
		Assert.True(body.velocity.z > 100);
		Host.Frames(16);
		Assert.True(monster.animation.IsPlaying("walk"));
	}

	[Fact]
	public void DeactivateIdlesItActivateSendsItOnAndHellRemovesIt()
	{
		var monster = MonsterInArena(new Vector3(0, 0, 10));
		// Deactivate idles the monster, and its zeroed velocity must stay zero through a frame;
		// Activate sends it on again. A trigger from an object named Hell removes the
		// MonsterBehaviour but leaves its game object.
		monster.Deactivate();
		monster.rigidbody.velocity = Vector3.zero;
		Host.Frame();
		Assert.True(monster.animation.IsPlaying("idle") && monster.rigidbody.velocity == Vector3.zero);
		monster.Activate();
		Host.Frame();
		Assert.True(monster.animation.IsPlaying("walk") && monster.rigidbody.velocity != Vector3.zero);
		monster.gameObject.SendMessage("OnTriggerEnter", new GameObject("Hell").AddComponent<Collider>());
		Host.Frame();
		Assert.False(monster);
		Assert.True(monster.gameObject);
	}

	[Fact]
	public void TargetReportsHealthChangesAndShrinksAwayAtZero()
	{
		var target = Scenes.Target("Princess", Vector3.zero);
		Host.Frame();
		var changes = new List<int>();
		var destroyed = 0;
		// Losses are reported as positive deltas, 1 then 2. Decreasing at 0 reports nothing and
		// does not raise Destroyed again. The target then shrinks and is gone within 55 frames
		// (1.1 s).
		target.HealthChanged += (sender, e) => changes.Add(e.Delta);
		target.Destroyed += (sender, e) => destroyed++;
		target.DecreaseHitPoints();
		target.SetHitPoints(0);
		target.DecreaseHitPoints();
		Assert.Equal(new[] { 1, 2 }, changes);
		Assert.Equal(1, destroyed);
		Host.Frames(10);
		Assert.True(target.transform.localScale.x < 1);
		Host.Frames(45);
		Assert.False(target);
	}

	[Fact]
	public void ScaleDownShrinksItsObjectToNothingThenRemovesItself()
	{
		var scaleDown = new GameObject("Princess").AddComponent<ScaleDown>();
		// 200 frames are 4 s. By then the scale is zero and the ScaleDown component has removed
		// itself.
		Host.Frames(200);
		Assert.True(scaleDown.transform.localScale == Vector3.zero);
		Assert.False(scaleDown);
	}
}
