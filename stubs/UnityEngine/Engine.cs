// Stand-in for the game engine's player loop (UnityEngine): Awake, Start, Update, coroutines and delayed destroys, in simulated time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
  public sealed class WaitForSeconds
  {
    internal float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
  }

  public sealed class Coroutine
  {
    readonly MonoBehaviour owner;
    readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
    double resumeAt;
    int resumeFrame;
    Coroutine waitFor;
    internal bool done;

    internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

    internal bool Due { get { return waitFor != null ? waitFor.done : Time.now >= resumeAt - 1e-4 && EngineLoop.FrameCount >= resumeFrame; } }

    internal void Step()
    {
      waitFor = null;
      while (!done)
      {
        // Only a destroyed owner ends a coroutine here; Unity also stops a behaviour's coroutines
        // when its game object is deactivated.
        if (!owner) { done = true; return; }
        IEnumerator _top = stack.Peek();
        bool _more;
        try { _more = _top.MoveNext(); }
        catch (Exception e) { EngineLoop.Fail(e); done = true; return; }
        if (!_more)
        {
          stack.Pop();
          done = stack.Count == 0;
          continue;
        }
        object _yield = _top.Current;
        if (_yield is IEnumerator) { stack.Push((IEnumerator)_yield); continue; }
        if (_yield is Coroutine) { waitFor = (Coroutine)_yield; if (waitFor.done) continue; return; }
        resumeAt = _yield is WaitForSeconds ? Time.now + ((WaitForSeconds)_yield).seconds : 0;
        resumeFrame = EngineLoop.FrameCount + 1;
        return;
      }
    }
  }

  public static class Time
  {
    internal static double now;
  }

  /// The stand-in's own entry point for the host and the tests: loads the scene and runs frames.
  public static class EngineLoop
  {
    internal static List<GameObject> objects = new List<GameObject>();
    internal static List<Coroutine> coroutines = new List<Coroutine>();
    internal static List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
    internal static List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
    public static bool Started;
    public static int FrameCount;
    public static List<Exception> Errors = new List<Exception>();

    /// Empties the scene and the clock, for a new scene in the same process; its behaviours get OnDestroy.
    public static void Clear()
    {
      foreach (MonoBehaviour _b in Behaviours()) Call(_b, "OnDestroy");
      foreach (GameObject _go in objects) _go.destroyed = true;
      objects.Clear(); coroutines.Clear(); pendingStart.Clear(); destroys.Clear(); Errors.Clear();
      Started = false; FrameCount = 0; Time.now = 0;
      Input.clicked = null; Input.key = KeyCode.None; Application.QuitRequested = false;
    }

    /// Marks an object, and so its children, as a prefab: kept out of the scene, copied by Instantiate.
    public static GameObject MakePrefab(GameObject go) { go.prefab = true; return go; }

    /// Awake then Start for every object of the scene.
    public static void Load()
    {
      Started = true;
      List<MonoBehaviour> _all = Behaviours();
      // Awake and Start reach every behaviour in the scene, inactive ones included; Unity defers
      // both until an object is active.
      foreach (MonoBehaviour _b in _all) Call(_b, "Awake");
      foreach (MonoBehaviour _b in _all) Call(_b, "Start");
      RunPendingStarts();
    }

    public static bool Busy { get { return coroutines.Exists(c => !c.done); } }

    public static void Frame(float seconds)
    {
      Time.now += seconds;
      FrameCount++;
      RunPendingStarts();
      foreach (MonoBehaviour _b in Behaviours())
        if (_b.gameObject.activeInHierarchy && !_b.destroyed) Call(_b, "Update");
      // Clicks and key presses are cleared before coroutines resume, so coroutines never see them;
      // in Unity they hold for the whole frame.
      Input.clicked = null;
      Input.key = KeyCode.None;
      foreach (Coroutine _c in coroutines.ToArray())
        if (!_c.done && _c.Due) _c.Step();
      coroutines.RemoveAll(c => c.done);
      foreach (KeyValuePair<Object, double> _d in destroys.ToArray())
        if (_d.Value <= Time.now + 1e-4)
        {
          destroys.Remove(_d);
          Object _o = _d.Key;
          if (_o is GameObject) { ((GameObject)_o).transform.parent = null; objects.Remove((GameObject)_o); }
          // A destroyed object is only marked, unlike Unity, which also calls OnDestroy on its
          // behaviours.
          _o.destroyed = true;
        }
      foreach (GameObject _go in objects.ToArray())
        foreach (Component _c in _go.GetComponents(typeof(AudioSource))) ((AudioSource)_c).Speak();
    }

    public static void Run(float seconds)
    {
      for (double _end = Time.now + seconds - 1e-4; Time.now < _end; ) Frame(0.1f);
    }

    /// Runs frames until no coroutine is left, at most the given simulated seconds.
    public static void RunUntilIdle(float seconds = 60)
    {
      double _end = Time.now + seconds - 1e-4;
      do Frame(0.1f); while (Busy && Time.now < _end);
    }

    public static void PressKey(KeyCode key) { Input.key = key; }

    public static void Click(GameObject target) { Input.clicked = target; }

    internal static void Awaken(GameObject go)
    {
      foreach (Component _c in go.components.ToArray())
        if (_c is MonoBehaviour) Awaken((MonoBehaviour)_c);
      foreach (Transform _child in go.transform.children.ToArray()) Awaken(_child.gameObject);
    }

    internal static void Awaken(MonoBehaviour b)
    {
      Call(b, "Awake");
      pendingStart.Add(b);
    }

    internal static void Fail(Exception e)
    {
      if (e is TargetInvocationException) e = e.InnerException;
      Errors.Add(e);
      Console.Error.WriteLine("error: " + e);
    }

    static void RunPendingStarts()
    {
      while (pendingStart.Count > 0)
      {
        MonoBehaviour _b = pendingStart[0];
        pendingStart.RemoveAt(0);
        if (_b) Call(_b, "Start");
      }
    }

    static List<MonoBehaviour> Behaviours()
    {
      List<MonoBehaviour> _list = new List<MonoBehaviour>();
      foreach (GameObject _go in objects.ToArray())
        if (_go.InScene)
          foreach (Component _c in _go.components)
            if (_c is MonoBehaviour) _list.Add((MonoBehaviour)_c);
      return _list;
    }

    static void Call(MonoBehaviour b, string method)
    {
      MethodInfo _m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
      if (_m == null) return;
      try
      {
        object _result = _m.Invoke(b, null);
        // Any message returning an enumerator starts a coroutine, Awake and Update included; Unity
        // does so for Start but not for Awake or Update.
        if (_result is IEnumerator) b.StartCoroutine((IEnumerator)_result);
      }
      catch (Exception e) { Fail(e); }
    }
  }
}
