using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the host's scene: starts it with a fixed shuffle and runs host commands, keeping what
/// they print.
/// </summary>
public class Host : IDisposable
{
  public StringWriter Output = new StringWriter();
  TextWriter original = Console.Out;

  public Host(int seed = 1, string player = null)
  {
    Environment.SetEnvironmentVariable("GAMEHUB_PLAYER", player);
    Console.SetOut(Output);
    PlayerPrefs.DeleteAll();
    UnityEngine.Random.InitState(seed);
    Program.Start();
  }

  public GameAI Game { get { return (GameAI)UnityEngine.Object.FindObjectOfType(typeof(GameAI)); } }

  public T Get<T>(string name) where T : Component { return (T)Program.Find(name).GetComponent(typeof(T)); }

  /// <summary>
  /// Runs the commands and gives what they printed.
  /// </summary>
  public string Run(params string[] commands)
  {
    int _start = Output.GetStringBuilder().Length;
    foreach (string _command in commands)
      Program.Execute(_command);
    return Output.ToString().Substring(_start);
  }

  public void Dispose()
  {
    Console.SetOut(original);
    Assert.Empty(EngineLoop.Errors);
  }
}
