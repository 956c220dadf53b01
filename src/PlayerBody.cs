/*
 * Forwards the player body's trigger contacts by tag. Leaving the bounds logs an analytics event
 * and reloads the scene. The finish and gravity zones raise the delegates that Player subscribes
 * to in Start, and plungers are fired directly. Exiting an AntiGrav or GravBoost zone raises
 * LeftGrav, which pairs each zone entry with one exit so that Player's zone count returns to zero.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.Analytics;

public class PlayerBody : MonoBehaviour {
    public Action FinishReached;
    public Action<Vector2> EnteredGrav;
    public Action LeftGrav;
    public bool IsFinished;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Oob"))
        {
            var ls = AppController.CurrentLevelStruct();
            if (ls != null)
            {
                Analytics.CustomEvent("OoB", new System.Collections.Generic.Dictionary<string, object>
                {
                    { "level", ls.SceneName }
                });
            }
            
            SceneManager.LoadScene(
                SceneManager.GetActiveScene().name
            );
        }
        else if (other.CompareTag("Finish"))
        {
            IsFinished = true;
            
            FinishReached.Invoke();
        }
        else if (other.CompareTag("AntiGrav"))
        {
            // AntiGrav zones always point gravity straight up.
            EnteredGrav.Invoke(new Vector2(0, 1));
        }
        else if (other.CompareTag("GravBoost"))
        {
            EnteredGrav.Invoke(other.GetComponent<GravBoost>().GetGravityVector());
        }
        else if (other.CompareTag("Plunger"))
        {
            other.gameObject.GetComponent<Plunger>().TriggerPlunger();
        }
        
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("AntiGrav") || other.CompareTag("GravBoost"))
        {
            LeftGrav.Invoke();
        }
    }
}
