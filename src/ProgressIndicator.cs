/*
 * Shows a level's three goal markers through sprite renderers. SetAlpha fades all three together.
 * SetCompleted records one goal's state and, when it is complete, swaps that goal's marker to
 * CompletedIndicatorSprite.
 */
using System;
using UnityEngine;

public class ProgressIndicator : MonoBehaviour
{
    
    public GameObject CompletedIndicator;
    public GameObject TimeIndicator;
    public GameObject SwingsIndicator;
    
    public Sprite CompletedIndicatorSprite;

    private bool _levelCompleted;
    private bool _timeCompleted;
    private bool _swingsCompleted;

    public void SetAlpha(float alpha)
    {
        // All three markers are tinted white, so only alpha changes their look.
        CompletedIndicator.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, alpha);
        TimeIndicator.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, alpha);
        SwingsIndicator.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, alpha);
    }

    public void SetCompleted(LevelGoal goal, bool completed)
    {
        switch (goal)
        {
            case LevelGoal.Level:
                _levelCompleted = completed;
                // Only true swaps the sprite; passing false stores the flag but leaves whatever
                // sprite is already shown.
                if (completed)
                    CompletedIndicator.GetComponent<SpriteRenderer>().sprite = CompletedIndicatorSprite;
                break;
            case LevelGoal.Swings:
                _swingsCompleted = completed;
                if (completed)
                    SwingsIndicator.GetComponent<SpriteRenderer>().sprite = CompletedIndicatorSprite;
                break;
            case LevelGoal.Time:
                _timeCompleted = completed;
                if (completed)
                    TimeIndicator.GetComponent<SpriteRenderer>().sprite = CompletedIndicatorSprite;
                break;
            default:
                // Any LevelGoal value other than these three throws.
                throw new ArgumentOutOfRangeException(nameof(goal), goal, null);
        }
    }
}
