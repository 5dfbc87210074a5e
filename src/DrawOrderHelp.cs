/*
 * Keeps an invisible object following its parent: Start caches the transform and shrinks it to
 * zero scale, and every frame Update copies the parent's local position with y negated and z fixed
 * at 100.
 */
using JsonFx.Json;
using UnityEngine;

public class DrawOrderHelp : UnityEngine.MonoBehaviour
{
        private UnityEngine.Transform _transform;

        public DrawOrderHelp()
        {
        }

        private void Start()
        {
                _transform = transform;

                _transform.localScale = UnityEngine.Vector3.zero;
        }

        private void Update()
        {
                UnityEngine.Vector3 position = _transform.parent.localPosition;
                position.z = 100f;
                position.y = -(position.y);
                _transform.localPosition = position;
        }
}
