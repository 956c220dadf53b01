/*
 * Stops the thrown hook on its first trigger contact and reports the contact through
 * HookConnected, which Player subscribes to when it throws the hook.
 */
using System;
using UnityEngine;

public class RopeHook : MonoBehaviour
{
    public Action HookConnected;

    private Rigidbody2D _rigidbody;
    private RelativeJoint2D _relativeJoint;
    
    // Start is called before the first frame update
    private void Start()
    {
        _rigidbody = GetComponent<Rigidbody2D>();
        _relativeJoint = GetComponent<RelativeJoint2D>();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        _rigidbody.velocity = Vector2.zero;

        // On a kinematic body, the hook becomes dynamic and is held by a RelativeJoint2D at the
        // offset expressed in that body's rotated frame, so it follows the body.
        if (other.attachedRigidbody != null && other.attachedRigidbody.bodyType == RigidbodyType2D.Kinematic)
        {
            var offset = new Vector2(other.transform.position.x - transform.position.x,
                other.transform.position.y - transform.position.y);
            offset = offset.Rotate(-other.gameObject.transform.localEulerAngles.z);

            _rigidbody.bodyType = RigidbodyType2D.Dynamic;
            _relativeJoint.linearOffset = offset;
            _relativeJoint.connectedBody = other.attachedRigidbody;
        }

        // Raised on every trigger entry; Player ignores repeats.
        HookConnected.Invoke();
    }
}
