/*
 * Pushes dynamic 2D bodies along FanDirection each frame. A circle of radius FanWidth is cast from
 * the fan along that direction, and each dynamic body hit within MaxDistance gets a force that
 * grows as the body gets closer.
 */
using UnityEngine;

public class Fan : MonoBehaviour
{
    public Vector2 FanDirection;
    public float FanWidth = 1;
    public float FanForce = 100;
    public float MaxDistance = 50;

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawRay(transform.position, FanDirection.normalized * MaxDistance);

        var perpendicular = new Vector2(FanDirection.normalized.y, -FanDirection.normalized.x).normalized;
        Gizmos.DrawRay(transform.position, perpendicular * FanWidth);
        Gizmos.DrawRay(transform.position, perpendicular * -FanWidth);
    }

    void Update()
    {

        // No distance argument is passed, so the cast is unbounded and MaxDistance is enforced
        // afterwards by center distance.
        var circleCastHits = Physics2D.CircleCastAll(new Vector2(transform.position.x, transform.position.y), FanWidth, FanDirection.normalized);
        foreach (var hit in circleCastHits)
        {
            // Static and kinematic bodies, and colliders without a rigidbody, are not pushed.
            if (hit.rigidbody == null || (hit.rigidbody != null && hit.rigidbody.bodyType != RigidbodyType2D.Dynamic)) continue;
            // Check to see if the hit is past the max distance
            var hitDistance = Vector2.Distance(hit.rigidbody.gameObject.transform.position, transform.position);
            if (hitDistance >= MaxDistance) continue;


            // The force is FanDirection times FanForce times 2, divided by the distance, and the
            // direction is not normalized, so its length scales the force: a unit direction with
            // force 100 at distance 10 gives 20.
            var fanForce = FanDirection * FanForce / hitDistance * 2;

            hit.rigidbody.AddForce(fanForce);
        }

    }
}
