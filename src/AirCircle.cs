/*
 * Moves the flying enemy's target point around a circle of radius one centred on its starting
 * position, one turn every 2π seconds.
 */
using UnityEngine;
[RequireComponent(typeof(FlyingEnemy))]
public class AirCircle : MonoBehaviour
{
    Vector2 spawn;
    FlyingEnemy FlyingEnemy;
    void Start() { spawn = transform.position; FlyingEnemy = GetComponent<FlyingEnemy>(); }
    void Update()
    {
        FlyingEnemy.TargetDestination = spawn + new Vector2(Mathf.Sin(Time.timeSinceLevelLoad), Mathf.Cos(Time.timeSinceLevelLoad));
    }
}
