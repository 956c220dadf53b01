/*
 * Builds a rope at start from NodeCount copies of the RopeNode prefab laid in a line along
 * StartDirection. Each copy is tied to the previous one by its DistanceJoint2D, and the first is
 * tied to this object's rigidbody. If ConnectedObject is set, it gets a new joint to the last
 * node. Each frame the LineRenderer receives this object's origin followed by the local position
 * of every node.
 */
using System.Collections.Generic;
using UnityEngine;

public class FreeRope : MonoBehaviour
{

    public int NodeCount = 5;
    public Vector2 StartDirection;
    public float Length = 5;
    public float NodeMass = 20;
    public GameObject RopeNode;
    public GameObject ConnectedObject;

    private Rigidbody2D _startBody;
    private LineRenderer _lineRenderer;

    private List<GameObject> _hookNodes = new List<GameObject>();

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawRay(transform.position, StartDirection.normalized * Length);
    }

	// Use this for initialization
	void Start ()
	{
		_startBody = GetComponent<Rigidbody2D>();
	    _lineRenderer = GetComponent<LineRenderer>();

        // One point for the anchor plus one for each node.
        _lineRenderer.positionCount = NodeCount + 1;
	    // Length 5 with 5 nodes spaces the nodes 1 unit apart, and each joint keeps that spacing.
	    var nodeLength = Length / NodeCount;

        var moveDir = Vector2.zero;
	    DistanceJoint2D joint = null;
        var connectTo = _startBody;
		for (int i = 0; i < NodeCount; i++)
	    {
	        moveDir += StartDirection.normalized * nodeLength;

            // The position passed here is replaced by the localPosition set after parenting, which
            // places each node relative to this object.
            var go = Instantiate(RopeNode, moveDir, Quaternion.identity);
	        go.transform.parent = transform;
			go.transform.localPosition = moveDir;

            joint = go.GetComponent<DistanceJoint2D>();
	        joint.enableCollision = true;
	        joint.distance = nodeLength;
	        // Ties the node to the previous node, or to this object's body for the first node.
	        joint.connectedBody = connectTo;

	        // The current node becomes the target for the next node's joint; after the loop it is
	        // the last node, which ConnectedObject attaches to.
	        connectTo = go.GetComponent<Rigidbody2D>();
	        connectTo.mass = NodeMass;

	        _hookNodes.Add(go);
	    }

	    // Without a ConnectedObject the far end of the rope hangs free.
	    if (!ConnectedObject) return;
		var connectedJoint = ConnectedObject.AddComponent(typeof(DistanceJoint2D)) as DistanceJoint2D;
	    if (!connectedJoint) return;
        // Auto distance is turned off so that the joint keeps the node spacing instead of the
        // current gap.
        connectedJoint.autoConfigureDistance = false;
        connectedJoint.distance = nodeLength;
	    connectedJoint.enableCollision = false;
		connectedJoint.connectedBody = connectTo;
    }

    public void Update()
    {
		var positions = new Vector3[_hookNodes.Count + 2];
		// The first point is the rope's own origin in local space, and the node positions follow
		// in chain order.
		positions[0] = Vector3.zero;

        for (var i = 0; i < _hookNodes.Count; i++)
        {
            var position = _hookNodes[i].transform.localPosition;
			positions[i + 1] = position;
        }

        _lineRenderer.SetPositions(positions);
    }
}
