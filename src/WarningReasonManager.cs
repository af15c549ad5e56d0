/// <summary>Reads why a wired unit is in warning.</summary>
public class WarningReasonManager
{
  /// <summary>The unit's warning reason, -1 when none has been received.</summary>
  public short GetData(string uid, string master_uid, int nAddress)
  {
    return CoreDesktop.Self.LpMultiThread.GetWarningReason(new LifePad.SAddress { sSerial = master_uid, nAddress = nAddress });
  }
}
