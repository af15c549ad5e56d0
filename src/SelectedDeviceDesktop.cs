/*
 * Drives the Unity panel for one selected device: status header, assay id, battery gauge, progress
 * bar and circle, elapsed-time clock, warning and error buttons, and the four channel graphs. Init
 * creates the helper checkers and starts a once-per-second clock, and Show and Hide fade the panel
 * in and out. Each SetData call stores the given GadgetElement in _el and sets buttons and
 * sub-panels by device status, with separate paths for Bluetooth and wired mode. UpdateWorkingData
 * then turns the element's progress into time left, bar width and circle target, and passes points
 * to SelectedDevicePointHandler. _el is shared by the clock, click handlers and UpdateWorkingData,
 * so SetData must run before them.
 */
using DG.Tweening;
using Newtonsoft.Json.Linq;
using SimpleFileBrowser;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine  ;
using UnityEngine.Networking;
using UnityEngine.UI;

public class SelectedDeviceDesktop : MonoBehaviour
{

  public GameObject myPanel;
  public UIGrid grid;
  public GameObject no_cartridge;

  public GameObject firmware_warning;



  public UISprite battery;
  public UI2DSprite batteryBorder;
  public GameObject red_label;
  public UILabel battery_percent_label;

  [Space(10)]
  public UILabel header_label;
  public UILabel device_uid_label;
  public UILabel assay_id_label;

  [Space(10)]
  public GameObject btnRename;
  public GameObject btnLaunchTest;
  public GameObject btnStartNaming;
  public GameObject btnError;
  public GameObject btnDropWarning;
  public GameObject btnWarning_areyousure;
  public UILabel warningReason;

  public GameObject imgDefault;
  public GameObject imgCartridge;
  public GameObject imgSticker;


  [Space(10)]
  public GameObject panel_initial;
  public GameObject panel_working_nographs;
  public GameObject panel_finished;
  public GameObject panel_updating;

  /// <summary>
  /// Element last given to SetData, or picked from the cluster selector in ExpandOldClicked; the
  /// clock, click handlers and UpdateWorkingData all read this one reference.
  /// </summary>
  GadgetElement _el;


  [Space(10)]
  public UILabel time;
  public UILabel percent;
  public UISprite progress;
  /// <summary>
  /// Width of the progress sprite at 100% complete; UpdateWorkingData scales it by the completed
  /// fraction.
  /// </summary>
  public float maxProgressbar;
  public GameObject timer;
  public UILabel timerLabel;

  [Space(10)]
  public GameObject graph_panel;
  public UIGrid toplevel_grid;

  /// <summary>
  /// Visibility of graph_panel as SetData found it, compared at the end of SetData so toplevel_grid
  /// is repositioned only when that visibility changed.
  /// </summary>
  bool graphLast;

  public UILabel legend1;
  public UILabel legend2;
  public UILabel legend3;
  public UILabel legend4;

  [Space(10)]
  public GraphDataLowLevel blueGraph;
  public GraphDataLowLevel redGraph;
  public GraphDataLowLevel yellowGraph;
  public GraphDataLowLevel greenGraph;
  public GraphDataLowLevel treshholdGraph;

  [Space(10)]
  public UIToggle rawDataToggle;
  /// <summary>
  /// Visibility flags for the red, blue, yellow and green graph lines; Show sets all to true,
  /// ClickedLegend flips one, and UpdateAllLegends dims the matching legend label.
  /// </summary>
  internal bool isShowRed;
  internal bool isShowBlue;
  internal bool isShowYellow;
  internal bool isShowGreen;


  /// <summary>
  /// Set while the fade-out runs so repeated Hide calls do nothing; SetDisable or Show clears it.
  /// </summary>
  bool isHiding;
  /// <summary>
  /// Makes the first Show after Init reposition the grids after a delay instead of at once.
  /// </summary>
  bool isFirstLaunch = true;
  public UILabel ymin;
  public UILabel ymax;
  public TimeControl tcontrol;
  public UIGrid legendGrid;

  [Space(10)]
  public GameObject areYouSureButton;
  public GameObject AbortButton;
  public GameObject graphCont;


 [Space(10)]
  public GameObject singleTab;
  public GameObject multiTab;

  internal MultiChartsDesktop mcharts;
  public MultiChartsDesktop Mcharts { get { return mcharts; } }



  public UI2DSprite circleFiller;

  public UILabel circlePercent;

  /// <summary>
  /// Fill fraction of the progress circle (0 to 1); UpdateWorkingData sets it and Update eases
  /// currentCircle toward it each frame.
  /// </summary>
  float targetCircle;
  float currentCircle;

  public GameObject chartsContainer;

  public GameObject circleContainer;
  public UILabel resultText;
  /// <summary>
  /// SetData only ever sets this to true; in Bluetooth mode it decides whether an Error status is
  /// shown as an error or reset to Available.
  /// </summary>
  internal bool isDisplayError;
  public GameObject btnExpandOldData;
  public GameObject graphToMove;
  public GameObject mark;
  /// <summary>
  /// Built as "W" plus the hex warning reason and used as the localization key for the header text.
  /// </summary>
  internal string warningCode;
  /// <summary>
  /// Lets the Bluetooth Warning branch request the warning reason once instead of on every SetData
  /// call; every other status and both warning buttons clear it.
  /// </summary>
  internal bool isShowingDropWarning;
  public GameObject termoSign;
  public UILabel termoLabel;
  /// <summary>
  /// SetData clears this before the checkers run; it then hides the no-cartridge sign, offers
  /// naming after a finished test, and sends ClickedStartNewTest through SetReady first.
  /// </summary>
  internal bool currentTermo;
  public GameObject LabelNoPointsReceivedProgress;
  public GameObject contGraphToHide;
  public NewLegendController newLegends;
  public UILabel debugVersionDeviceFirmware;
  public GameObject multiMobileContainer;
  public GameObject multiMobileLeft;
  public GameObject multiMobileRight;

  [SerializeField]
  private TweenAlpha singlePanel;
  [SerializeField]
  private GameObject globalUpdateSign;

  private ThermoChecker thermoChecker;
  private FirmwareChecker firmwareChecker;
  private SelectedDevicePointHandler pointHandler;
  internal bool currentFirmware;

  [SerializeField]
  private UILabel testIsWorking;


  /// <summary>
  /// Must run before SetData or UpdateWorkingData, because it creates the checker and point-handler
  /// objects they call into; it also restores the single-tab layout with the graph hidden.
  /// </summary>
  public void Init()
  {

    if (multiMobileContainer)
    {
      multiMobileContainer.SetActive(false);
    }

    isFirstLaunch = true;

    if (circleContainer != null) circleContainer.SetActive(false);

    thermoChecker = new ThermoChecker();
    firmwareChecker = new FirmwareChecker();
    pointHandler = new SelectedDevicePointHandler();

    singleTab.SetActive(true);
    multiTab.SetActive(false);

    graph_panel.SetActive(false);
    toplevel_grid.Reposition();
    grid.Reposition();


    if (resultText != null)
      resultText.text = "";

    // The graph is placed only in wired mode with a main camera: aspect 16:9 or wider gives x 336,
    // narrower gives 404, and below 1.54 gives 435; for example 1920x1200 (aspect 1.6) gets 404.
    if (!CoreDesktop.Self.isBluetooth && Camera.main != null  )
    {
      if(Camera.main.aspect >= 1.7777778f  )
      {
        if (graphToMove != null)
          graphToMove.transform.localPosition = new Vector3(336, -93, 0);
      }
      else
      {
        if (graphToMove != null)
        {
          graphToMove.transform.localPosition = new Vector3(404, -93, 0);
          if (Camera.main.aspect < 1.54f)
          {
            graphToMove.transform.localPosition = new Vector3(435, -93, 0);
          }
        }
      }
    }

    // Refreshes the elapsed-time label straight away and then every second for the life of the
    // component.
    InvokeRepeating("UpdateClock", 0, 1.0f);

  }

  /// <summary>
  /// Rebuilds the whole panel from one device snapshot; call it on every status update, since each
  /// call resets all action buttons and sets the visible ones again from the current status.
  /// </summary>
  internal void SetData(GadgetElement el, bool _isDisplayError = false)
  {

    // Runs before _el is replaced, so this first refresh still uses the previous element; the
    // second call below uses the same one, since _el is assigned after it.
    UpdateClock();

    if (CoreDesktop.Self.isBluetooth)
    {
      // Bluetooth mode returns early on a null element and mirrors the device battery into the
      // main menu.
      if (el == null) return;
      CoreDesktop.Self.GetComponent<MainMenuDesktop>().SetBattery(el.deviceStatus.uPercentBatteryCharge   );
    }
    if (_isDisplayError)
    {
      this.isDisplayError = _isDisplayError;
    }


    // After NeedUpdate, the first SetData only clears isUpdating and leaves the updating panel
    // shown; the next call hides it and goes on.
    if (panel_updating.activeInHierarchy )
    {
      if (isUpdating)
      {
        isUpdating = false;
        return;
      }
      panel_updating.SetActive(false);
    }


    UpdateClock();


    header_label.text = "";

    _el = el;
    resultText.text = "";

    string deviceModel = "";

    // Builds an on-screen debug line of app version, device name or manufacturer id, firmware
    // value and the four test type numbers; a failure anywhere in it, such as a failed lookup, is
    // caught and only logged.
    if (CoreDesktop.Self.isBluetooth  &&   debugVersionDeviceFirmware != null)
    {
      StringBuilder sb = new StringBuilder();
      sb.Append(Application.version + " ");


      try
      {
        // With fewer than two devices the selected device's name is used; otherwise the
        // manufacturer id is used and the Bluetooth model, prefixed "ID: ", is kept for the
        // header.
        if (CoreDesktop.Self.cntDevices < 2)
        {
            if (FoundDeviceListScript.selectedDevice != null 
              && FoundDeviceListScript.selectedDevice.Name != null)
              sb.Append(FoundDeviceListScript.selectedDevice.Name);
        }
        else
        {
          sb.Append(CoreDesktop.Self.GetManuf(el.uid));
          deviceModel = CoreDesktop.Self.GetManufBT(el.uid);
          if (deviceModel.Length > 0)
          {
            deviceModel = "ID: " + deviceModel;
          }
        }

        sb.Append(" " + CoreDesktop.Self.dictOfFirmware[_el.uid].ToString() + " t");

        if (_el.CurTest != null)
        {
          sb.Append(LifepadUtils.GetTypeNumber(_el.CurTest.type1));
          sb.Append(LifepadUtils.GetTypeNumber(_el.CurTest.type2));
          sb.Append(LifepadUtils.GetTypeNumber(_el.CurTest.type3));
          sb.Append(LifepadUtils.GetTypeNumber(_el.CurTest.type4));
        }


        debugVersionDeviceFirmware.text = sb.ToString();

      }
      catch
      {
        Debug.Log("Cant display debug data onscreen");
      }
    }

    

    // Each channel result is coded 0 when unknown, 1 for negative and 2 for positive from
    // sample.States[0..3], so States needs at least four entries; the test status is also synced
    // from the device status.
    if(_el.CurTest != null)
    { 
      _el.CurTest.status = TranslateStatus(el.deviceStatus.status);
      _el.CurTest.res1 = _el.CurTest.res2 = _el.CurTest.res3 = _el.CurTest.res4 = 0;
      if (_el.CurTest.sample != null)
      {
        if (_el.CurTest.sample.States[0] == LifePad.SampleState.Positive) _el.CurTest.res1 = 2;
        if (_el.CurTest.sample.States[0] == LifePad.SampleState.Negative) _el.CurTest.res1 = 1;
        if (_el.CurTest.sample.States[1] == LifePad.SampleState.Positive) _el.CurTest.res2 = 2;
        if (_el.CurTest.sample.States[1] == LifePad.SampleState.Negative) _el.CurTest.res2 = 1;
        if (_el.CurTest.sample.States[2] == LifePad.SampleState.Positive) _el.CurTest.res3 = 2;
        if (_el.CurTest.sample.States[2] == LifePad.SampleState.Negative) _el.CurTest.res3 = 1;
        if (_el.CurTest.sample.States[3] == LifePad.SampleState.Positive) _el.CurTest.res4 = 2;
        if (_el.CurTest.sample.States[3] == LifePad.SampleState.Negative) _el.CurTest.res4 = 1;

      }
    }
    panel_initial.SetActive(true);
    panel_working_nographs.SetActive(false);


    // The visibility of the timer, no-cartridge, firmware and thermo signs is recorded here,
    // before any changes, so the grid is repositioned only if one of them flips.
    bool isTimerActive = timer.activeInHierarchy;



    bool isCartActive = no_cartridge.activeInHierarchy;
    bool isFirmwareActive = false;
    currentFirmware = false;

    bool isTermoActive = false;
    currentTermo = false;
    if(termoSign != null)
      isTermoActive = termoSign.activeInHierarchy;

    if (firmware_warning != null) isFirmwareActive = firmware_warning.activeInHierarchy;
    

    graphLast = graph_panel.activeInHierarchy;
    // The graph panel is forced hidden for any status other than InProgress, Finished or Error,
    // and for those three while no points have arrived; otherwise its state is left as it is.
    if (
      el.deviceStatus.status == LifePad.DeviceStatus.InProgress ||
      el.deviceStatus.status == LifePad.DeviceStatus.Finished ||
      el.deviceStatus.status == LifePad.DeviceStatus.Error
      )
    {
      if (el.cntPoints == 0)
      {
        graph_panel.SetActive(false);

      }
    }
    else
    {
      graph_panel.SetActive(false);
    }

    // In wired mode the checkers get this panel to update its signs; the no-cartridge sign is
    // hidden when the assay is injected or ready, and otherwise only when currentTermo is set.
    if (!CoreDesktop.Self.isBluetooth)
    {
      thermoChecker.Check(this, el);
      firmwareChecker.Check(this, el);
      no_cartridge.SetActive(true);
      if (el.deviceStatus.assayStatus == LifePad.AssayStatus.Injected || el.deviceStatus.assayStatus == LifePad.AssayStatus.Ready)
      {
        no_cartridge.SetActive(false);
      }
      else
      {
        no_cartridge.SetActive(!currentTermo);
      }

    }


    // The elapsed timer is shown only for a test in progress that has at least one point; before
    // that the label reads the sample-preparation text.
    if (el.deviceStatus.status == LifePad.DeviceStatus.InProgress)
    {
      if (el.deviceStatus.uCntPoints > 0)
      {
        timer.SetActive(true);
        if (testIsWorking != null)
          testIsWorking.text = Localization.Get("test is working");
      }
      else
      {
        timer.SetActive(false);
        if (testIsWorking != null)
          testIsWorking.text = Localization.Get("Probopodgotovka");
      }

    }
    else
    {
      if (testIsWorking != null)
        testIsWorking.text = Localization.Get("test is working");
      timer.SetActive(false);
    }
    // Repositions the mini grid 0.1 s later when any of the four signs changed visibility, leaving
    // time for the new states to take effect.
    if (no_cartridge.activeInHierarchy != isCartActive || timer.activeInHierarchy != isTimerActive
        || isFirmwareActive != currentFirmware || isTermoActive != currentTermo)
    {
      Invoke("MinigridReposition", 0.1f);
    }


    // Runs after the no-cartridge logic, so a battery at or below 20% hides that sign whatever was
    // decided above.
    HandleBattery(el);

    // All action buttons are switched off here so the status switch below only turns on the ones
    // for the current status.
    btnStartNaming.SetActive(false);
    btnRename.SetActive(false);
    btnLaunchTest.SetActive(false);
    btnError.SetActive(false);
    if (btnDropWarning != null) btnDropWarning.SetActive(false);
    panel_finished.SetActive(false);

    if (btnExpandOldData != null) btnExpandOldData.SetActive(false);

    switch (el.deviceStatus.status)
    {
      case LifePad.DeviceStatus.Initialization:
        header_label.text = Localization.Get("status") + ": " + Localization.Get("Busy");
        if (circleContainer != null) circleContainer.SetActive(false);
        break;
      case LifePad.DeviceStatus.Available:
        isShowingDropWarning = false;
        header_label.text = Localization.Get("status") + ": " + Localization.Get("Available");
        assay_id_label.text = Localization.Get("assay id") + ": " + Localization.Get("Not set");
        btnStartNaming.SetActive(true);
        if (circleContainer != null) circleContainer.SetActive(false);
        if (!CoreDesktop.Self.isBluetooth && btnExpandOldData != null &&
          el.deviceStatus.uCntPoints > 1)
        {
          btnExpandOldData.SetActive(true);
        }
          break;
      case LifePad.DeviceStatus.Ready:
        isShowingDropWarning = false;
        if (CoreDesktop.Self.isBluetooth)
        {
          header_label.text = Localization.Get("status") + ": " + Localization.Get("Ready");
          btnLaunchTest.SetActive(true);
          btnRename.SetActive(true);

          if (circleContainer != null) circleContainer.SetActive(false);


          // In Bluetooth mode, a Ready device with no test, or with an empty, null or "Not set"
          // cartridge ID, shows the naming button instead of launch and rename.
          bool isOkCartID = false;
          if (el.CurTest == null) isOkCartID = true;
          else
          {
            if(el.CurTest.cartridgeID == "" 
              || el.CurTest.cartridgeID == null 
              || el.CurTest.cartridgeID == Localization.Get("Not set")) isOkCartID = true;
          }

          if (isOkCartID)
          {
            btnLaunchTest.SetActive(false);
            btnRename.SetActive(false);
            btnStartNaming.SetActive(true);
          }
        }
        else
        {
          // The wired Ready, InProgress, Finished, Warning and Error paths read
          // el.CurTest.cartridgeID directly, so they expect CurTest to be present.
          assay_id_label.text = Localization.Get("assay id") + ": " + el.CurTest.cartridgeID;
          header_label.text = Localization.Get("status") + ": " + Localization.Get("Ready");
          btnLaunchTest.SetActive(true);
          btnRename.SetActive(true);
          btnStartNaming.SetActive(false);
        }
        break;
      case LifePad.DeviceStatus.InProgress:
        isShowingDropWarning = false;
        if (!CoreDesktop.Self.isBluetooth) assay_id_label.text = Localization.Get("assay id") + ": " + el.CurTest.cartridgeID;
        header_label.text = Localization.Get("status") + ": " + Localization.Get("In progress");
        panel_working_nographs.SetActive(true);
        if (circleContainer != null) circleContainer.SetActive(true);
        UpdateWorkingData();

        if(btnExpandOldData != null)
        {
          btnExpandOldData.SetActive(false);
        }

          break;
      case LifePad.DeviceStatus.Finished:
        isShowingDropWarning = false;
        if (!CoreDesktop.Self.isBluetooth) assay_id_label.text = Localization.Get("assay id") + ": " + el.CurTest.cartridgeID;
        header_label.text = Localization.Get("status") + ": " + Localization.Get("Completed");
        panel_finished.SetActive(true);
        UpdateWorkingData();

        if (circleContainer != null) circleContainer.SetActive(true);

        if (btnExpandOldData != null)
        {
          btnExpandOldData.SetActive(false);
        }


        // A finished test with currentTermo set also offers naming, for starting the next test.
        if (currentTermo)
        {
          btnStartNaming.SetActive(true);
        }

        break;
      case LifePad.DeviceStatus.Warning:
        if (!CoreDesktop.Self.isBluetooth)
        {
          assay_id_label.text = Localization.Get("assay id") + ": " + el.CurTest.cartridgeID;
          header_label.text = Localization.Get("status") + ": " + Localization.Get("Warning") + "\n";



          //здесь узнаём причину и выводим соотетствующий текст
          short reason = CoreDesktop.Self.WarningReasonManager.GetData(el.uid, el.master_uid, el.nAddress);
          // A reason of -1 means it is not known yet, so "Loading" is shown; otherwise, for
          // example, reason 770 gives warningCode "W302".
          if (reason != -1)
          {
            warningCode = "W" + reason.ToString("X");
            header_label.text += Localization.Get(warningCode);
            Debug.Log("Got warning code = " + warningCode +":  "+header_label.text);
          }
          else
            {
              header_label.text += Localization.Get("Loading");
              Debug.Log("Got warning code = " + warningCode);
            }


          if (btnDropWarning != null) btnDropWarning.SetActive(true);


          btnLaunchTest.SetActive(false);
        }
        else
        {
          // Bluetooth warning: on the first pass graphs are hidden, the reason is requested with
          // GetWarningBT and the default image is shown until GotReasonBT answers; later passes
          // only keep the warning button visible.
          if (btnDropWarning != null)
          {
              if (!isShowingDropWarning)
              {
                HideDebugGraphs();
                isShowingDropWarning = true;
                btnDropWarning.SetActive(true);
                CoreDesktop.Self.GetWarningBT(el.nAddress);
                warningReason.text = Localization.Get("Loading");

                imgDefault.SetActive(true);
                imgCartridge.SetActive(false);
                imgSticker.SetActive(false);

                btnWarning_areyousure.GetComponent<ConfirmButtonScript>().HideButton();


              }
              else
              {
                btnDropWarning.SetActive(true);
              }
          }

        }
        break;
      case LifePad.DeviceStatus.Error:
        isShowingDropWarning = false;
        if (!CoreDesktop.Self.isBluetooth)
        {
          assay_id_label.text = Localization.Get("assay id") + ": " + el.CurTest.cartridgeID;
        }
        if(!CoreDesktop.Self.isBluetooth && btnExpandOldData != null
          &&
          el.deviceStatus.uCntPoints > 1 && !graph_panel.activeInHierarchy)
        {
          btnExpandOldData.SetActive(true);
        }



        // The error text is the localized tag; wired mode appends the hex code, e.g. error 26
        // gives " (E:1A)", and a user interrupt replaces it all with the aborted text.
        string errorTagText = Localization.Get(LifePad.Errors.GetTag(el.deviceStatus.uLastError));

        if (!CoreDesktop.Self.isBluetooth)
        {
          errorTagText += " (E:" + el.deviceStatus.uLastError.ToString("X") + ")";
        }

        if (el.deviceStatus.Flags.HasFlag(LifePad.Flag.UserInterrupted ))
        {
          errorTagText = Localization.Get("error aborted");
        }

        


        if (CoreDesktop.Self.isBluetooth)
        {

          // With isDisplayError the error is shown with its button; without it the device is shown
          // as Available and its errors are reset automatically.
          if(isDisplayError)
          {
            if (circleContainer != null) circleContainer.SetActive(false);

            string str = "";
            // On a user interrupt the "Error" word is left out, so the header reads the status
            // prefix followed by the aborted text alone.
            if (!el.deviceStatus.Flags.HasFlag(LifePad.Flag.UserInterrupted))
            {
              str = Localization.Get("Error");
            }

            header_label.text = Localization.Get("status") + ": " + str + "\n" + errorTagText;
            
            btnError.SetActive(true);
            btnLaunchTest.SetActive(false);

            panel_finished.SetActive(true);

            if (circleContainer != null) circleContainer.SetActive(true);



          }
          else
          {
            header_label.text = Localization.Get("status") + ": " + Localization.Get("Available");
            btnStartNaming.SetActive(true);
            if (circleContainer != null) circleContainer.SetActive(false);
            CoreDesktop.Self.AutoResetErrorsBT();
          }
          
        }
        else
        {

          if (circleContainer != null) circleContainer.SetActive(false);

          header_label.text = Localization.Get("status") + ": " + Localization.Get("Error") + "\n" + errorTagText;
          btnError.SetActive(true);
          btnLaunchTest.SetActive(false);
          // A wired error with more than one point still refreshes progress and graphs, so the
          // data collected before the error stays visible.
          if (el.deviceStatus.uCntPoints > 1)
          {
            UpdateWorkingData();
          }

        }

        break;
      case LifePad.DeviceStatus.Maintenance:
        header_label.text = Localization.Get("status") + ": " + Localization.Get("Busy");
        btnLaunchTest.SetActive(false);
        if (circleContainer != null) circleContainer.SetActive(false);
        break;
      case LifePad.DeviceStatus.FirmwareUpdate:
        btnLaunchTest.SetActive(false);
        header_label.text = Localization.Get("status") + ": " + Localization.Get("Busy");
        if (circleContainer != null) circleContainer.SetActive(false);
        break;
      default:
        if (!CoreDesktop.Self.isBluetooth)
        {
          header_label.text = Localization.Get("status") + ": " + Localization.Get("status warming up");
          assay_id_label.text = "";
        }
        break;
    }

    // In Bluetooth mode the assay label shows the raw cartridge ID, replacing what the switch
    // wrote, and the device model goes in front of the header.
    if (CoreDesktop.Self.isBluetooth)
    {
      if(el.CurTest != null)
      { 
        if(el.CurTest.cartridgeID != null)
        {
          assay_id_label.text = el.CurTest.cartridgeID;
        }
        else
        {
          assay_id_label.text = Localization.Get("Not set");
        }
      }
      else
      {
        assay_id_label.text = Localization.Get("Not set");
      }
      header_label.text = deviceModel + "\n" + header_label.text;
    }

    device_uid_label.text = Localization.Get("device id") + ": " + CoreDesktop.Self.GetManuf(el.uid);

    if (graphLast != graph_panel.activeInHierarchy)
    {
      toplevel_grid.Reposition();
    }
  }



  /// <summary>
  /// Shows the charge (0 to 100) as sprite height, percent text and colour: above 50 green, 21 to
  /// 50 yellow, and at or below 20 red with the red label shown and the no-cartridge sign hidden.
  /// </summary>
  private void HandleBattery(GadgetElement el)
  {

    byte val = el.deviceStatus.uPercentBatteryCharge;
    float colVal = ((float)val / 100);
    // The height is the percent times ten, e.g. 37% gives a sprite 370 units high.
    battery.height = Mathf.FloorToInt(colVal * 1000);
    float d = (colVal * 100);



    // "G7" rounds to seven significant digits so float error from the divide and multiply does not
    // show, e.g. 37 gives "37%".
    battery_percent_label.text = d.ToString("G7") + "%";
    red_label.SetActive(false);
    if (val > 50)
    {
      SelectedDeviceHelpers.SetColorElem(battery, "green");
      SelectedDeviceHelpers.SetColorElem(batteryBorder, "green");
    }
    else if (val <= 20)
    {
      SelectedDeviceHelpers.SetColorElem(battery, "red");
      SelectedDeviceHelpers.SetColorElem(batteryBorder, "red");


      no_cartridge.SetActive(false);
      red_label.SetActive(true);

    }
    else
    {
      SelectedDeviceHelpers.SetColorElem(battery, "yellow");
      SelectedDeviceHelpers.SetColorElem(batteryBorder, "yellow");
    }

  }




  /// <summary>
  /// Shows seconds since the test start as a timecode, e.g. start 1000 and now 1125 give 125
  /// seconds; without an element, a test or any points it shows "00:00".
  /// </summary>
  void UpdateClock()
  {
    int curTimeUnix= CoreDesktop.Self.GetCurrentUnixTime();

    if(_el !=null && 
      _el.CurTest!=null
      && _el.deviceStatus.uCntPoints > 0
      )
    {
      int testStartedUnixTime = _el.CurTest.timeDateUnix;
      int diff = curTimeUnix - testStartedUnixTime;


      timerLabel.text = BasicTools.SecondsToTimecode(diff);
    }
    else
    {
      timerLabel.text = "00:00";
    }

  }





  /// <summary>
  /// In Bluetooth single-device mode Hide does nothing while connected; otherwise the menu battery
  /// is reset to 100 in Bluetooth mode, and the panel fades out and is turned off by SetDisable 0.1
  /// s after the tween ends.
  /// </summary>
  internal void Hide()
  {

    if (CoreDesktop.Self.isBluetooth)
    {
      if (CoreDesktop.Self.isSingleMobile )
      {
        if (CoreDesktop.Self.isConnected)
        {
          return;
        }
      }
      CoreDesktop.Self.GetComponent<MainMenuDesktop>().SetBattery(100);
    }
    // Skips a second call during the fade and calls on a panel that is already hidden.
    if (isHiding) return;
    if (!myPanel.gameObject.activeInHierarchy) return;

    isHiding = true;

    graph_panel.SetActive(false);

    toplevel_grid.Reposition();
    myPanel.GetComponent<TweenAlpha>().PlayReverse(); 
    Invoke("SetDisable", myPanel.GetComponent<TweenAlpha>().duration + 0.1f);

    areYouSureButton.SetActive(false);
    // Stops a pending abort-confirmation timeout so it cannot fire on a hidden panel.
    CancelInvoke("StopShowingButton");
  }

  /// <summary>
  /// Opens the details view for data left on the device from an earlier test, starting from the
  /// element currently selected in the cluster selector, which also becomes _el.
  /// </summary>
  public void ExpandOldClicked()
  {
    graphCont.SetActive(false);

    _el = ClusterSelectorTool.self.GetCurrentSingleSelected();


    

    // Returns at the first missing element, test, sample or point array, before anything is
    // cloned.
    if(_el == null)
    {
      return;
    }

    if(_el.CurTest == null)
    {
      return;
    }

    if(_el.CurTest.sample == null)
    {
      return;
    }
    if(_el.CurTest.sample.Points == null)
    {
      return;
    }


    // The fields below are written to the object CloneTest returns, which is what the details view
    // receives.
    TestCloner tc = new TestCloner();
    CompletedTests neccessaryTest = tc.CloneTest(_el.CurTest);
    
    // When stored sample info exists it supplies the test time, cartridge ID and barcode; a
    // non-empty QR code is also parsed into a preset that gives threshold, amplification time and
    // the four channel types.
    if (_el.sinfo != null)
    {
      neccessaryTest.timeDateUnix = (int)_el.sinfo.TimeUTC;

      neccessaryTest.cartridgeID = _el.sinfo.ID.ToString();

      neccessaryTest.sample.Barcode = _el.sinfo.ID.ToString();

      if (_el.sinfo.QrCode.Length > 0)
      {

        WizardCodeParser wcp = new WizardCodeParser();
        wcp.Init();
        WizardSelectedPreset outWsp;

        wcp.ParseCode(_el.sinfo.QrCode, out outWsp);

        neccessaryTest.preset = outWsp;
        neccessaryTest.treshhold = outWsp.threshold;
        neccessaryTest.ampTime = outWsp.ampTime;
        neccessaryTest.type1 = outWsp.channel1;
        neccessaryTest.type2 = outWsp.channel2;
        neccessaryTest.type3 = outWsp.channel3;
        neccessaryTest.type4 = outWsp.channel4;

        // The sample's channel parameters are rebuilt from the parsed types so the sample agrees
        // with the new preset.
        neccessaryTest.sample.Channels[0] = LifepadUtils.AnalizTypeToSampleParam(neccessaryTest.type1);
        neccessaryTest.sample.Channels[1] = LifepadUtils.AnalizTypeToSampleParam(neccessaryTest.type2);
        neccessaryTest.sample.Channels[2] = LifepadUtils.AnalizTypeToSampleParam(neccessaryTest.type3);
        neccessaryTest.sample.Channels[3] = LifepadUtils.AnalizTypeToSampleParam(neccessaryTest.type4);


      }

    }

    GetComponent<CoreDesktop>().ShowDetails(neccessaryTest);
  }

  /// <summary>
  /// Opens details for the live test, first copying the device's last error into it and marking a
  /// running test as in progress; it expects _el and its test to be set.
  /// </summary>
  public void ExpandClicked()
  {
    graphCont.SetActive(false);
    _el.CurTest.errorCode = _el.deviceStatus.uLastError;
    if(_el.deviceStatus.status == LifePad.DeviceStatus.InProgress)
    {
      _el.CurTest.status = CompletedTests.TestStatus.in_progress;
    }
    GetComponent<CoreDesktop>().ShowDetails(_el.CurTest);
  }

  /// <summary>
  /// In wired mode the mark's visibility follows the raw-data mode; the graph container, hidden
  /// when details opened, comes back after 0.3 s.
  /// </summary>
  internal void BackFromDetails()
  {

    if (!CoreDesktop.Self.isBluetooth)
    {
      if (DetailsDesktop.isRaw)
      {
        mark.GetComponent<UISprite>().alpha = 1f;
        mark.transform.localScale = new Vector3(1f, 1f, 1f);
      }
      else
      {
        mark.GetComponent<UISprite>().alpha = 0f;
      }
    }
    Invoke("ShowGraphCont", 0.3f);
  }

  /// <summary>
  /// Eases the circle fill 5% of the remaining gap per frame, e.g. from 0 toward 0.5 it goes 0.025,
  /// then about 0.049, and so on.
  /// </summary>
  public void Update()
  {
    if (this.isActiveAndEnabled)
    {
      if (circleFiller != null)
      {
        if (currentCircle != targetCircle)
        {
          currentCircle = Mathf.Lerp(currentCircle, targetCircle, 0.05f);
        }
        circleFiller.fillAmount = currentCircle;
      }
    }
  }

  void ShowGraphCont()
  {
    graphCont.SetActive(true);
  }

  /// <summary>
  /// Set by NeedUpdate so that the next SetData leaves the updating panel in place and returns.
  /// </summary>
  bool isUpdating = false;

  /// <summary>
  /// Swaps every status panel for the updating panel while a command sent to the device is pending.
  /// </summary>
  public void NeedUpdate()
  {
    isUpdating = true;
    panel_updating.SetActive(true);
    panel_initial.SetActive(false);
    panel_working_nographs.SetActive(false);
    if (panel_finished != null) panel_finished.SetActive(false);
    panel_initial.SetActive(false);    
  }

  /// <summary>
  /// Toggles the graph line named by the key and its flag; an unknown key changes nothing but still
  /// refreshes legends and data.
  /// </summary>
  public void ClickedLegend(string leg)
  {
    Debug.Log("clicked leg = " + leg);
    switch (leg)
    {
      case "red":
        if (!redGraph.gameObject.activeInHierarchy)
        {
          redGraph.gameObject.SetActive(true);
          isShowRed = true;
        }
        else
        {
          redGraph.gameObject.SetActive(false);
          isShowRed = false;
        }        
        break;
      case "green":
        if (!greenGraph.gameObject.activeInHierarchy)
        {
          greenGraph.gameObject.SetActive(true);
          isShowGreen = true;
        }
        else
        {
          greenGraph.gameObject.SetActive(false);
          isShowGreen = false;
        }        
        break;
      case "yellow":
        if (!yellowGraph.gameObject.activeInHierarchy)
        {
          yellowGraph.gameObject.SetActive(true);
          isShowYellow = true;
        }
        else
        {
          yellowGraph.gameObject.SetActive(false);
          isShowYellow = false;
        }        
        break;
      case "blue":
        if (!blueGraph.gameObject.activeInHierarchy)
        {
          blueGraph.gameObject.SetActive(true);
          isShowBlue = true;
        }
        else
        {
          blueGraph.gameObject.SetActive(false);
          isShowBlue = false;
        }        
        break;
    }
    UpdateAllLegends();
    UpdateWorkingData();
  }

  /// <summary>
  /// The legend labels map red to legend1, yellow to legend2, blue to legend3 and green to legend4;
  /// hidden lines dim their label to 0.3.
  /// </summary>
  private void UpdateAllLegends()
  {
    if (isShowRed)
    {
      legend1.alpha = 1f;
    }
    else
    {
      legend1.alpha = 0.3f;
    }
    if (isShowGreen)
    {
      legend4.alpha = 1f;
    }
    else
    {
      legend4.alpha = 0.3f;
    }
    if (isShowYellow)
    {
      legend2.alpha = 1f;
    }
    else
    {
      legend2.alpha = 0.3f;
    }
    if (isShowBlue)
    {
      legend3.alpha = 1f;
    }
    else
    {
      legend3.alpha = 0.3f;
    }
  }

  public void ShowDetails()
  {
    ExpandClicked();
  }

  /// <summary>
  /// DetailsDesktop.isRaw is static, so the toggle also changes the mode used by the details view.
  /// </summary>
  public void ClickedRawData()
  {
    DetailsDesktop.isRaw = rawDataToggle.value;
    UpdateWorkingData();
  }

  /// <summary>
  /// Resets the panel for a new appearance: signs hidden, circle at zero, all four graph lines
  /// visible, and the raw toggle matched to the shared raw flag.
  /// </summary>
  internal void Show()
  {

    Debug.Log("::::: Show Selected device desktop");

    if (CoreDesktop.Self.isBluetooth)
    {
      no_cartridge.SetActive(false);
      circleContainer.SetActive(false);
      
    }

    if (firmware_warning != null) firmware_warning.SetActive(false);
    if (termoSign != null) termoSign.SetActive(false);

    currentCircle = 0.0f;
    targetCircle = 0.0f;

    isHiding = false;
    isShowRed = true;
    isShowBlue = true;
    isShowYellow = true;
    isShowGreen = true;
    if (circlePercent!=null)  circlePercent.text = "0%";
    time.text = "";
    redGraph.gameObject.SetActive(true);
    yellowGraph.gameObject.SetActive(true);
    greenGraph.gameObject.SetActive(true);
    blueGraph.gameObject.SetActive(true);
    graphCont.SetActive(true);
    areYouSureButton.SetActive(false);
    CancelInvoke("StopShowingButton");
    rawDataToggle.value = DetailsDesktop.isRaw;

    // Cancels a SetDisable still pending from Hide, so a Show during the fade-out is not undone
    // moments later.
    CancelInvoke("SetDisable");

    if(!myPanel.activeInHierarchy)
      myPanel.SetActive(true);

    myPanel.GetComponent<TweenAlpha>().PlayForward();
    if(legendGrid!=null)
      legendGrid.Reposition();
    // The first Show waits 0.1 s before repositioning; later Shows reposition at once.
    if (isFirstLaunch)
    {
      isFirstLaunch = false;
      Invoke("DelayedRepo", 0.1f);
    }
    else
    {
      grid.Reposition();
      toplevel_grid.Reposition();
    }


  }

  void DelayedRepo()
  {
    toplevel_grid.Reposition();
    grid.Reposition();
  }

  void SetDisable()
  {
    isHiding = false;
    myPanel.SetActive(false);
  }


  public void DisplayFirstScreenWithNoData()
  {
    panel_initial.SetActive(true);
    panel_working_nographs.SetActive(false);
    btnStartNaming.SetActive(true);
    if (circleContainer != null) circleContainer.SetActive(false);
  }

  internal void EnableGestures()
  {
    Debug.Log("::::: Enabling gestures at Selected Device Desktop");
  }



  /// <summary>
  /// With currentTermo set, the device is first set ready; a finished device then waits 0.6 s
  /// before the start-test flow, and any other status starts at once.
  /// </summary>
  public void ClickedStartNewTest()
  {
    if (currentTermo)
    {
      CoreDesktop.Self.SetReady(_el);
      if (_el.deviceStatus.status == LifePad.DeviceStatus.Finished)
      {
        Invoke("InvokedNewTest", 0.6f);
      }
      else
      {
        GetComponent<MainMenuDesktop>().ClickedStartTest();
      }
    }
    else
    {
      GetComponent<MainMenuDesktop>().ClickedStartTest();
    }
  }

  void InvokedNewTest()
  {
    GetComponent<MainMenuDesktop>().ClickedStartTest();
  }




  /// <summary>
  /// Answers GetWarningBT: the three cartridge codes show the cartridge image, W303 shows the
  /// sticker image, other codes keep the current images, and the reason label always shows the
  /// localized code.
  /// </summary>
  public void GotReasonBT(string _warningCode)
  {
    if (_warningCode == "W304" || _warningCode == "W302" || _warningCode == "W301")
    {
      imgDefault.SetActive(false);
      imgCartridge.SetActive(true);
      imgSticker.SetActive(false);
    }

    if (_warningCode == "W303")
    {
      imgDefault.SetActive(false);
      imgCartridge.SetActive(false);
      imgSticker.SetActive(true);
    }


    warningReason.text = Localization.Get(_warningCode);
  }

  void ResetTogglik()
  {
    if (CoreDesktop.Self.isBluetooth)
    {

    }
    else
    {
    }
  }


  /// <summary>
  /// Accepts the warning: wired mode confirms Proceed at the address built from master_uid and
  /// nAddress and does not check the result code; Bluetooth shows the updating panel and sends
  /// confirm value 0.
  /// </summary>
  public void ClickedResetWarning()
  {
    if (btnDropWarning != null) btnDropWarning.SetActive(false);

    isShowingDropWarning = false;

    if (!CoreDesktop.Self.isBluetooth)
    {
      short res;
      LifePad.SAddress addr = new LifePad.SAddress();
      addr.sSerial = _el.master_uid;
      addr.nAddress = _el.nAddress;
      CoreDesktop.Self.LpMultiThread.Confirm(addr, LifePad.ConfirmType.Proceed, out res);
    }
    else
    {
      NeedUpdate();


      CoreDesktop.Self.ConfirmBT(_el.nAddress, 0);

    }
  }

  /// <summary>
  /// Refuses the warning the same way, with Refuse in wired mode and confirm value 1 over
  /// Bluetooth.
  /// </summary>
  public void ClickedDenyWarning()
  {
    if (btnDropWarning != null) btnDropWarning.SetActive(false);
    isShowingDropWarning = false;
    if (!CoreDesktop.Self.isBluetooth)
    {
      short res;
      LifePad.SAddress addr = new LifePad.SAddress();
      addr.sSerial = _el.master_uid;
      addr.nAddress = _el.nAddress;
      CoreDesktop.Self.LpMultiThread.Confirm(addr, LifePad.ConfirmType.Refuse, out res);
    }
    else
    {
      NeedUpdate();

      CoreDesktop.Self.ConfirmBT(_el.nAddress, 1);

      EnableGestures();
    }
  }



  public void HideGraphs()
  {
    if (chartsContainer != null && chartsContainer.activeInHierarchy)
    {
      chartsContainer.SetActive(false);
    }
  }


  /// <summary>
  /// Turns on multi-chart mode, swaps tabs only when needed, and fetches the MultiChartsDesktop
  /// reference the first time.
  /// </summary>
  internal void ShowMulti()
  {
    GetComponent<MultiChartsDesktop>().isMulti = true;
    if (!multiTab.activeInHierarchy)
    {
      singleTab.SetActive(false);
      multiTab.SetActive(true);
    }
    

    

    if (mcharts == null)
    {
      mcharts = GetComponent<MultiChartsDesktop>();
    }
  }

  /// <summary>
  /// Goes back to the single tab; the raw-data mark is restored only when the tab was actually
  /// hidden, in wired mode.
  /// </summary>
  internal void ShowSingle()
  {
    
    GetComponent<MultiChartsDesktop>().isMulti = false;
    if (!singleTab.activeInHierarchy)
    {
      singleTab.SetActive(true);
      if (!CoreDesktop.Self.isBluetooth)
      {
        
        if (DetailsDesktop.isRaw)
        {
          mark.GetComponent<UISprite>().alpha = 1f;
          mark.transform.localScale = new Vector3(1f, 1f, 1f);
        }
        else
        {
          mark.GetComponent<UISprite>().alpha = 0f;
        }
        
      }

      multiTab.SetActive(false);
    }
  }

  /// <summary>
  /// Maps device status to test status; Initialization, Maintenance and FirmwareUpdate become busy,
  /// and any status not listed, such as Warning, falls back to available.
  /// </summary>
  internal CompletedTests.TestStatus TranslateStatus(LifePad.DeviceStatus status)
  {
    CompletedTests.TestStatus res = CompletedTests.TestStatus.available;
    switch (status)
    {
      case LifePad.DeviceStatus.Initialization:
        res = CompletedTests.TestStatus.busy;
        break;
      case LifePad.DeviceStatus.Available:
        res = CompletedTests.TestStatus.available;
        break;
      case LifePad.DeviceStatus.Ready:
        res = CompletedTests.TestStatus.ready;
        break;
      case LifePad.DeviceStatus.InProgress:
        res = CompletedTests.TestStatus.progress_connected;
        break;
      case LifePad.DeviceStatus.Finished:
        res = CompletedTests.TestStatus.completed;
        break;
      case LifePad.DeviceStatus.Error:
        res = CompletedTests.TestStatus.error;
        break;
      case LifePad.DeviceStatus.Maintenance:
        res = CompletedTests.TestStatus.busy;
        break;
      case LifePad.DeviceStatus.FirmwareUpdate:
        res = CompletedTests.TestStatus.busy;
        break;
    }
    return res;
  }

  public void MinigridReposition()
  {
    grid.Reposition();
  }

  /// <summary>
  /// Turns the device's progress into time left, percent text, bar width and circle target, then
  /// hands points to the point handler once more than two exist.
  /// </summary>
  internal void UpdateWorkingData()
  {
    if (_el == null) return;
    if (_el.CurTest == null)
    {
      Debug.Log("::: UpdateWorkingData _el.curTest = null");
      return;
    }

    // Sets the current test in the shared progress store to this element's test.
    MainDataStorage.self.progress.currentTest = _el.CurTest;


    

    // ampTime is in minutes and uPercentComplete in tenths of a percent: ampTime 40 and 375 give
    // 2400 s total, 900 s done and floor(1500 / 60) = 25 minutes left.
    int totalTimeUnix = _el.CurTest.ampTime * 60;

    float totalTimeHookUp = Mathf.FloorToInt((float)totalTimeUnix / 100 * ((float)_el.deviceStatus.uPercentComplete / 10));

    int minLeft = Mathf.FloorToInt((totalTimeUnix - totalTimeHookUp) / 60);
    // Time left never shows less than one minute, even at the end of the run.
    if (minLeft < 1)
    {
      minLeft = 1;
    }
    if (_el.deviceStatus.uCntPoints > 0)
    {
      time.text = "~" + minLeft.ToString() + " " + Localization.Get("min left");



      // These minute counts use the separate "one minute left" text instead of the general form.
      switch (minLeft)
      {
        case 1:
        case 21:
        case 31:
        case 41:
        case 51:
          time.text = "~" + minLeft.ToString() + " " + Localization.Get("one minute left");
          break;
      }



    }
    else
    {
      if(!CoreDesktop.Self.isBluetooth)
        time.text = Localization.Get("Probopodgotovka");
      else
        time.text = "";
    }



    // A finished test shows no time left.
    if (_el.deviceStatus.status == LifePad.DeviceStatus.Finished)
    {
      time.text = "";
    }

    percent.text = (float)_el.deviceStatus.uPercentComplete / 10 + "% " + Localization.Get("completed");
    if(circlePercent != null) 
    circlePercent.text = (float)_el.deviceStatus.uPercentComplete / 10 + "% ";


    if (circleFiller != null)
    {
      // The circle target is the completed fraction, e.g. 375 gives 0.375, which Update then eases
      // toward.
      targetCircle = (float)_el.deviceStatus.uPercentComplete / 1000;
    }


    progress.width = Mathf.FloorToInt(maxProgressbar * (((float)_el.deviceStatus.uPercentComplete / 10) / 100));

    if (_el.deviceStatus.uCntPoints > 2)
    {
      tcontrol.SetTime(_el.deviceStatus.uCntPoints);

      if(CoreDesktop.Self.isBluetooth)
      {
        // In Bluetooth mode a zero point count is taken from the sample as Points.Length / 4, e.g.
        // 120 entries give 30.
        if(_el.cntPoints == 0)
        {
          if(_el.CurTest.sample !=null)
          {
            if (_el.CurTest.sample.Points!=null)
            {
              _el.cntPoints = _el.CurTest.sample.Points.Length / 4;
            }
          }
          else
          {
            Debug.Log(":::deb 5 UWD _el.curTest.sample = null");
          }

        }
      
      }


      HandlePoints(_el);
    }
    else
    {
      // With two or fewer points there is nothing to draw, so the graph panel is hidden.
      if (graph_panel.activeInHierarchy)
      {        
        graph_panel.SetActive(false);
      }
    }

  }

  void HandlePoints(GadgetElement el)
  {
    pointHandler.HandlePoints(this, el);



  }

  internal void HideUpdatingSign()
  {
    if (globalUpdateSign.activeInHierarchy)
    {
      globalUpdateSign.SetActive(false);
    }
  }

  /// <summary>
  /// Empties all four graph lines with null data and zero range, hides the threshold line, and
  /// finalizes each line at zero.
  /// </summary>
  public void ClearGraphs()
  {
    redGraph.SetData(null, 0, 0, false, false);
    yellowGraph.SetData(null, 0, 0, false, false);
    blueGraph.SetData(null, 0, 0, false, false);
    greenGraph.SetData(null, 0, 0, false, false);

    if(treshholdGraph != null)
    {
      treshholdGraph.gameObject.SetActive(false);
    }

    redGraph.FinalizeData(0);
    yellowGraph.FinalizeData(0);
    blueGraph.FinalizeData(0);
    greenGraph.FinalizeData(0);
  }

  /// <summary>
  /// Shows the abort confirmation, restarts its width tween, and hides it again after 4 s unless
  /// Hide or Show cancels the timeout.
  /// </summary>
  public void ClickedAbortTest()
  {
    areYouSureButton.SetActive(true);
    areYouSureButton.GetComponent<TweenWidth>().PlayForward();
    areYouSureButton.GetComponent<TweenWidth>().ResetToBeginning();
    Invoke("StopShowingButton", 4f);
  }

  /// <summary>
  /// Hides the confirmation and replays the abort button's width tween from its start.
  /// </summary>
  public void StopShowingButton()
  {
    areYouSureButton.SetActive(false);
    AbortButton.GetComponent<TweenWidth>().PlayForward();
    AbortButton.GetComponent<TweenWidth>().ResetToBeginning();
  }


  public void HideDebugGraphs()
  {

    if(chartsContainer!=null  && chartsContainer.activeInHierarchy)
    {
      chartsContainer.SetActive(false);
    }
  }

  /// <summary>
  /// Gives " - N" for channel v, where N is the minute component of its threshold time, e.g. minute
  /// 23 gives " - 23"; a missing test, sample or time, or minute 0, gives an empty string.
  /// </summary>
  string GetMinuteString(CompletedTests myTest, int v)
  {
    if (myTest == null) return "";
    if (myTest.sample == null) return "";
    if (!myTest.sample.ThresholdTimes[v].HasValue) return "";
    if (myTest.sample.ThresholdTimes[v].Value.Minute == 0) return "";
    return  " - "+ myTest.sample.ThresholdTimes[v].Value.Minute.ToString() ;
  }

  internal bool isWhatsNext = false;
  /// <summary>
  /// Fills the legend texts, appending threshold minutes in Bluetooth mode, then toggles the chart
  /// container; it opens only when details, options and the extended menu are closed and one device
  /// is selected.
  /// </summary>
  public void ClickedShowCharts()
  {
    if (chartsContainer != null)
    {
      newLegends.SetupLegends(_el, false);
      SelectedDeviceHelpers.SetTypeNameLabel(_el.CurTest.type1, legend1);
      SelectedDeviceHelpers.SetTypeNameLabel(_el.CurTest.type2, legend2);
      SelectedDeviceHelpers.SetTypeNameLabel(_el.CurTest.type3, legend3);
      SelectedDeviceHelpers.SetTypeNameLabel(_el.CurTest.type4, legend4);

      if(CoreDesktop.Self.isBluetooth)
      {
        legend1.text += GetMinuteString(_el.CurTest ,0);
        legend2.text += GetMinuteString(_el.CurTest ,1);
        legend3.text += GetMinuteString(_el.CurTest ,2);
        legend4.text += GetMinuteString(_el.CurTest, 3);
      }



      // Fewer than three points or no sample shows the no-points label instead of the time
      // control, y-axis label and graph.
      if (LabelNoPointsReceivedProgress != null)
      {
        if (_el.cntPoints > 2 && _el.CurTest.sample != null)
        {
          tcontrol.gameObject.SetActive(true);
          ymax.gameObject.SetActive(true);
          LabelNoPointsReceivedProgress.SetActive(false);
          contGraphToHide.SetActive(true);
        }
        else
        {
          tcontrol.gameObject.SetActive(false);
          ymax.gameObject.SetActive(false);
          LabelNoPointsReceivedProgress.SetActive(true);
          contGraphToHide.SetActive(false);
        }
      }


      if (chartsContainer.activeInHierarchy)
      {
        chartsContainer.SetActive(false);
      }
      else
      {
        if (GetComponent<DetailsDesktop>().mainPanel.gameObject.activeInHierarchy
          || GetComponent<CoreDesktop>().optionsScreen.activeInHierarchy
          || (!GetComponent<MainMenuDesktop>().isBasicMenu)
          || (ClusterSelectorTool.self.GetCurrentSingleSelected() == null))
        {
        }
        else
        {

          // Points are collected from the selected device first, and the data is refreshed now and
          // again after 2 s so points that arrive late are drawn.
          ClusterSelectorTool.self.GetCurrentSingleSelected().CollectPoints();
          chartsContainer.SetActive(true);
          UpdateWorkingData();
          Invoke("UpdateWorkingData", 2f);
        }
      }



      
    }

    // When the details view is open, the same click also toggles its own chart container.
    if (GetComponent<DetailsDesktop>().chartsContainer != null &&
      GetComponent<DetailsDesktop>().mainPanel.gameObject.activeInHierarchy
      )
    {
      if (GetComponent<DetailsDesktop>().chartsContainer.activeInHierarchy)
      {
        GetComponent<DetailsDesktop>().chartsContainer.SetActive(false);
      }
      else
      {
        GetComponent<DetailsDesktop>().chartsContainer.SetActive(true);
      }

    }

  }

  /// <summary>
  /// Opens the what's-next screen and sets the flag that sends swipes to it until it is closed.
  /// </summary>
  public void ClickedWhatNext()
  {
    Debug.Log("Display what's next");
    GetComponent<WhatNextDesktop>().Show();
    GetComponent<SelectedDeviceDesktop>().HideDebugGraphs();
    isWhatsNext = true;
  }

  /// <summary>
  /// Handles swipes only while the panel is visible; the what's-next flag is dropped once that
  /// screen has closed, and detection is turned off for every swipe that gets this far.
  /// </summary>
  public void SwipeDetector_OnSwipe(SwipeData data)
  {
    if (!myPanel.activeInHierarchy) return;
    if (isWhatsNext)
    {
      if (!GetComponent<WhatNextDesktop>().myPanel.activeInHierarchy)
      {
        isWhatsNext = false;
      }
    }
    SwipeDetector.canDetect = false;
    
    
    
    // In what's-next mode, left and right swipes page forward and back, and a down or
    // all-direction swipe closes it.
    if (isWhatsNext)
    {
      Debug.Log("isWhatsNext = true!");
      if (data.Direction == SwipeDirection.Left)
      {
        GetComponent<WhatNextDesktop>().ClickedNext();
      }
      if (data.Direction == SwipeDirection.Right)
      {
        GetComponent<WhatNextDesktop>().ClickedBack();
      }

      if (data.Direction == SwipeDirection.All || data.Direction == SwipeDirection.Down)
      {
        isWhatsNext = false;
        GetComponent<WhatNextDesktop>().ClickedClose();
      }

      
    }
    else
    {
      // Outside single-device mobile mode, left and right swipes scroll to the next or previous
      // device and replay the panel fade; down or all-direction swipes deselect the device.
      if (!CoreDesktop.Self.isSingleMobile)
      {
        if (data.Direction == SwipeDirection.Left)
        {
          MobileScrollHelper.self.MobileClickedScrollRight();
          singlePanel.PlayForward();
          singlePanel.ResetToBeginning();
        }
        if (data.Direction == SwipeDirection.Right)
        {
          MobileScrollHelper.self.MobileClickedScrollLeft();
          singlePanel.PlayForward();
          singlePanel.ResetToBeginning();
        }
      }
      if (data.Direction == SwipeDirection.All || data.Direction == SwipeDirection.Down)
      {
        isWhatsNext = false;
        MobileScrollHelper.self.MobileClickedDeselect();
      }
    }

  }
}
