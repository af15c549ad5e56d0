/// <summary>
/// Converts assay types by numeric value, so both enums must list members in the same order.
/// </summary>
public static class LifepadUtils
{
  public static int GetTypeNumber(AnalizType type)
  {
    return (int)type;
  }

  public static LifePad.SampleParam AnalizTypeToSampleParam(AnalizType type)
  {
    return (LifePad.SampleParam)type;
  }
}
