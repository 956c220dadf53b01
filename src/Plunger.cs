/*
 * Launches the player and animates the plunger sprite: TriggerPlunger sets the body's velocity
 * along the object's z rotation and starts Plunge. The plunger ignores further triggers until
 * Plunge has pushed out, waited ResetTime and retracted.
 */
using System.Collections;
using UnityEngine;

public class Plunger : MonoBehaviour
{
    public float Strength = 50;
    public float ResetTime = 1;
    
    private Rigidbody2D _playerBody;

    private GameObject _plungerSprite;
    
    private bool _plungerReady = true;
    
    void Start()
    {
        _playerBody = GameObject.FindGameObjectWithTag("PlayerBody").GetComponent<Rigidbody2D>();
        _plungerSprite = transform.Find("plunger_sprite").gameObject;
    }

    public void TriggerPlunger()
    {
        if (!_plungerReady) return;
        
        var angle = transform.eulerAngles.z;
        // An angle of 0 launches along +x, and 90 along +y.
        var dir = new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad));
        _playerBody.velocity = dir * Strength;

        // The extension depends on Strength: 50 gives 10 * 0.5 - 5.5 = -0.5, and 100 or more is
        // capped at 4.5.
        var endPos = Mathf.Min(4.5f, 10 * (Strength / 100) - 5.5f);

        StartCoroutine(Plunge(endPos));

        _plungerReady = false;
    }

    private IEnumerator Plunge(float toPos)
    {
        float yPos = -9.5f;

        var travelDist = toPos - yPos;
        // Pushes out in three frames, for example from -9.5 to -0.5 in steps of 3, then retracts
        // one unit per frame.
        var movement = travelDist / 3.0f;

        while (yPos < toPos)
        {
            yPos = Mathf.Min(toPos, yPos + movement);
            _plungerSprite.transform.localPosition = new Vector3(yPos, 0, 0);
            yield return null;
        }
        
        yield return new WaitForSeconds(ResetTime);

        while (yPos > -9.5f)
        {
            yPos = Mathf.Max(-9.5f, yPos - 1);
            _plungerSprite.transform.localPosition = new Vector3(yPos, 0, 0);
            yield return null;
        }

        _plungerReady = true;
    }
}
