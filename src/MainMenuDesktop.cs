using UnityEngine;

/// <summary>The main menu: its battery label and the start-test panel.</summary>
public class MainMenuDesktop : MonoBehaviour
{
  public bool isBasicMenu = true;
  public UILabel batteryLabel;
  public GameObject startTestPanel;

  public void SetBattery(int percent)
  {
    batteryLabel.text = percent + "%";
  }

  public void ClickedStartTest()
  {
    startTestPanel.SetActive(true);
  }
}
