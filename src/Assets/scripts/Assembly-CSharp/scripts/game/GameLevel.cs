/*
 * Starts one coroutine per Spawn when the level starts. Each coroutine places a copy of a random
 * mob type at the spawn zone every IntervalSeconds, but only while fewer than MaxSimultaneousMobs
 * are alive, and stops once MaxMobs have been made. When a monster raises Dead, its Score is added
 * to the level total, the total is shown through ScoreScript, and the monster leaves the spawn's
 * live list.
 */
using System;
using System.Collections;
using UnityEngine;

public class GameLevel : MonoBehaviour
{
    public bool NotIlluminatedLevel;
    public Spawn[] Spawns;
    public ScoreScript ScoreScript;

    [HideInInspector]
    public uint Score;

    void Start()
    {
        foreach (var spawn in Spawns)
            StartCoroutine(RunSpawn(spawn));
    }

    private IEnumerator RunSpawn(Spawn spawn)
    {
        if (spawn.WaitBeforeFirstStart)
            yield return new WaitForSeconds(spawn.IntervalSeconds);

        while (spawn.TotalSpawnedMobsCount < spawn.MaxMobs)
        {
            // A mob destroyed without raising Dead compares equal to null, so it is dropped here
            // and no longer takes a live slot.
            spawn.SpawnedMobs.RemoveAll(mob => mob == null);
            if (spawn.SpawnedMobs.Count < spawn.MaxSimultaneousMobs)
            {
                var mob = (GameObject)Instantiate(spawn.MobTypes.TakeByRandom(), spawn.SpawnZone.position, spawn.SpawnZone.rotation);
                var monster = mob.GetComponent<MonsterBehaviour>();
                monster.Target = spawn.MobTarget.GetComponent<MobTarget>();
                monster.Dead += OnMonsterDead;
                monster.Dead += (sender, e) => spawn.SpawnedMobs.Remove(mob);
                spawn.TotalSpawnedMobsCount++;
                spawn.SpawnedMobs.Add(mob);
            }
            yield return new WaitForSeconds(spawn.IntervalSeconds);
        }
    }

    private void OnMonsterDead(object sender, EventArgs e)
    {
        Score += ((GameObject)sender).GetComponent<MonsterBehaviour>().Score;
        ScoreScript.DisplayScore(Score);
    }
}
