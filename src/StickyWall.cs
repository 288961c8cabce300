/*
 * Halves the linear and angular velocity of any rigidbody that collides with this object.
 */
using UnityEngine;

public class StickyWall : MonoBehaviour
{
    void OnCollisionEnter(Collision col)
    {
        if (col.collider.GetComponent<Rigidbody>() != null)
        {
            col.collider.GetComponent<Rigidbody>().velocity /= 2;
            col.collider.GetComponent<Rigidbody>().angularVelocity /= 2;
        }
    }
}
