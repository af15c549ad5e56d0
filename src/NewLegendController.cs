using UnityEngine;

/// <summary>The chart legends, one a channel, named by the channel's assay type.</summary>
public class NewLegendController : MonoBehaviour
{
  public UILabel[] legends;

  /// <summary>A channel of type None gets no legend unless showNone.</summary>
  public void SetupLegends(GadgetElement el, bool showNone)
  {
    AnalizType[] types = { el.CurTest.type1, el.CurTest.type2, el.CurTest.type3, el.CurTest.type4 };
    for (int i = 0; i < 4; i++)
    {
      SelectedDeviceHelpers.SetTypeNameLabel(types[i], legends[i]);
      legends[i].gameObject.SetActive(showNone || types[i] != AnalizType.None);
    }
  }
}
