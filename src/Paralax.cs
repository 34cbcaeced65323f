using UnityEngine;

public class Paralax : MonoBehaviour
{
    [Range(0f, 1f)]
    public float NearScrollSpeed = .2f;
    [Range(0f, 1f)]
    public float FarScrollSpeed = .05f;
    public Transform Near;
    public Transform Far;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Layers move against this object's position, scaled by speed. At x 10, Near sits at local
        // x -2 and Far at -0.5.
        Near.transform.localPosition = transform.position * -NearScrollSpeed;
        Far.transform.localPosition = transform.position * -FarScrollSpeed;
    }

}
