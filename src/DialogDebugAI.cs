using System;
using UnityEngine;

/// <summary>
/// The debug info dialog; GameAI only finds and deactivates it.
/// </summary>
[System.Serializable]
public class DialogDebugAI : MonoBehaviour
{
}
