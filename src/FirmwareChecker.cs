/// <summary>Shows the firmware warning while the unit's firmware is older than the app needs.</summary>
public class FirmwareChecker
{
  public const int requiredFirmware = 110;

  public void Check(SelectedDeviceDesktop sdd, GadgetElement el)
  {
    sdd.currentFirmware = CoreDesktop.Self.dictOfFirmware[el.uid] < requiredFirmware;
    if (sdd.firmware_warning != null) sdd.firmware_warning.SetActive(sdd.currentFirmware);
  }
}
