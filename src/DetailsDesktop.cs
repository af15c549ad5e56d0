/*
 * Opens the details panel for one test, showing its cartridge ID; back closes it and hands over to
 * SelectedDeviceDesktop.BackFromDetails.
 */
using UnityEngine;

/// <summary>The details screen of one test.</summary>
public class DetailsDesktop : MonoBehaviour
{
  public static bool isRaw;

  public GameObject mainPanel;
  public GameObject chartsContainer;
  public UILabel cartridgeLabel;

  internal CompletedTests test;

  public void Show(CompletedTests _test)
  {
    test = _test;
    mainPanel.SetActive(true);
    cartridgeLabel.text = test.cartridgeID;
  }

  public void ClickedBack()
  {
    mainPanel.SetActive(false);
    GetComponent<SelectedDeviceDesktop>().BackFromDetails();
  }
}
