/*
 * Phone buttons for ClusterSelectorTool.self: right and left step the selection one unit, clamped
 * at the list ends, and deselect hides the unit's screen.
 */
using UnityEngine;

/// <summary>Moves the selection between units on a phone.</summary>
public class MobileScrollHelper : MonoBehaviour
{
  public static MobileScrollHelper self;

  void Awake()
  {
    self = this;
  }

  public void MobileClickedScrollRight()
  {
    ClusterSelectorTool.self.Step(1);
  }

  public void MobileClickedScrollLeft()
  {
    ClusterSelectorTool.self.Step(-1);
  }

  public void MobileClickedDeselect()
  {
    ClusterSelectorTool.self.Deselect();
  }
}
