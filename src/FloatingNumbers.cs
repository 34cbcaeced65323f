/*
 * Pool-backed singleton that shows health changes as floating text. SpawnText takes a pooled
 * object, sets its text and colour, triggers its animation at the location and returns it after
 * 0.75 seconds. Instance is assigned in Start, and a zero change spawns nothing.
 */
using UnityEngine;
using ObjectPooling;

public class FloatingNumbers : ObjectPool
{
    public Color HurtColor;
    public Color HealColor;

    private static FloatingNumbers Instance { get; set; }

    void Start()
    {
        Instance = this;
    }

    public static void SpawnText(Vector3 location, int healthChange)
    {
        if (healthChange != 0)
        {
            Instance.StartCoroutine(Instance.SpawnTextRoutine(location, healthChange));
        }
    }

    private System.Collections.IEnumerator SpawnTextRoutine(Vector3 location, int healthChange)
    {
        var number = Create();

        // Negative values keep their minus sign; positive ones get a plus, so 5 shows "+5".
        number.GetComponent<TMPro.TextMeshPro>().text = healthChange < 0 ? healthChange.ToString() : "+" + healthChange;
        number.GetComponent<TMPro.TextMeshPro>().color = healthChange < 0 ? HurtColor : HealColor;

        number.GetComponent<Animator>().SetTrigger("Play");

        number.transform.position = location;

        yield return new WaitForSeconds(.75f);

        Dispose(number);
    }
}
