/*
 * Each physics step sums the weighted forces of all enabled steering behaviours, limits the sum to
 * MaxForce and divides by Mass. The acceleration is smoothed across steps, added to the velocity,
 * which is capped at MaxSpeed. The resulting displacement moves the vehicle through a
 * CharacterController, the transform or the rigidbody, and the new velocity then rebuilds the
 * local frame.
 */
using UnityEngine;

public class AutonomousVehicle : Vehicle
{
    private Vector3 _smoothedAcceleration;
	private Rigidbody _rigidbody;
	private CharacterController _characterController;

	void Start()
	{
	    _rigidbody = GetComponent<Rigidbody>();
		_characterController = GetComponent<CharacterController>();
	}

    void FixedUpdate()
    {
        // calculate steering force
        var totalForce = Vector3.zero;

        foreach (var behavior in Steerings)
            if (behavior.enabled)
                totalForce += behavior.WeighedForce;

        // find update time step
        var elapsedTime = Time.fixedDeltaTime;

        ApplySteeringForce(totalForce, elapsedTime);
    }

    void ApplySteeringForce(Vector3 force, float elapsedTime)
    {
        // A zero limit or time step leaves velocity and position untouched for this step.
        if (MaxForce == 0 || MaxSpeed == 0 || elapsedTime == 0)
            return;

        var clippedForce = Vector3.ClampMagnitude(force, MaxForce);
        var newAcceleration = clippedForce / Mass;

        // Without inertia, zero steering resets the stored speed.
        if (newAcceleration.sqrMagnitude == 0 && !HasInertia)
            Speed = 0;

        var newVelocity = Velocity;

        // Blends the new acceleration into the running average instead of using it directly, so
        // sudden force changes turn into gradual ones.
        _smoothedAcceleration = UnitySteer.OpenSteerUtility.blendIntoAccumulator(0.4f, newAcceleration, _smoothedAcceleration);

        newVelocity += _smoothedAcceleration * elapsedTime;
        newVelocity = Vector3.ClampMagnitude(newVelocity, MaxSpeed);

        // Planar vehicles keep their vertical velocity from before the step.
        if (IsPlanar)
            newVelocity.y = Velocity.y;

        Speed = newVelocity.magnitude;

        var deltaPosition = newVelocity * elapsedTime;
        
        // A CharacterController takes priority; with no rigidbody or a kinematic one the transform
        // is moved directly, otherwise MovePosition goes through physics.
        if(_characterController!=null){
			_characterController.Move(
				deltaPosition
			);
		}
		else if(_rigidbody == null || _rigidbody.isKinematic){
			 transform.position += deltaPosition;
		}
		else _rigidbody.MovePosition(_rigidbody.position+deltaPosition);
		

        RegenerateLocalSpace(newVelocity);
    }
}
