/*
 * Labels an assay type with the localisation entry keyed by its enum name, such as "FluA", and
 * colours widgets by name; any other colour name leaves the colour unchanged.
 */
using UnityEngine;

public static class SelectedDeviceHelpers
{
  public static void SetTypeNameLabel(AnalizType type, UILabel label)
  {
    label.text = Localization.Get(type.ToString());
  }

  /// <summary>Colours a widget "green", "yellow" or "red".</summary>
  public static void SetColorElem(UIWidget widget, string colorName)
  {
    switch (colorName)
    {
      case "green":
        widget.color = new Color(0, 1, 0);
        break;
      case "yellow":
        widget.color = new Color(1, 0.92f, 0.016f);
        break;
      case "red":
        widget.color = new Color(1, 0, 0);
        break;
    }
  }
}
