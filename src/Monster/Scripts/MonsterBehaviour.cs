/*
 * Drives one monster as a small state machine of run, eat, dead and idle. Each physics step it
 * turns toward its MobTarget and pushes forward, roaring at random intervals; touching a target
 * switches it to eating, which wears the target's hit points down bite by bite. Collisions also
 * nudge it around closer mobs, knock ragdolls away, and turn the speed of hitting objects into
 * blood effects and damage. When HP reaches zero, CheckDeath swaps the monster for a posed ragdoll
 * replacement, raises Dead and destroys the monster.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class MonsterBehaviour : MonoBehaviour 
{
	public event System.EventHandler Dead;
	public Material NotIlliminatedMaterial;

	private bool isNotIlluminatedSkin;
	public bool IsNotIlluminatedSkin
	{
		get{
			return isNotIlluminatedSkin;
		}
		// Setting true needs NotIlliminatedMaterial and puts it on the first child; setting false
		// changes only the flag and leaves the current material in place.
		set{
			isNotIlluminatedSkin = value;
			if(value){
				if(NotIlliminatedMaterial==null) throw new System.Exception("Not illiminated material doest not setted!");
				Transform skin = transform.GetChild(0).transform;
				skin.renderer.material = NotIlliminatedMaterial;
			}
		}
	}
	
	#region move + rotate monster
	
	/// <summary>
	/// Shared by both timed actions: in Run it counts toward the next roar, in Eat toward the next
	/// bite, so each mode change resets it.
	/// </summary>
	private float actionTimer=0;
	//time of state
	private float timeToRoar;
	//time to make roar
	
	public enum MoveMode{ Run, Eat, Dead, Idle };

	//moving state
	private MoveMode moveMode;

	private CharacterJoint targetJoint;

	public Transform hand; //hand to make joint on

	public float TimeToEat=1.5f;
	public MobTarget Target;
	
	/// <summary>
	/// FixedUpdate only sets goalRotation; LateUpdate slerps lastRotation toward it, e.g. smooth 4
	/// at 0.02 s per frame covers 8% of the remaining angle.
	/// </summary>
	private Quaternion lastRotation;
	private Quaternion goalRotation;
	public float smooth = 4f;
	
	private bool goLeftOnObstacle;
	
	private readonly System.Object syncObj = new System.Object();
	
	/// <summary>
	/// Set once death has been handled so a later CheckDeath call returns false instead of spawning
	/// a second replacement.
	/// </summary>
	private bool killed;
	
	void Start () 
	{
		// The side to sidestep toward is fixed once per monster.
		goLeftOnObstacle = Random.value < 0.5f;
		if(Target == null)
			SetRandomTarget();
		speed = DefaultSpeed;
		animation.CrossFade("walk");
		moveMode = MoveMode.Run;
		if(null == audio)
			gameObject.AddComponent<AudioSource>();
		
		// The integer overload of Random.Range excludes its upper bound, so the first roar comes
		// after 2 to 7 seconds.
		timeToRoar = Random.Range(2,8);
		actionTimer = 0;
	}

	public Transform LookAtTarget
	{
		get
		{
			// Any exception while reading Target, such as a missing target, yields null.
			try{
				return Target.transform;
			}
			catch{
				return null;
			}
		}
	}
	
	void LateUpdate () 
	{
		lastRotation = Quaternion.Slerp(lastRotation, goalRotation, smooth * Time.deltaTime);
		transform.rotation = lastRotation;
	}
	public Transform BloodSplash;
	public Transform BloodSpot;
	public Transform DeadReplacement;
	void FixedUpdate () 
	{
		// A target that is gone or has no hit points left is replaced; any meal in progress is
		// ended first.
		if(Target == null || Target.transform == null || Target.HitPoints == 0){
			if(moveMode == MoveMode.Eat) StopAttack();
			SetRandomTarget();
		}
		switch(moveMode){
		case MoveMode.Run:
			// With no target LookAtTarget is null and the exception is swallowed, so goalRotation
			// keeps its last value while the forward push below still happens.
			try{
				Vector3 v = new Vector3(LookAtTarget.position.x,transform.position.y,LookAtTarget.position.z);
				Debug.DrawLine(v, transform.position, Color.gray);
				goalRotation = Quaternion.LookRotation(v - transform.position, Vector3.up);
			}
			catch{
			}
			rigidbody.AddRelativeForce(Vector3.forward * speed * 140f );
			if((actionTimer+=Time.fixedDeltaTime)>timeToRoar){
				actionTimer = 0;
				audio.PlayOneShot(SoundServer.FindInCurrentScene.RoarSounds.TakeByRandom());
			}
			break;
		case MoveMode.Eat:
			// One bite per TimeToEat seconds; when a bite leaves the target at zero the monster
			// picks a new target and goes back to running.
			if((actionTimer+=Time.fixedDeltaTime)>TimeToEat){
				audio.PlayOneShot(SoundServer.FindInCurrentScene.EatSounds.TakeByRandom());
				actionTimer = 0;
				if(Target.DecreaseHitPoints()==0){
					Debug.Log("Target "+Target.name+" destroyed");
					SetRandomTarget();
					
					StopAttack();
					new WaitForSeconds(1);
				}
			}
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Picks any object tagged MobTarget; with none left the monster destroys its own game object.
	/// </summary>
	private void SetRandomTarget(){
		var randomTarget = GameObject.FindGameObjectsWithTag("MobTarget").TakeByRandom();
		Target = randomTarget != null ?
			randomTarget.GetComponent<MobTarget>() :
			null;
		
		if(Target == null) {
			Debug.LogWarning("No target for " + name + " - destroying");
			Destroy(gameObject);
		}
	}
	
	IEnumerator OnTriggerEnter(Collider collision) 
	{
		if(collision.name == "Hell"){
			// Destroy(this) removes only this component, so the body stays but stops moving and
			// reacting.
			Destroy(this);
			yield break;
		}
		if(moveMode!=MoveMode.Eat && collision.CompareTag("MobTarget"))
			Eat(collision.gameObject.GetComponent<MobTarget>());
		else yield break;
	}
	
	IEnumerator OnCollisionEnter(Collision collision) 
	{
		if(!enabled) yield break;
		foreach(var contact in collision.contacts){
			if(contact.otherCollider.name == "Hell"){
				Destroy(this);
				yield break;
			}
			if(moveMode!=MoveMode.Eat && contact.otherCollider.CompareTag("MobTarget")){
				Eat(contact.otherCollider.gameObject.GetComponent<MobTarget>());
				yield break;
			}
		}
		// Other mobs in contact are grouped per game object, and only the first one nearer the
		// target triggers a push backward and to the chosen side, sized by mass and speed.
		foreach(var pair in collision.contacts.Where(c=>c.otherCollider.CompareTag("Mob")).GroupBy(c=>c.otherCollider.attachedRigidbody.gameObject)){
			if(Vector3.Distance(pair.Key.rigidbody.position, Target.transform.position) < Vector3.Distance(rigidbody.position,Target.transform.position)){
				rigidbody.AddRelativeForce(Vector3.back * rigidbody.mass * speed * 60);
				rigidbody.AddRelativeForce((goLeftOnObstacle ? Vector3.left : Vector3.right) * rigidbody.mass * speed * 60);
				break;
			}
		}
		// Runs as a coroutine, so each ragdoll hit waits 0.6 s in total, and the damage code below
		// runs only after all these waits.
		foreach(var ragdollPart in collision.contacts.Where(c=>c.otherCollider.transform.GetParent().name.Contains("ragdoll"))){
			animation.CrossFade("attack");
			yield return new WaitForSeconds(0.3f);
			var ragdollRigidbody = GetMainRigidbody(ragdollPart.otherCollider.transform.GetParent());
			ragdollRigidbody.AddForce((ragdollRigidbody.transform.position - transform.position) * 50,ForceMode.Impulse);
			yield return new WaitForSeconds(0.3f);
			animation.CrossFade(moveMode == MoveMode.Eat ? "eat" : "walk");
		}
		
		// Sums one value per distinct collider: a held weapon counts its mass times 100, a weapon
		// not held counts 0, any other rigidbody its speed, e.g. a held weapon of mass 0.5 gives
		// 50.
		var otherVelocity = collision.contacts.GroupBy(o=>o.otherCollider).Sum(g=>{
			var otherRigidbody = g.Key.attachedRigidbody;
			var wpn = GetParentWeapon(g.Key.gameObject.transform);
			if(wpn){
				return wpn.IsInHand ? wpn.rigidbody.mass * 100 : 0; //weapon
			}
			if(otherRigidbody) return otherRigidbody.velocity.magnitude; //not weapon
			return 0;
		});
		// E.g. otherVelocity 9 gives hitMagnitude 6: one splash for passing 2, then hpDelta 1.2
		// makes the loop run twice, spotScale 0.024 rises to the 0.1 minimum and HP drops by 1.2.
		float hitMagnitude = otherVelocity / 1.5f;
		if(hitMagnitude > 2)
			Instantiate(BloodSplash,transform.position,Random.rotation);
		if(hitMagnitude > 4){
			float hpDelta = hitMagnitude/5;
			float splashsCount = hpDelta > 5 ? 5 : hpDelta;
			for(int i = 0;i<splashsCount;i++)
				Instantiate(BloodSplash,transform.position,Random.rotation);
			Transform spot = Instantiate(BloodSpot,new Vector3(transform.position.x,0.01f,transform.position.z), new Quaternion(0,Random.value * 360,0,100)) as Transform;
			float spotScale = hpDelta*0.02f;
			if(spotScale<0.1f) spotScale = 0.1f;
			if(spotScale>0.3f) spotScale = 0.3f;
			spot.transform.localScale = new Vector3(spotScale,spotScale,spotScale);
			HP -= hpDelta;
			if(!CheckDeath()) audio.PlayOneShot(SoundServer.FindInCurrentScene.HitSounds.TakeByRandom());
		}
	}
	private float speed;
	//mob run speed
	public float DefaultSpeed=1.5f;
	public float HP = 1;
	public uint Score = 1;
	/// <summary>
	/// Walks up the parent chain and returns the nearest Weapon, or null at the root.
	/// </summary>
	private Weapon GetParentWeapon(Transform current){
		var t = current.GetComponent<Weapon>();
		if(t) return t;
		return current.parent == null ? null : GetParentWeapon(current.parent);
	}
	/// <summary>
	/// Depth-first search returning the first rigidbody found on the transform or its descendants.
	/// </summary>
	public Rigidbody GetMainRigidbody(Transform trans){
		if(trans.rigidbody != null) return trans.rigidbody;
		foreach(Transform child in trans){
			var rigid = GetMainRigidbody(child);
			if(rigid != null) return rigid;
		}
		return null;
	}
	public bool CheckDeath(){
		lock(syncObj){
			if(HP>0 || killed) return false;
			StopAttack();
			moveMode = MoveMode.Dead;

			// The replacement starts at the monster's pose, takes its pose and velocity below so
			// it carries on falling, and is removed after 20 seconds.
			Transform t = Instantiate(DeadReplacement,transform.position,transform.rotation) as Transform;
			AudioSource s = t.gameObject.AddComponent<AudioSource>();

			t.gameObject.AddComponent<RagdollSound>();
			
			Transform skin = t.transform.GetChild(0).transform;
			
			if(((GameLevel)FindObjectOfType(typeof(GameLevel))).NotIlluminatedLevel)
				skin.renderer.material = NotIlliminatedMaterial;
			else skin.renderer.material = transform.GetChild(0).renderer.material;
			
			CopyTransformsRecurse(transform,t);
			SetVelocityRecurse(t,rigidbody.velocity);
			Destroy(t.gameObject,20);
			
			// The handler is copied before the null check; the sender is the game object, not this
			// component.
			var handler = Dead;
			if(handler != null)
				handler(gameObject, System.EventArgs.Empty);
			killed = true;
			Destroy(gameObject);
		}
		return true;
	}
	public static void SetVelocityRecurse(Transform t, Vector3 velocity)
	{
		if(t.rigidbody)
		{
			Debug.Log("Copy rigidbody velocity: " + velocity);
			t.rigidbody.velocity = velocity;
		}
		
		foreach(Transform child in t)
			SetVelocityRecurse(child, velocity);
	}
	
	public static void CopyTransformsRecurse(Transform src, Transform dst)
	{
		dst.position = src.position;
		dst.rotation = src.rotation;
		dst.localScale = src.localScale;
		
		// Children are matched by name among the source's direct children; a child with no match
		// keeps its pose and is not descended into.
		foreach(Transform child in dst)
		{
			// Match the transform with the same name
			var curSrc = src.Find(child.name);
			if (curSrc != null)
				CopyTransformsRecurse(curSrc,child);
		}
	}

	
	
	private void StopAttack(){
		animation.CrossFade("walk");
		moveMode = MoveMode.Run;
		actionTimer = 0;
		RemoveTargetJoint();
	}
	/// <summary>
	/// Entering Eat stops the body and faces the target; repeated calls while already eating are
	/// ignored.
	/// </summary>
	private void Eat(MobTarget target){
		if(moveMode == MoveMode.Eat) return;
		Target = target;
		animation.CrossFade("eat");
		actionTimer = 0;
		
		moveMode = MoveMode.Eat;
		transform.LookAt(Target.transform);
		rigidbody.velocity = new Vector3(0,0,0);
		CreateTargetJoint();
	}

	private void CreateTargetJoint(){
	}
	private void RemoveTargetJoint(){
	}
	/// <summary>
	/// Eating ends only when the object leaving contact is the current target.
	/// </summary>
	private void OnCollisionExit(Collision collision){
		if(!enabled) return;
		foreach(var contact in collision.contacts){
			if(contact.otherCollider.CompareTag("MobTarget") && contact.otherCollider.gameObject == Target.gameObject){
				StopAttack();
				break;
			}
		}
		
	}
	private void OnTriggerExit(Collider collision){
		if(moveMode == MoveMode.Dead) return;
		if(collision.CompareTag("MobTarget") && collision.gameObject == Target.gameObject){
			StopAttack();
			return;
		}
	}
	public void Deactivate(){
		StopAttack();
		animation.CrossFade("idle");
		moveMode = MoveMode.Idle;
		// Disabling stops FixedUpdate and LateUpdate; Unity still delivers collision messages to
		// disabled scripts, which is why the collision handlers check enabled.
		enabled = false;
		Debug.Log("Monster Behaviour deactivated");
	}
	/// <summary>
	/// Resumes running without resetting actionTimer.
	/// </summary>
	public void Activate(){
		animation.CrossFade("walk");
		moveMode = MoveMode.Run;
		enabled = true;
		Debug.Log("Monster Behaviour activated");
	}
	#endregion
}
