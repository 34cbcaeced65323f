/*
 * Component whose Start and Update hooks are empty, so it does nothing at runtime.
 */
using UnityEngine;

public class KillInSeconds : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
