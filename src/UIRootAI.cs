/*
 * Fetches the end-turn and menu buttons from the object's direct children in Awake, keeping them
 * in fields.
 */
using UnityEngine;

[System.Serializable]
public class UIRootAI : MonoBehaviour
{
  public UIButton ButtonEndTurn;
  public UIButton ButtonMenu;

  public virtual void Awake ()
  {
    ButtonEndTurn = (UIButton)transform.Find("ButtonEndTurn").GetComponent(typeof(UIButton));
    ButtonMenu = (UIButton)transform.Find("ButtonMenu").GetComponent(typeof(UIButton));
  }
}
