using UnityEngine;

/// <summary>The chart's time axis: its labels name the points they stand over.</summary>
public class TimeControl : MonoBehaviour
{
  public UILabel[] labels;

  public void SetTime(int count)
  {
    for (int i = 0; i < labels.Length; i++)
    {
      labels[i].text = ((count - 1) * i / (labels.Length - 1)).ToString();
    }
  }
}
