/*
 * Defines a directional gravity zone: GetGravityVector turns the object's z rotation into a vector
 * scaled by GravityMultiplier, and Start stretches the child named particles to cover the zone
 * with a margin.
 */
using UnityEngine;

public class GravBoost : MonoBehaviour
{
    public float GravityMultiplier = 1;

    private void Start()
    {
        // Throws if the object has no child named particles.
        var particleGO = transform.Find("particles").gameObject;
        var particles = particleGO.GetComponent<ParticleSystem>();

        var shape = particles.shape;
        shape.scale = new Vector3(transform.localScale.x + 5, transform.localScale.y + 20, 1);
    }

    public Vector2 GetGravityVector()
    {
        // A rotation of 0 points straight down, giving (0, -1) times the multiplier; a rotation of
        // 90 gives (1, 0).
        var angle = (transform.localEulerAngles.z - 90) * Mathf.Deg2Rad;
        return new Vector2(Mathf.Cos(angle) * GravityMultiplier, Mathf.Sin(angle) * GravityMultiplier);
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawRay(Vector3.zero, Vector3.down);
    }
}
