using UnityEngine;

/// <summary>
/// A touchable mark on a bridge: "occupy" or "destroy". Its parent is its bridge.
/// </summary>
[System.Serializable]
public class HighlightAI : MonoBehaviour
{
  public string State;
}
