/*
 * A child trigger that pushes its parent rigidbody sideways, away from overlapping bodies that
 * move at a similar velocity. Pushes gathered in OnTriggerStay are applied as acceleration in
 * FixedUpdate. Its own rotation is pinned to face +z every frame.
 */
using UnityEngine;

public class MBWhammyRepulsor : MonoBehaviour
{
    public float forceScale = 1.0f;
    public float minRelativeVelocitySq = 5.0f;

    private Vector3 accumulatedForce;
    private Rigidbody parentBody;
    private Quaternion zRotation;
    
    protected Transform repulsorTransform;

    private void Awake()
    {
        repulsorTransform = transform;

        // The parent must have a rigidbody, because every later step uses it.
        parentBody = repulsorTransform.parent.rigidbody;

        zRotation = Quaternion.LookRotation( Vector3.forward );
        repulsorTransform.rotation = zRotation;
    }

    private void OnEnable()
    {
        accumulatedForce = Vector3.zero;
    }

    private void Update()
    {
        Profiler.StartProfile("Repulsor_Update");
        
        repulsorTransform.rotation = zRotation;

        Profiler.EndProfile("Repulsor_Update");
    }

    private void FixedUpdate()
    {
        Profiler.StartProfile("Repulsor_FixedUpdate");

        parentBody.AddForce(forceScale * accumulatedForce, ForceMode.Acceleration);

        // Only the x component is ever added to, so clearing x empties the accumulated push for
        // the next physics step.
        accumulatedForce.x = 0.0f;
        
        Profiler.EndProfile("Repulsor_FixedUpdate");
    }

    private void OnTriggerStay(Collider otherCollider)
    {
        Profiler.StartProfile("Repulsor_OnTriggerStay");

        GameObject repObj = otherCollider.gameObject;
        Vector3 vel = parentBody.velocity - repObj.rigidbody.velocity;

        vel.z = 0.0f;
        // Pushes only when the squared relative speed in the x-y plane is below 5, about 2.24
        // units per second.
        if (vel.sqrMagnitude < minRelativeVelocitySq)
        {
			// Points from the other object toward this one, kept on the x axis only.
			Vector3 fromRepulseToRepulsor = transform.position - repObj.transform.position;  
			fromRepulseToRepulsor.y = 0.0f;
			fromRepulseToRepulsor.z = 0.0f;

            accumulatedForce += (fromRepulseToRepulsor);
        }

        Profiler.EndProfile("Repulsor_OnTriggerStay");
    }
}
