using UnityEngine;

public class PhysicsZone : MonoBehaviour
{
    public Vector2 Push;
    public bool Slippery;

    // Start is called before the first frame update
    void Start()
    {
        // Set at runtime so queries against PhysicsTriggers find this zone.
        gameObject.layer = LayerMask.NameToLayer("PhysicsTriggers");
    }
}
