/*
 * Gives static access to hit effect prefabs through the most recently awoken instance.
 */
using UnityEngine;

public class HitEffectPool : MonoBehaviour
{
    public GameObject Small;
    public GameObject Big;
    public GameObject Low;
    public GameObject SRK;

    private static HitEffectPool _instance;

    private void Awake()
    {
        _instance = this;
    }

    public static void PlayHitEffectAt(string type, Vector2 point, int forward)
    {
        // "low", "big" and "srk" pick their prefabs, and any other string gives Small; a new copy
        // is instantiated on each call.
        var effect = Instantiate(type == "low" ? _instance.Low : (type == "big" ? _instance.Big : (type == "srk" ? _instance.SRK : _instance.Small)));
        effect.transform.position = point;
        UsefulShit.SetForward(effect.transform, forward);
    }
}
