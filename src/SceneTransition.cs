/*
 * Any trigger entry asks SceneTransitionManager to load SceneName, arriving at the entrance named
 * by Entrance.
 */
using UnityEngine;

public class SceneTransition : MonoBehaviour
{
    public string SceneName;
    public string Entrance = "1";
    private void OnTriggerEnter2D(Collider2D collision)
    {
        SceneTransitionManager.Instance.StartTransition(SceneName, Entrance);
    }
}
