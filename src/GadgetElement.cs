/// <summary>One unit on the link as the app tracks it: its address, last status and sample info,
/// and the test it runs.</summary>
public class GadgetElement
{
  public string uid;
  public string master_uid;
  public int nAddress;
  public LifePad.SDeviceStatus deviceStatus;
  public LifePad.SSampleInfo sinfo;
  public CompletedTests CurTest;
  public int cntPoints;

  internal LifePad.SAddress Address
  {
    get { return new LifePad.SAddress { sSerial = master_uid, nAddress = nAddress }; }
  }

  /// <summary>Reads the unit's sample into the current test; cntPoints is per channel.</summary>
  public void CollectPoints()
  {
    CurTest.sample = CoreDesktop.Self.LpMultiThread.GetSample(Address);
    cntPoints = CurTest.sample.Points == null ? 0 : CurTest.sample.Points.Length / 4;
  }
}
