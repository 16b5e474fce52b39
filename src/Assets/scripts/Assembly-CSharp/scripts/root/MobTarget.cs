/*
 * Tracks a target's hit points. It raises HealthChanged on each change and Destroyed when the
 * points reach zero, then shrinks the object and removes it after one second.
 */
using System;
using UnityEngine;

public class MobTarget: MonoBehaviour
{
    public int HitPoints;
    public int HitPointsMax = 1;

    [HideInInspector]
    public MonsterBehaviour InHands;

    public event EventHandler<HealthChangedEventArgs> HealthChanged;
    public event EventHandler Destroyed;
    
	void Start ()
	{
	    HitPoints = HitPointsMax;
	}

    public int SetHitPoints(int hp)
    {
        // Zero means the target is already dying; further hits are ignored and raise no events.
        if (HitPoints == 0) //already dying
            return 0;

        // Delta is old minus new, so a hit from 3 to 2 reports 1; the event is raised before
        // HitPoints is updated.
        var delta = HitPoints - hp;

        var healthChanged = HealthChanged;
        if(healthChanged != null)
            healthChanged(this, new HealthChangedEventArgs(delta));

	    HitPoints = hp;
        
        Debug.Log("Obj name=" + gameObject.name + " HP = " + hp);

        if(hp == 0)
        {
            var destroyed = Destroyed;
            if(destroyed != null)
                destroyed(this, System.EventArgs.Empty);
            
            //scale mob for anminate dead
            gameObject.AddComponent<ScaleDown>();
            Destroy(gameObject, 1);
        }

        return hp;
    }
    
    /// <summary>
    /// Removes one point per call; five calls from 5 reach zero and trigger the destruction.
    /// </summary>
    public int DecreaseHitPoints()
    {
        return SetHitPoints(HitPoints - 1);
    }

    public class HealthChangedEventArgs : EventArgs
    {
        public HealthChangedEventArgs(int delta)
        {
            Delta = delta;
        }

        public int Delta { get; private set; }
    }
}
