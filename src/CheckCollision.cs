/*
 * Exposes a public colliding flag that physics callbacks set true on collision entry and false on
 * stay or exit.
 */
using UnityEngine;

public class CheckCollision : MonoBehaviour
{
    public bool colliding;
    private void OnCollisionEnter(Collision collider)
    {
        colliding = true;
    }
    private void OnCollisionStay(Collision collider)
    {
        colliding = false;
    }
    private void OnCollisionExit(Collision collider)
    {
        colliding = false;
    }
}
