/*
 * Pushes rigidbodies that touch this object into a swirl around it. Both callbacks cross
 * Vector3.forward with the offset direction, which gives (-y, x, 0): a push perpendicular to the
 * offset in the XY plane. Bodies that collide also get a pull toward the centre of 0.7 times the
 * offset, and the sum is scaled by 3. Bodies in the trigger get the perpendicular push scaled by 2
 * times the absolute value of 3 minus their planar distance, so a distance of 1 gives a factor of
 * 4 and a distance of 3 gives 0.
 */
using System;
using UnityEngine;

#pragma warning disable 219
#pragma warning disable 414
#pragma warning disable 168

public class ItemSpinWind : UnityEngine.MonoBehaviour
{
        private UnityEngine.Vector3 rightUp = UnityEngine.Vector3.Normalize(new UnityEngine.Vector3(1f, 1f, 0f));

        public ItemSpinWind()
        {
        }

        private void OnCollisionStay(UnityEngine.Collision collisionInfo)
        {
                if ((collisionInfo.rigidbody))
                {
                        UnityEngine.Vector3 offset = (collisionInfo.transform.position) - (transform.position);

                        UnityEngine.Vector3 force = (UnityEngine.Vector3.Cross(UnityEngine.Vector3.forward, offset.normalized)) - (((offset) * (0.7f)));

                        collisionInfo.rigidbody.AddForce(((force) * (3f)));
                }
        }

        private void OnTriggerStay(UnityEngine.Collider other)
        {
                if ((other.attachedRigidbody))
                {
                        UnityEngine.Vector3 offset = (other.transform.position) - (transform.position);

                        UnityEngine.Vector3 force = UnityEngine.Vector3.Cross(UnityEngine.Vector3.forward, offset.normalized);

                        offset.z = 0f;
                        float distance = offset.magnitude;

                        other.attachedRigidbody.AddForce((((force) * (2f)) * (UnityEngine.Mathf.Abs(((3f) - (distance))))));
                }
        }
}
