/// <summary>Shows the thermostat sign while the unit raises its thermostat flag.</summary>
public class ThermoChecker
{
  public void Check(SelectedDeviceDesktop sdd, GadgetElement el)
  {
    sdd.currentTermo = el.deviceStatus.Flags.HasFlag(LifePad.Flag.Thermostat);
    if (sdd.termoSign != null) sdd.termoSign.SetActive(sdd.currentTermo);
  }
}
