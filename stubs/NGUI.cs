// Stand-in for the NGUI widgets the project uses: plain state that the host prints, grids that lay
// their children out, tweens that run on the frame loop, and Localization over the project's own
// src/Resources/Localization.txt. It is not NGUI.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
  public float alpha = 1f;
  public int width = 100;
  public int height = 100;
  public Color color = Color.white;
}

public class UILabel : UIWidget
{
  public string text = "";
}

public class UISprite : UIWidget { }

public class UI2DSprite : UIWidget
{
  public float fillAmount;
}

public class UIToggle : MonoBehaviour
{
  public bool value;
}

public class UIGrid : MonoBehaviour
{
  public float cellHeight = 40f;

  /// <summary>Lays the active children out one cell apart, top to bottom.</summary>
  public void Reposition()
  {
    int i = 0;
    foreach (Transform child in transform.children.Where(c => c.gameObject.activeSelf))
    {
      child.localPosition = new Vector3(0, -cellHeight * i++, 0);
    }
  }
}

/// <summary>Moves its factor from 0 to 1 (forward) or back over duration, applying each frame.</summary>
public abstract class UITweener : MonoBehaviour
{
  public float duration = 0.3f;
  float factor;
  int direction;

  public void PlayForward()
  {
    direction = 1;
  }

  public void PlayReverse()
  {
    direction = -1;
  }

  public void ResetToBeginning()
  {
    factor = direction < 0 ? 1f : 0f;
    Apply(factor);
  }

  public void Update()
  {
    if (direction == 0) return;
    factor = Math.Clamp(factor + direction * PlayerLoop.deltaTime / duration, 0f, 1f);
    Apply(factor);
  }

  protected abstract void Apply(float f);
}

public class TweenAlpha : UITweener
{
  public float from = 0f;
  public float to = 1f;
  public float value;

  protected override void Apply(float f)
  {
    value = from + (to - from) * f;
    UIWidget w = GetComponent<UIWidget>();
    if (w != null) w.alpha = value;
  }
}

public class TweenWidth : UITweener
{
  public int from = 0;
  public int to = 200;
  public int value;

  protected override void Apply(float f)
  {
    value = Mathf.FloorToInt(from + (to - from) * f);
    UIWidget w = GetComponent<UIWidget>();
    if (w != null) w.width = value;
  }
}

public static class Localization
{
  static Dictionary<string, string> dict;

  /// <summary>The English text of key, or the key itself when the file has none.</summary>
  public static string Get(string key)
  {
    if (dict == null)
    {
      dict = new Dictionary<string, string>();
      string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization.txt");
      foreach (string line in File.ReadAllLines(path).Skip(1))
      {
        int comma = line.IndexOf(',');
        if (comma > 0) dict[line.Substring(0, comma)] = line.Substring(comma + 1).Replace("\\n", "\n");
      }
    }
    string text;
    return dict.TryGetValue(key, out text) ? text : key;
  }
}
