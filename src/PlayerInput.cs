using UnityEngine;

/// <summary>
/// The player's input owner: makes one InputToken, hands it to every IControllable on this object
/// and fills it each frame from the keys bound in MyInput.
/// </summary>
public class PlayerInput : MonoBehaviour
{
    InputToken token;

    void Start()
    {
        if (MyInput.Bindings.Count == 0)
        {
            MyInput.LoadBindings();
        }
        token = new InputToken();
        foreach (var controllable in GetComponents<IControllable>())
        {
            controllable.InputToken = token;
        }
    }

    void Update()
    {
        token.SetDirection(Axis("Left", "Right"), Axis("Down", "Up"));
        token.HoldBlock = Input.GetKey(MyInput.Bindings["Block"]);
        if (Input.GetKeyDown(MyInput.Bindings["Attack"]))
        {
            token.PressAttack();
        }
        if (Input.GetKeyDown(MyInput.Bindings["Jump"]))
        {
            token.PressJump();
        }
        if (Input.GetKeyDown(MyInput.Bindings["Special"]))
        {
            token.PressSpecial();
        }
    }

    float Axis(string negative, string positive)
    {
        return (Input.GetKey(MyInput.Bindings[positive]) ? 1 : 0) - (Input.GetKey(MyInput.Bindings[negative]) ? 1 : 0);
    }
}
