// Host example: one message of a scene's button, as the engine's scene wires it: a target object (the button's own when none) and a method.
using UnityEngine;

public class ButtonMessage : MonoBehaviour
{
  public GameObject Target;
  public string Method;
}
