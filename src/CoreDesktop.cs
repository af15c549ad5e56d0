/*
 * On Start it builds the link, makes one GadgetElement per unit in the order GetDevices gives, and
 * stores each unit's firmware, manufacturer and Bluetooth IDs by uid. It then initialises the
 * selected-unit screen, subscribes it to swipes and selects the first unit. Poll runs every second
 * from start: it refreshes every unit's status and sample info, starts a new test when the
 * cartridge ID changes, and sends only the selected unit's points to SelectedDeviceDesktop. Self
 * is set in Awake, so other components reach the link through CoreDesktop.Self.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The app's core: opens the link, keeps a GadgetElement per unit and refreshes the selected
/// unit's screen every second.
/// </summary>
public class CoreDesktop : MonoBehaviour
{
  public static CoreDesktop Self;

  public bool isBluetooth;
  public bool isSingleMobile;
  public GameObject optionsScreen;

  internal bool isConnected;
  internal int cntDevices;
  internal Dictionary<string, int> dictOfFirmware = new Dictionary<string, int>();
  internal WarningReasonManager WarningReasonManager = new WarningReasonManager();
  internal LifePad.LpMultiThread LpMultiThread;
  internal List<GadgetElement> gadgets = new List<GadgetElement>();

  Dictionary<string, string> manufIDs = new Dictionary<string, string>();
  Dictionary<string, string> manufIDsBT = new Dictionary<string, string>();
  /// <summary>
  /// Holds the address from GetWarningBT until GotWarningBT runs; a second request within the half
  /// second overwrites it.
  /// </summary>
  int warningAddressBT;

  void Awake()
  {
    Self = this;
  }

  void Start()
  {
    LpMultiThread = new LifePad.LpMultiThread();
    foreach (LifePad.SAddress addr in LpMultiThread.GetDevices())
    {
      GadgetElement el = new GadgetElement { uid = LpMultiThread.GetSerial(addr), master_uid = addr.sSerial, nAddress = addr.nAddress };
      gadgets.Add(el);
      dictOfFirmware[el.uid] = LpMultiThread.GetFirmware(addr);
      manufIDs[el.uid] = LpMultiThread.GetManufacturerID(addr);
      manufIDsBT[el.uid] = LpMultiThread.GetBtID(addr);
    }
    cntDevices = gadgets.Count;
    isConnected = cntDevices > 0;
    if (isBluetooth && isConnected)
    {
      FoundDeviceListScript.selectedDevice = new FoundDeviceListScript.Device { Name = LpMultiThread.GetBtName(gadgets[0].Address) };
    }

    SelectedDeviceDesktop sdd = GetComponent<SelectedDeviceDesktop>();
    sdd.Init();
    SwipeDetector.OnSwipe += sdd.SwipeDetector_OnSwipe;
    // With no units nothing is selected, and the screen stays as Init left it.
    if (isConnected) ClusterSelectorTool.self.Select(gadgets[0]);
    // The first Poll runs at once, then one runs each second.
    InvokeRepeating("Poll", 0, 1f);
  }

  void OnDestroy()
  {
    // The event is static, so without this it would keep calling the destroyed screen.
    SwipeDetector.OnSwipe -= GetComponent<SelectedDeviceDesktop>().SwipeDetector_OnSwipe;
  }

  /// <summary>
  /// Reads every unit's status and sample info; a new sample info starts a new test. The selected
  /// unit's points are collected and its screen refreshed, flagged when it just went from
  /// InProgress to Error.
  /// </summary>
  void Poll()
  {
    SelectedDeviceDesktop sdd = GetComponent<SelectedDeviceDesktop>();
    GadgetElement selected = ClusterSelectorTool.self.GetCurrentSingleSelected();
    foreach (GadgetElement el in gadgets)
    {
      // Read before the status is overwritten; it lets the second SetData argument flag an
      // InProgress to Error change that happened within one poll.
      bool wasInProgress = el.deviceStatus != null && el.deviceStatus.status == LifePad.DeviceStatus.InProgress;
      el.deviceStatus = LpMultiThread.GetStatus(el.Address);
      LifePad.SSampleInfo info = LpMultiThread.GetSampleInfo(el.Address);
      // A null sinfo (first poll) or a changed ID, say "C1" then "C2", starts a fresh test and
      // drops the old points.
      if (el.sinfo == null || el.sinfo.ID != info.ID)
      {
        el.CurTest = NewTest(info);
      }
      el.sinfo = info;
      if (el == selected)
      {
        el.CollectPoints();
        sdd.SetData(el, wasInProgress && el.deviceStatus.status == LifePad.DeviceStatus.Error);
      }
    }
    // Runs after every poll, even with no units.
    sdd.HideUpdatingSign();
  }

  CompletedTests NewTest(LifePad.SSampleInfo info)
  {
    CompletedTests test = new CompletedTests { cartridgeID = info.ID, timeDateUnix = (int)info.TimeUTC };
    // An empty code leaves threshold and ampTime 0 and every channel None.
    if (info.QrCode.Length > 0)
    {
      WizardCodeParser wcp = new WizardCodeParser();
      wcp.Init();
      wcp.ParseCode(info.QrCode, out test.preset);
      test.treshhold = test.preset.threshold;
      test.ampTime = test.preset.ampTime;
      test.type1 = test.preset.channel1;
      test.type2 = test.preset.channel2;
      test.type3 = test.preset.channel3;
      test.type4 = test.preset.channel4;
    }
    return test;
  }

  GadgetElement FindBT(int nAddress)
  {
    // Matches on nAddress alone and throws when no unit has it.
    return gadgets.First(g => g.nAddress == nAddress);
  }

  public string GetManuf(string uid)
  {
    return manufIDs[uid];
  }

  public string GetManufBT(string uid)
  {
    return manufIDsBT[uid];
  }

  public int GetCurrentUnixTime()
  {
    return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
  }

  public void SetReady(GadgetElement el)
  {
    LpMultiThread.SetReady(el.Address);
  }

  public void ShowDetails(CompletedTests test)
  {
    GetComponent<DetailsDesktop>().Show(test);
  }

  /// <summary>Answers the unit's warning over Bluetooth: 0 proceeds, 1 refuses.</summary>
  public void ConfirmBT(int nAddress, int answer)
  {
    short res;
    // Only 0 proceeds; any other answer refuses, and res is not used.
    LpMultiThread.Confirm(FindBT(nAddress).Address, answer == 0 ? LifePad.ConfirmType.Proceed : LifePad.ConfirmType.Refuse, out res);
  }

  /// <summary>Asks the unit for its warning reason; the reply arrives a moment later.</summary>
  public void GetWarningBT(int nAddress)
  {
    warningAddressBT = nAddress;
    Invoke("GotWarningBT", 0.5f);
  }

  void GotWarningBT()
  {
    short reason = LpMultiThread.GetWarningReason(FindBT(warningAddressBT).Address);
    // -1 means no reason yet; otherwise the reason is shown in hex, so 26 gives "W1A".
    if (reason != -1)
    {
      GetComponent<SelectedDeviceDesktop>().GotReasonBT("W" + reason.ToString("X"));
    }
  }

  public void AutoResetErrorsBT()
  {
    LpMultiThread.ResetErrors(ClusterSelectorTool.self.GetCurrentSingleSelected().Address);
  }
}
