// Stand-in for the tween package (LeanTween): each tween sets its end value at once; a ping-pong loop leaves the value as it was and prints that the object pulses.
using System;
using UnityEngine;

public enum LeanTweenType { easeInQuad, easeOutCubic, easeInOutCubic, easeOutCirc, pingPong }

public static class LeanTween
{
  static int lastId;

  static bool PingPong(object[] options) { return Array.IndexOf(options, LeanTweenType.pingPong) >= 0; }

  public static void move(GameObject go, Vector3 to, float time, object[] options) { go.transform.position = to; }

  public static void moveX(GameObject go, float to, float time, object[] options) { go.transform.position.x = to; }

  public static void rotate(GameObject go, Vector3 to, float time, object[] options) { go.transform.eulerAngles = to; }

  public static void rotateY(GameObject go, float to, float time, object[] options) { go.transform.eulerAngles.y = to; }

  public static void rotateZ(GameObject go, float to, float time, object[] options) { go.transform.eulerAngles.z = to; }

  public static int scale(GameObject go, Vector3 to, float time, object[] options)
  {
    if (!PingPong(options)) go.transform.localScale = to;
    else Console.WriteLine(go.name + ": pulses");
    return ++lastId;
  }

  public static void cancel(GameObject go, int id) { }
}
