/*
 * Spins the basket's rigidbody, easing its angular velocity toward a target fraction of
 * topAngularVelocity each frame.
 */
using UnityEngine;

public class BingoBallsBasket : MonoBehaviour
{
    [SerializeField]
    float topAngularVelocity = 100;
    Rigidbody2D rigidbody2D;
    public new Collider2D collider;
    public float velocityChangeSpeed = 10f;
    public float normalizedAngularVelocity = 1f;
    public float targetNormalizedAngularVelocity = 0;

    void Awake()
    {
        rigidbody2D = GetComponent<Rigidbody2D>();
        collider = GetComponent<Collider2D>();
    }

    void Update()
    {
        // Exponential approach: at 60 fps with speed 10, about a sixth of the remaining gap closes
        // per frame; target 0.5 gives 50°/s.
        normalizedAngularVelocity = Mathf.Lerp(normalizedAngularVelocity, targetNormalizedAngularVelocity, Time.deltaTime * velocityChangeSpeed);
        rigidbody2D.angularVelocity = topAngularVelocity * normalizedAngularVelocity;
    }
}
