public static class BasicTools
{
  /// <summary>Seconds as "mm:ss", for example 75 as "01:15".</summary>
  public static string SecondsToTimecode(int seconds)
  {
    return (seconds / 60).ToString("00") + ":" + (seconds % 60).ToString("00");
  }
}
