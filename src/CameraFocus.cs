/*
 * Marks a point that CameraFollow can frame together with the player, and supplies the zoom range
 * and an optional one-sided trigger for it. The sign of each DirectionLimit component sets which
 * side of the offset line the player must be on, and zero leaves that axis unrestricted. Editor
 * gizmos draw the limit lines and direction arrows.
 */
using UnityEngine;

public class CameraFocus : MonoBehaviour {
    public float OrthoSize = 18;
    public float MaxOrthoSize = 25;
    /// <summary>
    /// Only the sign of each component matters: a positive x means the player must be at or right
    /// of the focus x plus LimitOffset.x, and a negative x means at or left of it.
    /// </summary>
    public Vector2 DirectionLimit = Vector2.zero;
    public Vector2 LimitOffset = Vector2.zero;

    void OnDrawGizmos()
    {
        Gizmos.color = Color.magenta;
        Gizmos.DrawSphere(transform.position, 2);
    }

    void OnDrawGizmosSelected()
    {
        // Horizontal
        Gizmos.color = Color.green;
        Gizmos.DrawLine(new Vector2(transform.position.x + LimitOffset.x, transform.position.y - 10f),
            new Vector2(transform.position.x + LimitOffset.x, transform.position.y + 10f));

        // Left
        if (DirectionLimit.x < 0)
        {
            Gizmos.DrawRay(new Vector2(transform.position.x + LimitOffset.x, transform.position.y) , Vector3.left * 3);
        }
       
        // Right
        if (DirectionLimit.x > 0)
        {
            Gizmos.DrawRay(new Vector2(transform.position.x + LimitOffset.x, transform.position.y), Vector3.right * 3);
        }

        // Vertical
        Gizmos.color = Color.blue;
        Gizmos.DrawLine(new Vector2(transform.position.x - 10f, transform.position.y + LimitOffset.y),
            new Vector2(transform.position.x + 10f, transform.position.y + LimitOffset.y));

        //Down
        if (DirectionLimit.y < 0)
        {
            Gizmos.DrawRay(new Vector2(transform.position.x, transform.position.y + LimitOffset.y), Vector3.down * 3);
        }

        // Up
        if (DirectionLimit.y > 0)
        {
            Gizmos.DrawRay(new Vector2(transform.position.x, transform.position.y + LimitOffset.y), Vector3.up * 3);
        }
    }


    // Use this for initialization
    void Start ()
	{
	    // Keeps MaxOrthoSize at least OrthoSize, so 18 and 10 become 18 and 18; CameraFollow uses
	    // the max as the focus's reach and the min as a zoom floor.
	    if (MaxOrthoSize < OrthoSize)
	    {
	        MaxOrthoSize = OrthoSize;
	    }
	}
}
