/// <summary>What a cartridge's QR code sets up: threshold, amplification time in minutes and the
/// four channel types.</summary>
public class WizardSelectedPreset
{
  public float threshold;
  public int ampTime;
  public AnalizType channel1;
  public AnalizType channel2;
  public AnalizType channel3;
  public AnalizType channel4;
}
