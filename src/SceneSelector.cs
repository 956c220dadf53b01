/*
 * Map marker that holds the scene name for its level.
 */
using UnityEngine;

public class SceneSelector : MonoBehaviour
{
    public string LevelScene;
}
