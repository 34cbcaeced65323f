/*
 * Marks an object that can be handed an input token, which it cannot read back.
 */
using UnityEngine;

public interface IControllable {

    InputToken InputToken { set; }
}
