// Stand-in for the screen fader: the chained colour, fade and pause calls draw nothing.
using UnityEngine;

public class Fader
{
  public static Fader Instance = new Fader();

  public Fader SetColor(Color color) { return this; }
  public Fader FadeIn(float seconds) { return this; }
  public Fader Pause(float seconds) { return this; }
  public Fader FadeOut(float seconds) { return this; }
}
