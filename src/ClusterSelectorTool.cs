using UnityEngine;

/// <summary>Which unit is selected; selecting shows the unit's screen, deselecting hides it.</summary>
public class ClusterSelectorTool : MonoBehaviour
{
  public static ClusterSelectorTool self;

  GadgetElement selected;

  void Awake()
  {
    self = this;
  }

  /// <summary>The selected unit while its screen is up, else null.</summary>
  public GadgetElement GetCurrentSingleSelected()
  {
    return GetComponent<SelectedDeviceDesktop>().myPanel.activeSelf ? selected : null;
  }

  internal void Select(GadgetElement el)
  {
    selected = el;
    SelectedDeviceDesktop sdd = GetComponent<SelectedDeviceDesktop>();
    sdd.ClearGraphs();
    sdd.Show();
    if (el.deviceStatus != null)
    {
      sdd.SetData(el);
    }
    else
    {
      sdd.DisplayFirstScreenWithNoData();
    }
  }

  /// <summary>A unit's button in the cluster.</summary>
  public void ClickedUnit(string uid)
  {
    Select(CoreDesktop.Self.gadgets.Find(g => g.uid == uid));
  }

  internal void Deselect()
  {
    GetComponent<SelectedDeviceDesktop>().Hide();
  }

  internal void Step(int direction)
  {
    int i = CoreDesktop.Self.gadgets.IndexOf(selected) + direction;
    Select(CoreDesktop.Self.gadgets[System.Math.Clamp(i, 0, CoreDesktop.Self.gadgets.Count - 1)]);
  }
}
