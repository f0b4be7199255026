/*
 * Spawns pooled projectiles from a row of fire slots set out along world forward from the
 * launcher. Each shot gets a random upward speed, a sideways speed in the set angle range, a
 * random turn about the vertical axis and a random spin. Awake precomputes the slot positions and
 * the tangent factors for the angle range, and Fire cycles through the slots by its count
 * argument.
 */
using UnityEngine;

public class MBLauncher : MonoBehaviour
{
    public  float   muzzleVelocityMin = 4f;
    public  float   muzzleVelocityMax = 6.5f;
    public  float   angleRangeMin = 0f;
    public  float   angleRangeMax = 30f;
    public  int     numFireSlots  = 5;
    public  float   slotSpacing   = 2f;

    protected float xOffsetMin;
    protected float xOffsetMax;

    protected Vector3[] fireSlots;


    protected void Awake()
    {
        // Tangent factors turn the upward speed into a sideways one: 0° gives 0 and 30° gives
        // about -0.577.
        xOffsetMin = -Mathf.Tan(angleRangeMin*Mathf.Deg2Rad);
        xOffsetMax = -Mathf.Tan(angleRangeMax*Mathf.Deg2Rad);

        fireSlots = new Vector3[numFireSlots];
        for( int i = 0; i < numFireSlots; ++i )
        {
            // Slot i sits i × slotSpacing units along world forward from the launcher, so 5 slots
            // spaced 2 apart cover 8 units.
            fireSlots[i] = i*slotSpacing*Vector3.forward + transform.position;
        }
    }

    public GameObject Fire(GameObject ammo, int count)
    {
		Profiler.StartProfile("Launcher");

        // The count must not be negative, because % keeps the sign; with 5 slots, a count of 7
        // fires from slot 2.
        int fs = count % numFireSlots;

        float zang = Random.Range(-35f, 35f);
        // Faces the shot backwards with a random turn of up to 35 degrees either way.
        Quaternion rotation = Quaternion.Euler(0f, 180f + zang, 0f);

		Profiler.StartProfile("Launcher 15");
        GameObject launched = ObjectPoolManager.CreatePooled(ammo, fireSlots[fs], rotation);
		Profiler.EndProfile("Launcher 15");

        float yvel = Random.Range(muzzleVelocityMin, muzzleVelocityMax);
        // With a yvel of 5 and an offset of -0.577, xvel is about -2.89, a launch 30 degrees off
        // vertical.
        float xvel = yvel * Random.Range(xOffsetMin, xOffsetMax);
        Vector3 v = new Vector3(xvel, yvel, 0f);

        Rigidbody body = launched.rigidbody;
        body.velocity = v;
        // The spin axis is random, and its rate is 0.25 to 3 radians per second.
        Vector3 r = Random.Range(0.25f, 3.0f) * Random.onUnitSphere;
        body.angularVelocity = r;

		Profiler.EndProfile("Launcher");

        return launched;
    }


    /// <summary>
    /// Editor-only display: a dot at the launcher and rays showing the two limits of the angle
    /// range.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.white;
        Gizmos.DrawSphere(transform.position, 0.1f);

        Vector3 dirAhead = transform.rotation*Vector3.up;

        Gizmos.color = Color.red;
        Quaternion rotMin = Quaternion.Euler(0f, 0f, angleRangeMin);
        Gizmos.DrawRay(transform.position, 3f*(rotMin * dirAhead));

        Gizmos.color = Color.magenta;
        Quaternion rotMax = Quaternion.Euler(0f, 0f, angleRangeMax);
        Gizmos.DrawRay(transform.position, 3f*(rotMax * dirAhead));
    }
}
