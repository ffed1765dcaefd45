using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows messages one after another on its label. A message waits for the ones before it, and a
/// key that is showing or waiting already is not queued again.
/// </summary>
[System.Serializable]
public class MessageAI : MonoBehaviour
{
  public List<string> Keys = new List<string>();
  UILabel Label;

  public virtual void Awake ()
  {
    Label = (UILabel)GetComponent(typeof(UILabel));
  }

  public virtual void Converse (string Text, float Seconds)
  {
    StartCoroutine(Converse(Text, Seconds, Text));
  }

  /// <summary>
  /// Each '|'-separated part shows for the given seconds.
  /// </summary>
  public virtual IEnumerator Converse (string Text, float Seconds, string Key)
  {
    if (Keys.Contains(Key))
      yield break;

    Keys.Add(Key);
    while (Keys[0] != Key)
      yield return null;

    foreach (string _part in Text.Split(new char[] { '|' }))
    {
      Label.text = _part.Trim();
      yield return new WaitForSeconds(Seconds);
    }

    Label.text = String.Empty;
    Keys.Remove(Key);
  }
}
