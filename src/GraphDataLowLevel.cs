using System.Linq;
using UnityEngine;

/// <summary>One curve of a chart, as line points in its width x height rect.</summary>
public class GraphDataLowLevel : MonoBehaviour
{
  public float width = 600f;
  public float height = 300f;
  internal Vector3[] linePoints = new Vector3[0];

  float[] values;
  float min;
  float max;
  bool isThreshold;
  bool isShown;

  /// <summary>
  /// Keeps the values and the y range they are drawn in. A threshold is a level line at its first
  /// value; a curve that is not shown, or null values, draw nothing.
  /// </summary>
  public void SetData(float[] _values, float _min, float _max, bool _isThreshold, bool _isShown)
  {
    values = _values;
    min = _min;
    max = _max;
    isThreshold = _isThreshold;
    isShown = _isShown;
  }

  /// <summary>Builds the line points; the x axis spans xSpan point steps (0: the curve's own).</summary>
  public void FinalizeData(float xSpan)
  {
    if (values == null || values.Length == 0 || !isShown)
    {
      linePoints = new Vector3[0];
      return;
    }
    float span = xSpan > 0 ? xSpan : values.Length - 1;
    if (isThreshold)
    {
      linePoints = new[] { new Vector3(0, Y(values[0]), 0), new Vector3(width, Y(values[0]), 0) };
    }
    else
    {
      linePoints = values.Select((v, i) => new Vector3(span > 0 ? i / span * width : 0, Y(v), 0)).ToArray();
    }
  }

  float Y(float v)
  {
    return max > min ? (v - min) / (max - min) * height : 0;
  }
}
