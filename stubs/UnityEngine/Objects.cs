// Stand-in for the game engine's object model (UnityEngine): objects, components, game objects and transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
  public class Object
  {
    internal bool destroyed;
    string _name;

    public virtual string name { get { return _name; } set { _name = value; } }

    internal virtual bool Dead { get { return destroyed; } }

    static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.Dead; }

    public static bool operator ==(Object a, Object b) { return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b); }
    public static bool operator !=(Object a, Object b) { return !(a == b); }
    public static implicit operator bool(Object o) { return !IsNull(o); }

    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
    {
      // Only a game object can be copied here; Unity's Instantiate also takes a component and
      // returns its copy.
      GameObject _copy = ((GameObject)original).Copy(new Dictionary<object, object>(), null);
      _copy.transform.position = position;
      EngineLoop.Awaken(_copy);
      return _copy;
    }

    public static void Destroy(Object obj) { Destroy(obj, 0); }

    public static void Destroy(Object obj, float t) { EngineLoop.destroys.Add(new KeyValuePair<Object, double>(obj, Time.now + t)); }

    public static Object FindObjectOfType(Type type)
    {
      foreach (GameObject _go in EngineLoop.objects)
        if (_go.InScene && _go.activeInHierarchy)
        {
          Component _c = _go.GetComponent(type);
          if (!IsNull(_c)) return _c;
        }
      return null;
    }

    /// <summary>
    /// The copy shares list and array fields with the original, while Unity's Instantiate gives
    /// serialized ones their own copies.
    /// </summary>
    internal Object Clone() { Object _o = (Object)MemberwiseClone(); _o.destroyed = false; return _o; }
  }

  public class Component : Object
  {
    public GameObject gameObject { get; internal set; }
    public Transform transform { get { return gameObject.transform; } }
    public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
    internal override bool Dead { get { return destroyed || gameObject.destroyed; } }

    public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
    public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
  }

  public class Behaviour : Component { }

  public class MonoBehaviour : Behaviour
  {
    public Coroutine StartCoroutine(IEnumerator routine)
    {
      Coroutine _c = new Coroutine(this, routine);
      EngineLoop.coroutines.Add(_c);
      _c.Step();
      return _c;
    }
  }

  public sealed class GameObject : Object
  {
    internal List<Component> components = new List<Component>();
    internal bool active = true;
    internal bool prefab;
    public string tag = "Untagged";
    public Transform transform { get; private set; }

    public GameObject(string name)
    {
      this.name = name;
      transform = (Transform)AddComponent(typeof(Transform));
      EngineLoop.objects.Add(this);
    }

    public GameObject gameObject { get { return this; } }
    public bool activeSelf { get { return active; } }
    public bool activeInHierarchy { get { return active && ((object)transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
    internal bool InScene { get { return !Dead && ((object)transform.parent == null ? !prefab : transform.parent.gameObject.InScene); } }

    /// <summary>
    /// Only the flag changes: unlike Unity, no OnEnable, OnDisable or deferred Awake runs.
    /// </summary>
    public void SetActive(bool value) { active = value; }

    public Component GetComponent(Type type)
    {
      foreach (Component _c in components)
        if (type.IsInstanceOfType(_c) && !_c.destroyed) return _c;
      return null;
    }

    public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

    public Component[] GetComponents(Type type) { return components.FindAll(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray(); }

    public Component AddComponent(Type type)
    {
      Component _c = (Component)Activator.CreateInstance(type);
      _c.gameObject = this;
      // The engine's serializer gives a behaviour's public string fields an empty string, never null.
      foreach (FieldInfo _f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
        if (_f.FieldType == typeof(string) && _f.GetValue(_c) == null) _f.SetValue(_c, string.Empty);
      components.Add(_c);
      if (_c is MonoBehaviour && EngineLoop.Started && InScene) EngineLoop.Awaken((MonoBehaviour)_c);
      return _c;
    }

    public static GameObject Find(string name)
    {
      foreach (GameObject _go in EngineLoop.objects.ToArray())
        if (_go.name == name && _go.InScene && _go.activeInHierarchy) return _go;
      return null;
    }

    public static GameObject[] FindGameObjectsWithTag(string tag)
    {
      // An unknown tag gives an empty array here, while Unity throws for a tag that is not
      // defined.
      return EngineLoop.objects.FindAll(g => g.tag == tag && g.InScene && g.activeInHierarchy).ToArray();
    }

    /// Calls the method on every behaviour of the object; a coroutine method is started as one.
    public void SendMessage(string methodName, object value = null)
    {
      foreach (Component _c in components.ToArray())
        foreach (MethodInfo _m in _c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
          ParameterInfo[] _p = _m.GetParameters();
          // A method no component has is skipped silently; Unity's SendMessage logs an error when
          // nothing receives it.
          if (_m.Name != methodName || _p.Length != (value == null ? 0 : 1)) continue;
          object _result = _m.Invoke(_c, value == null ? null : new object[] { Convert.ChangeType(value, _p[0].ParameterType) });
          if (_result is IEnumerator) ((MonoBehaviour)_c).StartCoroutine((IEnumerator)_result);
          break;
        }
    }

    /// Copies the object with its children and components; references inside the copy point at the copy.
    internal GameObject Copy(Dictionary<object, object> map, Transform parent)
    {
      GameObject _go = new GameObject(name);
      _go.tag = tag;
      _go.active = active;
      map[this] = _go;
      map[transform] = _go.transform;
      _go.transform.parent = parent;
      _go.transform.position = transform.position;
      _go.transform.eulerAngles = transform.eulerAngles;
      _go.transform.localScale = transform.localScale;
      foreach (Component _c in components)
        if (!(_c is Transform))
        {
          Component _copy = (Component)_c.Clone();
          _copy.gameObject = _go;
          _go.components.Add(_copy);
          map[_c] = _copy;
        }
      foreach (Transform _child in transform.children.ToArray())
        _child.gameObject.Copy(map, _go.transform);
      if (parent == null)
        foreach (object _o in map.Values)
          if (_o is MonoBehaviour)
            for (Type _t = _o.GetType(); _t != typeof(MonoBehaviour); _t = _t.BaseType)
              foreach (FieldInfo _f in _t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
              {
                object _v = _f.GetValue(_o);
                if (_v != null && map.ContainsKey(_v)) _f.SetValue(_o, map[_v]);
              }
      return _go;
    }
  }

  public class Transform : Component, IEnumerable
  {
    internal List<Transform> children = new List<Transform>();
    Transform _parent;
    /// <summary>
    /// These are plain fields: moving a parent leaves its children in place, unlike Unity, where
    /// position is world space derived through the hierarchy.
    /// </summary>
    public Vector3 position;
    public Vector3 eulerAngles;
    public Vector3 localScale = new Vector3(1, 1, 1);

    public Transform parent
    {
      get { return _parent; }
      set
      {
        if ((object)_parent != null) _parent.children.Remove(this);
        _parent = value;
        if ((object)value != null) value.children.Add(this);
      }
    }

    public int childCount { get { return children.Count; } }

    public Transform GetChild(int index) { return children[index]; }

    public Transform Find(string path)
    {
      Transform _t = this;
      foreach (string _part in path.Split('/'))
      {
        _t = _t.children.Find(c => c.name == _part);
        if ((object)_t == null) return null;
      }
      return _t;
    }

    /// Walks the children by index over the live list, as the engine does.
    public IEnumerator GetEnumerator()
    {
      for (int i = 0; i < children.Count; i++)
        yield return children[i];
    }
  }
}
