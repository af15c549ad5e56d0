using System;

/// <summary>
/// One test as the app keeps it: the cartridge, its preset and channel types, its status and the
/// four results (2 positive, 1 negative, 0 none).
/// </summary>
public class CompletedTests
{
  public enum TestStatus { available, busy, ready, in_progress, progress_connected, completed, error }

  public TestStatus status;
  public string cartridgeID;
  public int timeDateUnix;
  public WizardSelectedPreset preset;
  public float treshhold;
  public int ampTime;
  public AnalizType type1;
  public AnalizType type2;
  public AnalizType type3;
  public AnalizType type4;
  public int res1;
  public int res2;
  public int res3;
  public int res4;
  public int errorCode;
  public LifePad.Sample sample;
}
