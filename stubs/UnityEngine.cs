// Stand-in for the Unity engine: only the members the project calls, with a frame loop on a
// virtual clock that the host runs (PlayerLoop.Frame). It is not the engine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
  public class Object
  {
    public string name;

    /// <summary>
    /// Only a null reference gives false here; in Unity an object that has been destroyed also
    /// tests false.
    /// </summary>
    public static implicit operator bool(Object o)
    {
      return o != null;
    }
  }

  public class GameObject : Object
  {
    readonly List<Component> components = new List<Component>();
    bool active = true;

    public GameObject(string name = "GameObject")
    {
      this.name = name;
      AddComponent<Transform>();
    }

    public GameObject gameObject { get { return this; } }
    public Transform transform { get { return GetComponent<Transform>(); } }
    public bool activeSelf { get { return active; } }
    public bool activeInHierarchy
    {
      get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
    }
    public IEnumerable<Component> Components { get { return components; } }

    /// <summary>
    /// Only sets the flag, unlike Unity, which also calls OnEnable or OnDisable on the object's
    /// behaviours when this changes.
    /// </summary>
    public void SetActive(bool value)
    {
      active = value;
    }

    public T AddComponent<T>() where T : Component
    {
      return (T)AddComponent(typeof(T));
    }

    public Component AddComponent(Type type)
    {
      Component c = (Component)Activator.CreateInstance(type);
      c.gameObject = this;
      c.name = name;
      components.Add(c);
      if (c is MonoBehaviour mb) PlayerLoop.Add(mb);
      return c;
    }

    public T GetComponent<T>()
    {
      return components.OfType<T>().FirstOrDefault();
    }
  }

  public class Component : Object
  {
    public GameObject gameObject;
    public Transform transform { get { return gameObject.transform; } }

    public T GetComponent<T>()
    {
      return gameObject.GetComponent<T>();
    }
  }

  public class Transform : Component
  {
    Transform _parent;
    public readonly List<Transform> children = new List<Transform>();
    public Vector3 localPosition;
    public Vector3 localScale = new Vector3(1, 1, 1);

    public Transform parent
    {
      get { return _parent; }
      set
      {
        _parent?.children.Remove(this);
        _parent = value;
        _parent?.children.Add(this);
      }
    }
  }

  public class Behaviour : Component
  {
    public bool enabled = true;
    public bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
  }

  public class MonoBehaviour : Behaviour
  {
    public void Invoke(string methodName, float time)
    {
      PlayerLoop.Schedule(this, methodName, time, -1);
    }

    public void InvokeRepeating(string methodName, float time, float repeatRate)
    {
      PlayerLoop.Schedule(this, methodName, time, repeatRate);
    }

    public void CancelInvoke(string methodName)
    {
      PlayerLoop.Cancel(this, methodName);
    }

    internal void Call(string methodName)
    {
      GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
        null, Type.EmptyTypes, null)?.Invoke(this, null);
    }
  }

  /// <summary>
  /// The engine's loop: Awake for every new behaviour, then Start once, then Update on the active,
  /// enabled ones, then the invokes that are due on the virtual clock.
  /// </summary>
  public static class PlayerLoop
  {
    class Pending { public MonoBehaviour target; public string method; public float due; public float repeat; }

    static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
    static readonly HashSet<MonoBehaviour> awoken = new HashSet<MonoBehaviour>();
    static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
    static readonly List<Pending> pending = new List<Pending>();
    public static float time;
    public static float deltaTime;

    internal static void Add(MonoBehaviour mb)
    {
      behaviours.Add(mb);
    }

    internal static void Schedule(MonoBehaviour target, string method, float delay, float repeat)
    {
      pending.Add(new Pending { target = target, method = method, due = time + delay, repeat = repeat });
    }

    internal static void Cancel(MonoBehaviour target, string method)
    {
      pending.RemoveAll(p => p.target == target && p.method == method);
    }

    /// <summary>Unloads the scene: OnDestroy on every behaviour, then nothing is left to run.</summary>
    public static void Clear()
    {
      foreach (MonoBehaviour mb in behaviours) mb.Call("OnDestroy");
      behaviours.Clear();
      awoken.Clear();
      started.Clear();
      pending.Clear();
    }

    public static void Frame(float deltaTime)
    {
      // Awake and Start wait for the next Frame and run for every new behaviour, active or not;
      // Unity calls Awake inside AddComponent on an active object, and calls Start only once the
      // behaviour is active and enabled.
      foreach (MonoBehaviour mb in behaviours.Where(awoken.Add).ToList()) mb.Call("Awake");
      foreach (MonoBehaviour mb in behaviours.Where(started.Add).ToList()) mb.Call("Start");
      PlayerLoop.deltaTime = deltaTime;
      foreach (MonoBehaviour mb in behaviours.ToList())
      {
        if (mb.isActiveAndEnabled) mb.Call("Update");
      }
      time += deltaTime;
      Pending next;
      while ((next = pending.Where(p => p.due <= time).OrderBy(p => p.due).FirstOrDefault()) != null)
      {
        if (next.repeat < 0) pending.Remove(next);
        else next.due += next.repeat;
        next.target.Call(next.method);
      }
    }
  }

  public record struct Vector3(float x, float y, float z);

  public record struct Color(float r, float g, float b, float a = 1)
  {
    public static Color white { get { return new Color(1, 1, 1); } }

    public override string ToString()
    {
      return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")";
    }
  }

  public static class Mathf
  {
    public static int FloorToInt(float f)
    {
      return (int)Math.Floor(f);
    }

    public static float Lerp(float a, float b, float t)
    {
      return a + (b - a) * Math.Clamp(t, 0f, 1f);
    }
  }

  public static class Debug
  {
    public static void Log(object message)
    {
      Console.Error.WriteLine(message);
    }
  }

  public static class Application
  {
    public static string version = "1.0";
  }

  public class Camera : Component
  {
    public static Camera main;
    public float aspect;
  }

  public static class Input
  {
    public static Vector3 mousePosition;
    public static bool mouseDown;
    public static bool mouseUp;

    /// <summary>
    /// The button argument is ignored, so one flag stands for every button, unlike Unity, which
    /// tracks each button separately.
    /// </summary>
    public static bool GetMouseButtonDown(int button)
    {
      return mouseDown;
    }

    public static bool GetMouseButtonUp(int button)
    {
      return mouseUp;
    }
  }

  public class SpaceAttribute : Attribute
  {
    public SpaceAttribute(float height) { }
  }

  public class SerializeField : Attribute { }
}

namespace UnityEngine.UI { }

namespace UnityEngine.Networking { }
