using UnityEngine;

/// <summary>
/// Holds the scene's visual effects; the scripts call none of its members.
/// </summary>
[System.Serializable]
public class EffectsAI : MonoBehaviour
{
}
