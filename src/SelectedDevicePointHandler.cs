using System;
using System.Linq;

/// <summary>
/// Draws the unit's four curves (channel 1 red, 2 yellow, 3 blue, 4 green) from its interleaved
/// points: raw, or each less its first value. The y range covers the shown curves only.
/// </summary>
public class SelectedDevicePointHandler
{
  public void HandlePoints(SelectedDeviceDesktop sdd, GadgetElement el)
  {
    LifePad.Sample sample = el.CurTest.sample;
    if (sample == null || sample.Points == null) return;
    int n = sample.Points.Length / 4;
    GraphDataLowLevel[] graphs = { sdd.redGraph, sdd.yellowGraph, sdd.blueGraph, sdd.greenGraph };
    bool[] shown = { sdd.isShowRed, sdd.isShowYellow, sdd.isShowBlue, sdd.isShowGreen };
    float[][] curves = new float[4][];
    float min = float.MaxValue;
    float max = float.MinValue;
    for (int c = 0; c < 4; c++)
    {
      float baseline = DetailsDesktop.isRaw ? 0 : sample.Points[c];
      curves[c] = Enumerable.Range(0, n).Select(i => sample.Points[i * 4 + c] - baseline).ToArray();
      if (shown[c])
      {
        min = Math.Min(min, curves[c].Min());
        max = Math.Max(max, curves[c].Max());
      }
    }
    if (min > max) min = max = 0;
    sdd.ymin.text = min.ToString("0.##");
    sdd.ymax.text = max.ToString("0.##");
    for (int c = 0; c < 4; c++)
    {
      graphs[c].SetData(curves[c], min, max, false, shown[c]);
      graphs[c].FinalizeData(n - 1);
    }
    if (sdd.treshholdGraph != null)
    {
      sdd.treshholdGraph.SetData(new[] { el.CurTest.treshhold }, min, max, true, true);
      sdd.treshholdGraph.FinalizeData(n - 1);
      sdd.treshholdGraph.gameObject.SetActive(true);
    }
    sdd.graph_panel.SetActive(true);
  }
}
