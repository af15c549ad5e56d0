// Stand-in for the test units and their device library: the records the screen reads and a link
// whose units are read from a JSON file (stubs/units.json is the example set). Commands print one
// line and change the unit as they say; nothing else is simulated. It is not the device library.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace LifePad
{
  public enum DeviceStatus { Initialization, Available, Ready, InProgress, Finished, Warning, Error, Maintenance, FirmwareUpdate }

  public enum AssayStatus { NoCartridge, Injected, Ready }

  public enum SampleState { Undefined, Negative, Positive }

  [Flags]
  public enum Flag { None = 0, UserInterrupted = 1, Thermostat = 2 }

  public enum ConfirmType { Proceed, Refuse }

  public enum SampleParam { None, IC, SARS_CoV_2, FluA, FluB, RSV }

  public struct SAddress
  {
    public string sSerial;
    public int nAddress;
  }

  public class SDeviceStatus
  {
    public DeviceStatus status;
    public AssayStatus assayStatus;
    public byte uPercentBatteryCharge;
    public ushort uPercentComplete;
    public ushort uCntPoints;
    public ushort uLastError;
    public Flag Flags;
  }

  public class SSampleInfo
  {
    public string ID = "";
    public long TimeUTC;
    public string QrCode = "";
  }

  public class Sample
  {
    public float[] Points;
    public SampleState[] States = new SampleState[4];
    public DateTime?[] ThresholdTimes = new DateTime?[4];
    public SampleParam[] Channels = new SampleParam[4];
    public string Barcode;
  }

  public static class Errors
  {
    public static string GetTag(ushort code)
    {
      return "E" + code.ToString("X");
    }
  }

  public class LpMultiThread
  {
    /// <summary>The units file the link opens; the host names it.</summary>
    public static string unitsFile;
    JArray units;

    public LpMultiThread()
    {
      Load(unitsFile);
    }

    /// <summary>The units now report this file. A negative TimeUTC counts seconds before now.</summary>
    public void Load(string file)
    {
      units = JArray.Parse(File.ReadAllText(file));
      foreach (JToken info in units.Select(u => u["info"]).Where(i => i != null && (long?)i["TimeUTC"] < 0))
      {
        info["TimeUTC"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + (long)info["TimeUTC"];
      }
    }

    public SAddress[] GetDevices()
    {
      return units.Select(u => new SAddress { sSerial = (string)u["master"], nAddress = (int)u["address"] }).ToArray();
    }

    JToken Unit(SAddress a)
    {
      return units.First(u => (string)u["master"] == a.sSerial && (int)u["address"] == a.nAddress);
    }

    T Read<T>(SAddress a, string key)
    {
      return (Unit(a)[key] ?? new JObject()).ToObject<T>();
    }

    public string GetSerial(SAddress a)
    {
      return (string)Unit(a)["uid"];
    }

    public string GetManufacturerID(SAddress a)
    {
      return (string)Unit(a)["manuf"];
    }

    public string GetBtName(SAddress a)
    {
      return (string)Unit(a)["btName"];
    }

    public string GetBtID(SAddress a)
    {
      return (string)Unit(a)["btId"];
    }

    public int GetFirmware(SAddress a)
    {
      return (int)Unit(a)["firmware"];
    }

    public short GetWarningReason(SAddress a)
    {
      return (short?)Unit(a)["warning"] ?? -1;
    }

    public SDeviceStatus GetStatus(SAddress a)
    {
      return Read<SDeviceStatus>(a, "status");
    }

    public SSampleInfo GetSampleInfo(SAddress a)
    {
      return Read<SSampleInfo>(a, "info");
    }

    public Sample GetSample(SAddress a)
    {
      return Read<Sample>(a, "sample");
    }

    public void Confirm(SAddress a, ConfirmType type, out short res)
    {
      Command(a, "Confirm " + type, st =>
      {
        st.status = type == ConfirmType.Proceed ? DeviceStatus.InProgress : DeviceStatus.Error;
        if (type == ConfirmType.Refuse) st.Flags |= Flag.UserInterrupted;
      });
      res = 0;
    }

    public void SetReady(SAddress a)
    {
      Command(a, "SetReady", st => st.status = DeviceStatus.Ready);
    }

    public void ResetErrors(SAddress a)
    {
      Command(a, "ResetErrors", st =>
      {
        st.status = DeviceStatus.Available;
        st.uLastError = 0;
        st.Flags &= ~Flag.UserInterrupted;
      });
    }

    void Command(SAddress a, string command, Action<SDeviceStatus> change)
    {
      SDeviceStatus st = GetStatus(a);
      change(st);
      Unit(a)["status"] = JObject.FromObject(st);
      Console.WriteLine("unit " + GetSerial(a) + ": " + command);
    }
  }
}
