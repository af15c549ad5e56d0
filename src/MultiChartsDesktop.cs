/*
 * Tab buttons forwarding to the SelectedDeviceDesktop on the same object to show single or multi
 * charts.
 */
using UnityEngine;

/// <summary>The single and multi chart tabs.</summary>
public class MultiChartsDesktop : MonoBehaviour
{
  internal bool isMulti;

  public void ClickedSingleTab()
  {
    GetComponent<SelectedDeviceDesktop>().ShowSingle();
  }

  public void ClickedMultiTab()
  {
    GetComponent<SelectedDeviceDesktop>().ShowMulti();
  }
}
