using UnityEngine;

/// <summary>The Bluetooth device list; the app connects to selectedDevice.</summary>
public class FoundDeviceListScript : MonoBehaviour
{
  public class Device
  {
    public string Name;
  }

  public static Device selectedDevice;
}
