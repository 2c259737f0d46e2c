using UnityEngine;

// A detached burst of particles: removes its object once it has played out.
public class OneTimeParticle : MonoBehaviour
{
    public float lifetime = 2f;

    private void Update()
    {
        lifetime -= Time.deltaTime;
        if (lifetime <= 0f)
            Destroy(gameObject);
    }
}
