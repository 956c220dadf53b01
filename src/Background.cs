/*
 * Sizes the particle emitter's shape to this object's scale and caps the particle count at a fifth
 * of its area; for example, a 20 by 10 scale allows 40 particles.
 */
using UnityEngine;

public class Background : MonoBehaviour
{
    public ParticleSystem Particles;

    private void Start()
    {
        var shape = Particles.shape;
        shape.scale = transform.localScale;
        var main = Particles.main;
        main.maxParticles = (int)(shape.scale.x * shape.scale.y * 0.2);
    }
}
