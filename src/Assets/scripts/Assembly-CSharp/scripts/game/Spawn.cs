/*
 * Plain serializable data for one spawner: prefab list, target and zone transforms, spawn
 * counters, and interval and count limits; it holds no logic of its own.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Spawn
{
    public GameObject[] MobTypes;
    public Transform MobTarget;

    public Transform SpawnZone;

    [HideInInspector]
    public int TotalSpawnedMobsCount;
    
    [HideInInspector]
    public readonly List<GameObject> SpawnedMobs = new List<GameObject>();

    public bool WaitBeforeFirstStart = true;
    public int IntervalSeconds = 2;

    public int MaxSimultaneousMobs = 3;
    public int MaxMobs = 30; 
}
