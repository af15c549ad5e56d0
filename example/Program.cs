// The host example: does the engine's and the scene's part so a person can run the screen. It
// builds one scene object with the screen's components, fills every scene reference with a fresh
// object, runs frames on a virtual clock and takes commands on standard input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Host
{
  /// <summary>
  /// Virtual frame length in seconds; "wait 1" runs round(1 / 0.05) = 20 frames.
  /// </summary>
  public const float frame = 0.05f;
  /// <summary>
  /// The one object holding every screen component; toggle and click search its components.
  /// </summary>
  public static GameObject root;
  /// <summary>
  /// Every object Build and Fill create, by name, such as "myPanel" or "WhatNextDesktop.pages[2]";
  /// a later object of the same name replaces the earlier entry.
  /// </summary>
  static Dictionary<string, GameObject> made;

  // Where each object hangs in the scene: "parent: children". The rest hang under their owner.
  static readonly string[] layout =
  {
    "scene: myPanel globalUpdateSign",
    "grid: no_cartridge firmware_warning termoSign red_label timer",
    "toplevel_grid: grid graphCont",
    "graphCont: graphToMove",
    "graphToMove: graph_panel",
    "graph_panel: redGraph yellowGraph blueGraph greenGraph treshholdGraph ymin ymax tcontrol legendGrid rawDataToggle mark",
    "legendGrid: legend1 legend2 legend3 legend4",
    "btnDropWarning: warningReason imgDefault imgCartridge imgSticker btnWarning_areyousure",
    "timer: areYouSureButton AbortButton timerLabel",
    "panel_working_nographs: time percent progress testIsWorking",
    "circleContainer: circleFiller circlePercent resultText",
    "chartsContainer: newLegends LabelNoPointsReceivedProgress contGraphToHide",
    "termoSign: termoLabel",
    "multiMobileContainer: multiMobileLeft multiMobileRight",
    "DetailsDesktop.mainPanel: DetailsDesktop.chartsContainer DetailsDesktop.cartridgeLabel",
    "WhatNextDesktop.myPanel: WhatNextDesktop.pages",
  };

  // Closed when the scene loads.
  static readonly string[] closed =
  {
    "myPanel", "panel_updating", "chartsContainer", "areYouSureButton", "btnWarning_areyousure", "CoreDesktop.optionsScreen",
    "DetailsDesktop.mainPanel", "MainMenuDesktop.startTestPanel", "WhatNextDesktop.myPanel",
  };

  /// <summary>
  /// The units file is set first because the link CoreDesktop.Start creates loads it in its
  /// constructor; references, components, parenting, closed panels and flags are all set before the
  /// first frame.
  /// </summary>
  public static void Build(string unitsFile, bool bluetooth, bool single, float aspect)
  {
    PlayerLoop.Clear();
    LifePad.LpMultiThread.unitsFile = unitsFile;
    Camera.main = new GameObject("Main Camera").AddComponent<Camera>();
    Camera.main.aspect = aspect;
    root = new GameObject("scene");
    made = new Dictionary<string, GameObject> { { "scene", root } };
    Type[] screens =
    {
      typeof(CoreDesktop), typeof(SelectedDeviceDesktop), typeof(MainMenuDesktop), typeof(DetailsDesktop), typeof(MultiChartsDesktop),
      typeof(WhatNextDesktop), typeof(ClusterSelectorTool), typeof(MobileScrollHelper), typeof(SwipeDetector), typeof(MainDataStorage),
    };
    foreach (Type t in screens) Fill(root.AddComponent(t));

    // The components the screen fetches with GetComponent from its objects.
    made["myPanel"].AddComponent<UIWidget>();
    made["myPanel"].AddComponent<TweenAlpha>();
    made["mark"].AddComponent<UISprite>();
    made["btnWarning_areyousure"].AddComponent<ConfirmButtonScript>();
    foreach (string name in new[] { "areYouSureButton", "AbortButton" })
    {
      made[name].AddComponent<UISprite>();
      made[name].AddComponent<TweenWidth>();
    }

    foreach (string line in layout)
    {
      string[] parts = line.Split(':');
      foreach (string child in parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries))
      {
        // A child name matches the object of that name or each element of an array field of that
        // name, so "WhatNextDesktop.pages" moves pages[0] to pages[3]; an unknown child moves
        // nothing, an unknown parent throws.
        foreach (GameObject go in made.Where(m => m.Key == child || m.Key.StartsWith(child + "[")).Select(m => m.Value))
        {
          go.transform.parent = made[parts[0]].transform;
        }
      }
    }
    // A name missing from made throws KeyNotFoundException.
    foreach (string name in closed) made[name].SetActive(false);

    root.GetComponent<CoreDesktop>().isBluetooth = bluetooth;
    root.GetComponent<CoreDesktop>().isSingleMobile = single;
    root.GetComponent<SelectedDeviceDesktop>().maxProgressbar = 500;
    PlayerLoop.Frame(frame);
  }

  /// <summary>Gives each empty scene reference of c a fresh object, a widget field one with that widget.</summary>
  static void Fill(Component c)
  {
    // Objects of a component on a child object take that object's name as prefix; on root,
    // SelectedDeviceDesktop's take none ("myPanel"), the others their type name
    // ("DetailsDesktop.mainPanel").
    string prefix = c.gameObject != root ? c.gameObject.name + "." : c is SelectedDeviceDesktop ? "" : c.GetType().Name + ".";
    foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
    {
      // Skips references already set and private fields without SerializeField.
      if (f.GetValue(c) != null || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
      Type type = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
      // Only GameObject or Component fields and arrays of them qualify; a string or float field is
      // skipped.
      if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) continue;
      // Arrays get four elements, enough for code indexing channels 0 to 3.
      object[] objects = Enumerable.Range(0, f.FieldType.IsArray ? 4 : 1).Select(i =>
      {
        GameObject go = new GameObject(prefix + f.Name + (f.FieldType.IsArray ? "[" + i + "]" : ""));
        // SelectedDeviceDesktop's objects go under myPanel once myPanel exists, those made before
        // it and other root components' under the scene, until layout moves them.
        go.transform.parent = c.gameObject != root ? c.transform
          : c is SelectedDeviceDesktop && made.ContainsKey("myPanel") ? made["myPanel"].transform : root.transform;
        made[go.name] = go;
        if (type == typeof(GameObject)) return (object)go;
        Component part = go.AddComponent(type);
        // Recursion fills the new component's own unset references too.
        Fill(part);
        return part;
      }).ToArray();
      if (!f.FieldType.IsArray) f.SetValue(c, objects[0]);
      else
      {
        // An object[] cannot be stored in a typed field such as UILabel[], so a new array of the
        // element type is filled by Array.Copy.
        Array array = Array.CreateInstance(type, objects.Length);
        Array.Copy(objects, array, objects.Length);
        f.SetValue(c, array);
      }
    }
  }

  /// <summary>Runs one command line; false on quit.</summary>
  public static bool Command(string line, TextWriter output)
  {
    // Blank input gives no words, so FirstOrDefault yields null and the line is ignored.
    string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
    switch (words.FirstOrDefault())
    {
      case null:
        return true;
      case "wait":
        // Parsed in invariant culture and rounded: "wait 2.5" runs 50 frames, "wait 0.02" none.
        int frames = (int)Math.Round(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture) / frame);
        for (int i = 0; i < frames; i++) PlayerLoop.Frame(frame);
        return true;
      case "click":
        Click(words[1], words.Skip(2).ToArray(), output);
        return true;
      case "toggle":
        // Takes the first non-null public field of that name on any root component, casts it to
        // UIToggle, flips it, then clicks the method with no arguments.
        UIToggle toggle = (UIToggle)root.Components.Select(c => c.GetType().GetField(words[1])?.GetValue(c)).First(v => v != null);
        toggle.value = !toggle.value;
        Click(words[2], new string[0], output);
        return true;
      case "swipe":
        Swipe(words[1]);
        return true;
      case "device":
        CoreDesktop.Self.LpMultiThread.Load(words[1]);
        return true;
      case "screen":
        Print(root, 0, output);
        return true;
      case "quit":
        return false;
      default:
        output.WriteLine("commands: wait S | click METHOD [ARG] | toggle FIELD METHOD | swipe left|right|up|down | device FILE | screen | quit");
        return true;
    }
  }

  /// <summary>A button: the public method of that name (or Component.Method) on the scene object.</summary>
  static void Click(string name, string[] args, TextWriter output)
  {
    // "Type.Method" searches only that type; a bare name takes the first root component with such
    // a public method.
    string[] parts = name.Split('.');
    foreach (Component c in root.Components.Where(c => parts.Length == 1 || c.GetType().Name == parts[0]))
    {
      // The signature must be one string per argument, so "click ClickedUnit U2" finds
      // ClickedUnit(string) but ConfirmBT, which takes ints, reports no button.
      MethodInfo m = c.GetType().GetMethod(parts.Last(), BindingFlags.Instance | BindingFlags.Public, null, args.Select(a => typeof(string)).ToArray(), null);
      if (m == null) continue;
      m.Invoke(c, args);
      return;
    }
    output.WriteLine("no button " + name);
  }

  static void Swipe(string direction)
  {
    // Presses at (500, 400) and releases 300 units away, above SwipeDetector's default minDistance
    // of 50; any word but left, right or up swipes down.
    Vector3 from = new Vector3(500, 400, 0);
    Vector3 by = direction == "left" ? new Vector3(-300, 0, 0) : direction == "right" ? new Vector3(300, 0, 0)
      : direction == "up" ? new Vector3(0, 300, 0) : new Vector3(0, -300, 0);
    Input.mousePosition = from;
    Input.mouseDown = true;
    // Press and release fall in separate frames, each flag cleared after its frame, so the
    // detector sees them as two events.
    PlayerLoop.Frame(frame);
    Input.mouseDown = false;
    Input.mousePosition = new Vector3(from.x + by.x, from.y + by.y, 0);
    Input.mouseUp = true;
    PlayerLoop.Frame(frame);
    Input.mouseUp = false;
  }

  /// <summary>Each active object with its text or value, in scene order.</summary>
  static void Print(GameObject go, int depth, TextWriter output)
  {
    // Only the object's own active flag is checked; an inactive object hides its whole subtree.
    if (!go.activeSelf) return;
    string text = "";
    foreach (Component c in go.Components)
    {
      // Newlines become " / " to keep one line per object; the else-if chain adds at most one of
      // these five descriptions per component.
      if (c is UILabel label) text += " \"" + label.text.Replace("\n", " / ") + "\"";
      else if (c is UIToggle toggle) text += toggle.value ? " [x]" : " [ ]";
      else if (c is UI2DSprite sprite2d) text += " fill " + sprite2d.fillAmount.ToString("0.00");
      else if (c is UISprite sprite) text += " " + sprite.width + "x" + sprite.height;
      else if (c is GraphDataLowLevel graph) text += " " + graph.linePoints.Length + " points";
      if (c is UIWidget widget && widget.color != Color.white) text += " " + widget.color;
      if (c is UIWidget faded && faded.alpha < 1) text += " alpha " + faded.alpha.ToString("0.##");
    }
    output.WriteLine(new string(' ', depth * 2) + go.name + text);
    foreach (Transform child in go.transform.children) Print(child.gameObject, depth + 1, output);
  }

  public static void Main(string[] args)
  {
    if (args.Length == 0)
    {
      Console.WriteLine("usage: example UNITS.json [--bluetooth] [--single] [--aspect A]");
      return;
    }
    // Without --aspect the aspect is 16 / 9, about 1.78; the flag needs a value after it.
    int a = Array.IndexOf(args, "--aspect");
    Build(args[0], args.Contains("--bluetooth"), args.Contains("--single"),
      a >= 0 ? float.Parse(args[a + 1], System.Globalization.CultureInfo.InvariantCulture) : 16f / 9f);
    string line;
    while ((line = Console.ReadLine()) != null && Command(line, Console.Out)) { }
  }
}
