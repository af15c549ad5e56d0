/*
 * Exercises the selected-device screen end to end. Each test writes unit descriptions as a JSON
 * array to a temp file and builds the scene from it with Host.Build. It then feeds text commands
 * (clicks, swipes, toggles, waits and device updates) through Host.Command, and checks widget
 * state on the SelectedDeviceDesktop and the other parts found on Host.root. Console output is
 * captured into a StringWriter so that commands sent to units can be checked as printed text.
 * Parallel runs are disabled for the assembly because Console.SetOut, Host.root, CoreDesktop.Self
 * and DetailsDesktop.isRaw are process-wide state.
 */
using System;
using System.IO;
using System.Linq;
using LifePad;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The selected-device screen, run through the host example's scene.</summary>
public class ScreenTests
{
  /// <summary>
  /// Screen under test; it is fetched again after each build because every Host.Build makes a new
  /// root.
  /// </summary>
  SelectedDeviceDesktop sdd;
  /// <summary>
  /// Captures console output; assertions look in it for lines such as "unit U1: SetReady".
  /// </summary>
  StringWriter printed;

  /// <summary>
  /// statusMore goes inside the status object after the battery charge, and unitMore goes after
  /// info at unit level, so either can add fields or repeat a default key. Tests that repeat one,
  /// such as uPercentBatteryCharge, assayStatus or info, expect the later value to take effect.
  /// </summary>
  static string Unit(int n, string status, string statusMore = "", string unitMore = "")
  {
    return "{\"uid\":\"U" + n + "\",\"master\":\"M\",\"address\":" + n + ",\"manuf\":\"MF" + n + "\",\"btId\":\"B" + n
      + "\",\"btName\":\"N" + n + "\",\"firmware\":120,\"info\":{\"ID\":\"C" + n + "\",\"TimeUTC\":-60,\"QrCode\":\"30;40;IC;FluA;None;None\"}"
      + unitMore + ",\"status\":{\"status\":\"" + status + "\",\"assayStatus\":\"Injected\",\"uPercentBatteryCharge\":80" + statusMore + "}}";
  }

  /// <summary>n points a channel; channel c at point i reads 100 + 10c + (c + 1)i².</summary>
  static string Sample(int n, string more = "")
  {
    // k runs over n*4 values in point-major order: k % 4 is the channel and k / 4 the point. For n
    // = 3, channel 0 reads 100, 101, 104 and channel 3 reads 130, 134, 146, so the raw range is
    // 100..146. After subtracting each channel's first point, the largest value is 16.
    return ",\"sample\":{\"Points\":[" + string.Join(",", Enumerable.Range(0, n * 4).Select(k => 100 + 10 * (k % 4) + (k % 4 + 1) * (k / 4) * (k / 4)))
      + "]" + more + "}";
  }

  static string Units(params string[] units)
  {
    // The returned path is what Host.Build and the "device" command take.
    string path = Path.GetTempFileName();
    File.WriteAllText(path, "[" + string.Join(",", units) + "]");
    return path;
  }

  /// <summary>
  /// Resets DetailsDesktop.isRaw because the raw-data test leaves it true and it outlives each
  /// build. The new StringWriter keeps earlier output out of Contains checks, including when a test
  /// calls Start a second time.
  /// </summary>
  void Start(bool bluetooth, params string[] units)
  {
    printed = new StringWriter();
    Console.SetOut(printed);
    DetailsDesktop.isRaw = false;
    Host.Build(Units(units), bluetooth, false, 16f / 9f);
    sdd = Host.root.GetComponent<SelectedDeviceDesktop>();
  }

  void Run(params string[] commands)
  {
    foreach (string command in commands) Host.Command(command, printed);
  }

  /// <summary>
  /// Looks components up on the scene root, where these tests expect every screen part to live.
  /// </summary>
  T Part<T>()
  {
    return Host.root.GetComponent<T>();
  }

  /// <summary>
  /// The graph's x offset depends on the aspect ratio, and narrower screens push it further right:
  /// 2.0 gives 336, while 1.5 gives 435.
  /// </summary>
  [Theory]
  [InlineData(2.0f, 336f)]
  [InlineData(1.6f, 404f)]
  [InlineData(1.5f, 435f)]
  public void StartPlacesTheGraphByScreenShapeAndShowsTheFirstUnit(float aspect, float x)
  {
    Host.Build(Units(Unit(1, "Ready"), Unit(2, "Error")), false, false, aspect);
    sdd = Host.root.GetComponent<SelectedDeviceDesktop>();
    Assert.Equal(x, sdd.graphToMove.transform.localPosition.x);
    Assert.True(sdd.myPanel.activeSelf);
    Assert.Equal("Status: Ready", sdd.header_label.text);
  }

  /// <summary>
  /// shown names a public GameObject field of the screen and is read by reflection, so each row can
  /// check a different button; null skips the check. "42" is no named status and reads as warming
  /// up, while Initialization, Maintenance and FirmwareUpdate all read as busy with an empty assay
  /// line.
  /// </summary>
  [Theory]
  [InlineData("Initialization", "Status: Busy", "", null)]
  [InlineData("Available", "Status: Available", "Assay ID: Not set", "btnStartNaming")]
  [InlineData("Ready", "Status: Ready", "Assay ID: C1", "btnLaunchTest")]
  [InlineData("InProgress", "Status: In progress", "Assay ID: C1", "panel_working_nographs")]
  [InlineData("Finished", "Status: Completed", "Assay ID: C1", "panel_finished")]
  [InlineData("Warning", "Status: Warning\nLoading...", "Assay ID: C1", "btnDropWarning")]
  [InlineData("Error", "Status: Error\nE0 (E:0)", "Assay ID: C1", "btnError")]
  [InlineData("Maintenance", "Status: Busy", "", null)]
  [InlineData("FirmwareUpdate", "Status: Busy", "", null)]
  [InlineData("42", "Status: Warming up", "", null)]
  public void StatusSetsHeaderAssayDeviceAndButtons(string status, string header, string assay, string shown)
  {
    Start(false, Unit(1, status));
    Assert.Equal(header, sdd.header_label.text);
    Assert.Equal(assay, sdd.assay_id_label.text);
    Assert.Equal("Device ID: MF1", sdd.device_uid_label.text);
    Assert.False(sdd.no_cartridge.activeSelf);
    if (shown != null) Assert.True(((UnityEngine.GameObject)typeof(SelectedDeviceDesktop).GetField(shown).GetValue(sdd)).activeSelf);
  }

  /// <summary>
  /// Unit 1 repeats info with an empty ID, so over Bluetooth the naming button replaces launch and
  /// the header gains an ID line taken from btId B1. The debug line starts with the stub's
  /// Application.version, then manuf and firmware. Unit 2 reports three points and four channel
  /// states; one wait after the swipe brings its result counts to (2, 1, 0, 0).
  /// </summary>
  [Fact]
  public void StatusOverBluetoothOffersNamingShowsModelAndDebugLinesAndResults()
  {
    Start(true, Unit(1, "Ready", "", ",\"info\":{\"ID\":\"\"}"),
      Unit(2, "Finished", ",\"uCntPoints\":3", Sample(3, ",\"States\":[\"Positive\",\"Negative\",\"Undefined\",\"Undefined\"]")));
    Assert.True(sdd.btnStartNaming.activeSelf);
    Assert.False(sdd.btnLaunchTest.activeSelf);
    Assert.Equal("ID: B1\nStatus: Ready", sdd.header_label.text);
    Assert.Equal("1.0 MF1 120 t0000", sdd.debugVersionDeviceFirmware.text);
    Run("swipe left", "wait 1");
    CompletedTests test = CoreDesktop.Self.gadgets[1].CurTest;
    Assert.Equal((2, 1, 0, 0), (test.res1, test.res2, test.res3, test.res4));
  }

  /// <summary>
  /// Bar height is ten times the charge, so 45 gives 450. The colour strings are the stub
  /// Color.ToString output. At 15% the red label takes the place of no_cartridge.
  /// </summary>
  [Theory]
  [InlineData(80, "RGBA(0, 1, 0, 1)", false)]
  [InlineData(45, "RGBA(1, 0.92, 0.016, 1)", false)]
  [InlineData(15, "RGBA(1, 0, 0, 1)", true)]
  public void BatterySetsBarHeightColourAndRedLabel(int charge, string colour, bool red)
  {
    Start(false, Unit(1, "Available", ",\"assayStatus\":\"NoCartridge\",\"uPercentBatteryCharge\":" + charge));
    Assert.Equal(charge * 10, sdd.battery.height);
    Assert.Equal(colour, sdd.batteryBorder.color.ToString());
    Assert.Equal(charge + "%", sdd.battery_percent_label.text);
    Assert.Equal(red, sdd.red_label.activeSelf);
    Assert.Equal(!red, sdd.no_cartridge.activeSelf);
  }

  /// <summary>
  /// Over Bluetooth the charge shows on the main menu instead, and closing the screen with a swipe
  /// down sets that label back to 100%.
  /// </summary>
  [Fact]
  public void BatteryOverBluetoothGoesToTheMainMenuAndBackTo100OnHide()
  {
    Start(true, Unit(1, "Ready", ",\"uPercentBatteryCharge\":35"));
    Assert.Equal("35%", Part<MainMenuDesktop>().batteryLabel.text);
    Run("swipe down");
    Assert.Equal("100%", Part<MainMenuDesktop>().batteryLabel.text);
  }

  /// <summary>
  /// The rows sit in a UIGrid with 40-unit cells, so a row's y is -40 times the number of active
  /// rows above it. With no_cartridge first, firmware_warning lands at -40. Once no_cartridge hides
  /// and the thermostat sign shows, the firmware row moves to 0 and termoSign to -40. The waits
  /// give the screen frames to reposition.
  /// </summary>
  [Fact]
  public void WiredWarningRowsFollowTheUnitAndTheSmallGridFollowsThem()
  {
    Start(false, Unit(1, "Ready", ",\"assayStatus\":\"NoCartridge\"", ",\"firmware\":100"));
    Run("wait 0.2");
    Assert.True(sdd.no_cartridge.activeSelf);
    Assert.True(sdd.firmware_warning.activeSelf);
    Assert.False(sdd.termoSign.activeSelf);
    Assert.Equal(-40, sdd.firmware_warning.transform.localPosition.y);
    Run("device " + Units(Unit(1, "Finished", ",\"assayStatus\":\"NoCartridge\",\"Flags\":\"Thermostat\"", ",\"firmware\":100")), "wait 1.2");
    Assert.False(sdd.no_cartridge.activeSelf);
    Assert.True(sdd.termoSign.activeSelf);
    Assert.Equal(0, sdd.firmware_warning.transform.localPosition.y);
    Assert.Equal(-40, sdd.termoSign.transform.localPosition.y);
  }

  /// <summary>
  /// The pattern accepts either of two readings, so frame timing cannot fail the check. Once the
  /// unit reports no points, the clock shows 00:00.
  /// </summary>
  [Fact]
  public void ClockCountsFromTheTestStartOnceThereArePoints()
  {
    Start(false, Unit(1, "InProgress", ",\"uCntPoints\":3", Sample(3)));
    Run("wait 1");
    Assert.Matches("01:0[01]", sdd.timerLabel.text);
    Run("device " + Units(Unit(1, "InProgress")), "wait 2");
    Assert.Equal("00:00", sdd.timerLabel.text);
  }

  /// <summary>
  /// uPercentComplete is in tenths, so 250 reads as 25% and the bar is 125 wide. The circle fill
  /// moves toward 0.25 over frames instead of jumping: after 0.2 s it is only part way, and five
  /// seconds later it is larger but not past a quarter.
  /// </summary>
  [Fact]
  public void ProgressShowsMinutesLeftPercentBarAndEasesTheCircle()
  {
    Start(false, Unit(1, "InProgress", ",\"uCntPoints\":3,\"uPercentComplete\":250", Sample(3)));
    Assert.Equal("~30 min left", sdd.time.text);
    Assert.Equal("25% completed", sdd.percent.text);
    Assert.Equal(125, sdd.progress.width);
    Run("wait 0.2");
    float fill = sdd.circleFiller.fillAmount;
    Assert.InRange(fill, 0.01f, 0.2f);
    Run("wait 5");
    Assert.InRange(sdd.circleFiller.fillAmount, fill + 0.01f, 0.25f);
  }

  /// <summary>
  /// 1000 tenths still show one minute rather than zero, a count of one uses "minute", and with no
  /// points yet the line reads "Sample preparation" whatever the percentage.
  /// </summary>
  [Theory]
  [InlineData(475, 3, "~21 minute left")]
  [InlineData(1000, 3, "~1 minute left")]
  [InlineData(250, 0, "Sample preparation")]
  public void MinutesLeftNeverGoUnderOneAndUseTheSingularForOnes(int tenths, int points, string text)
  {
    Start(false, Unit(1, "InProgress", ",\"uCntPoints\":" + points + ",\"uPercentComplete\":" + tenths, Sample(3)));
    Assert.Equal(text, sdd.time.text);
  }

  /// <summary>
  /// Points sit 300 apart on x. Curves use each channel's change since its first point, so channel
  /// 3's 130, 134, 146 becomes 0, 4, 16, giving ymin 0 and ymax 16. With only two points the graph
  /// panel hides.
  /// </summary>
  [Fact]
  public void CurvesAreBaselineCorrectedAndHiddenWithTwoPointsOrFewer()
  {
    Start(false, Unit(1, "InProgress", ",\"uCntPoints\":3", Sample(3)));
    Assert.True(sdd.graph_panel.activeSelf);
    Assert.Equal(new[] { 0f, 300f, 600f }, sdd.yellowGraph.linePoints.Select(p => p.x));
    Assert.Equal(new[] { 0f, 37.5f, 150f }, sdd.yellowGraph.linePoints.Select(p => p.y));
    Assert.Equal(("0", "16"), (sdd.ymin.text, sdd.ymax.text));
    Assert.Equal(562.5f, sdd.treshholdGraph.linePoints[0].y);
    Assert.Equal("2", sdd.tcontrol.labels[3].text);
    Run("device " + Units(Unit(1, "InProgress", ",\"uCntPoints\":2", Sample(2))), "wait 1");
    Assert.False(sdd.graph_panel.activeSelf);
  }

  /// <summary>
  /// Hiding green drops ymax from 16 to 12, so green is the channel whose corrected peak is 16, and
  /// the range covers only visible curves. Its legend dims to 0.3 and returns to 1 on the second
  /// click.
  /// </summary>
  [Fact]
  public void LegendTogglesHideTheCurveDimTheLegendAndLeaveItOutOfTheRange()
  {
    Start(false, Unit(1, "InProgress", ",\"uCntPoints\":3", Sample(3)));
    Run("click ClickedLegend green");
    Assert.False(sdd.greenGraph.gameObject.activeSelf);
    Assert.Equal(0.3f, sdd.legend4.alpha);
    Assert.Equal("12", sdd.ymax.text);
    Run("click ClickedLegend green");
    Assert.True(sdd.greenGraph.gameObject.activeSelf);
    Assert.Equal(1f, sdd.legend4.alpha);
    Assert.Equal("16", sdd.ymax.text);
  }

  /// <summary>
  /// Raw curves skip the baseline step, so the range spans channel 0's first reading of 100 up to
  /// channel 3's last reading of 146.
  /// </summary>
  [Fact]
  public void RawDataToggleDrawsRawCurvesAndSharesTheChoiceWithDetails()
  {
    Start(false, Unit(1, "InProgress", ",\"uCntPoints\":3", Sample(3)));
    Run("toggle rawDataToggle ClickedRawData");
    Assert.True(DetailsDesktop.isRaw);
    Assert.Equal(("100", "146"), (sdd.ymin.text, sdd.ymax.text));
  }

  /// <summary>
  /// With a threshold time for the first channel, its legend gains a number, and legend 3 is
  /// hidden. Opening details closes the overlay, and a further ClickedShowCharts leaves both
  /// overlays shut. The second build, a Ready unit without points, shows the no-points label
  /// instead.
  /// </summary>
  [Fact]
  public void ChartsOverlayNamesLegendsAndOpensOnlyWhenNothingElseIsOpen()
  {
    Start(true, Unit(1, "InProgress", ",\"uCntPoints\":3", Sample(3, ",\"ThresholdTimes\":[\"2026-01-01T00:12:00\",null,null,null]")));
    Run("click ClickedShowCharts");
    Assert.True(sdd.chartsContainer.activeSelf);
    Assert.Equal("Internal control - 12", sdd.legend1.text);
    Assert.Equal("Influenza A", sdd.legend2.text);
    Assert.False(sdd.newLegends.legends[2].gameObject.activeSelf);
    Assert.False(sdd.LabelNoPointsReceivedProgress.activeSelf);
    Run("click ClickedShowCharts", "click ShowDetails", "click ClickedShowCharts");
    Assert.False(sdd.chartsContainer.activeSelf);
    Assert.False(Part<DetailsDesktop>().chartsContainer.activeSelf);

    Start(false, Unit(1, "Ready"));
    Run("click ClickedShowCharts");
    Assert.True(sdd.LabelNoPointsReceivedProgress.activeSelf);
  }

  /// <summary>
  /// After switching back to the single tab, the mark sprite ends fully transparent while raw data
  /// is off.
  /// </summary>
  [Fact]
  public void TabsSwitchSingleAndMultiAndKeepTheRawMarkInStep()
  {
    Start(false, Unit(1, "Ready"));
    Run("click ClickedMultiTab");
    Assert.True(sdd.multiTab.activeSelf);
    Assert.True(Part<MultiChartsDesktop>().isMulti);
    Run("click ClickedSingleTab");
    Assert.True(sdd.singleTab.activeSelf);
    Assert.False(sdd.multiTab.activeSelf);
    Assert.Equal(0f, sdd.mark.GetComponent<UISprite>().alpha);
  }

  /// <summary>
  /// Unit 1 carries a warning code and shows its reason at once; unit 2 has none and shows
  /// Loading.... Each answer needs a wait for the next update before the header changes: reset
  /// leads to In progress, and deny leads to an aborted error.
  /// </summary>
  [Fact]
  public void WiredWarningShowsTheReasonAndTheAnswersReachTheUnit()
  {
    Start(false, Unit(1, "Warning", "", ",\"warning\":772"), Unit(2, "Warning"));
    Assert.Equal("Status: Warning\nThe cartridge lid is open", sdd.header_label.text);
    Run("click ClickedResetWarning", "wait 1");
    Assert.Equal("Status: In progress", sdd.header_label.text);
    Run("swipe left");
    Assert.Equal("Status: Warning\nLoading...", sdd.header_label.text);
    Run("click ClickedDenyWarning", "wait 1");
    Assert.Equal("Status: Error\nThe test was aborted", sdd.header_label.text);
  }

  /// <summary>
  /// Over Bluetooth the reason arrives later: the screen first reads Loading... with the default
  /// image, and after 1.5 s the reason and the sticker image appear. GotReasonBT swaps the image by
  /// code. After the answer is printed, the updating panel stays for one more wait before the
  /// header returns.
  /// </summary>
  [Fact]
  public void BluetoothWarningAsksOnceShowsImagesByCodeAndWaitsOneRefreshAfterTheAnswer()
  {
    Start(true, Unit(1, "Warning", "", ",\"warning\":771"));
    Assert.Equal("Loading...", sdd.warningReason.text);
    Assert.True(sdd.imgDefault.activeSelf);
    Run("wait 1.5");
    Assert.Equal("The sticker on the cartridge cannot be read", sdd.warningReason.text);
    Assert.True(sdd.imgSticker.activeSelf);
    Assert.False(sdd.imgDefault.activeSelf);
    sdd.GotReasonBT("W301");
    Assert.True(sdd.imgCartridge.activeSelf);
    Assert.False(sdd.imgSticker.activeSelf);
    Run("click ClickedResetWarning", "wait 1");
    Assert.Contains("unit U1: Confirm Proceed", printed.ToString());
    Assert.True(sdd.panel_updating.activeSelf);
    Run("wait 1");
    Assert.False(sdd.panel_updating.activeSelf);
    Assert.Equal("\nStatus: In progress", sdd.header_label.text);
  }

  /// <summary>
  /// A wired unit shows the error name and code straight away. Over Bluetooth the error line
  /// appears when a watched unit moves into Error; a unit already in Error at startup is sent
  /// ResetErrors and reads Available.
  /// </summary>
  [Fact]
  public void ErrorShowsTagAndCodeWiredAndOverBluetoothOnlyWhenItJustHappened()
  {
    string error = Units(Unit(1, "Error", ",\"uLastError\":257"));
    Start(false, Unit(1, "Error", ",\"uLastError\":257"));
    Assert.Equal("Status: Error\nHeater fault (E:101)", sdd.header_label.text);

    Start(true, Unit(1, "InProgress"));
    Run("device " + error, "wait 1");
    Assert.Equal("\nStatus: Error\nHeater fault", sdd.header_label.text);
    Assert.True(sdd.btnError.activeSelf);

    Start(true, Unit(1, "Error", ",\"uLastError\":257"));
    Assert.Equal("\nStatus: Available", sdd.header_label.text);
    Assert.Contains("unit U1: ResetErrors", printed.ToString());
  }

  /// <summary>
  /// The width bounds exclude both ends, so the check passes only while the button is still
  /// growing; four seconds later it is gone.
  /// </summary>
  [Fact]
  public void AbortConfirmationGrowsInAndGoesAfterFourSeconds()
  {
    Start(false, Unit(1, "InProgress", ",\"uCntPoints\":3", Sample(3)));
    Run("click ClickedAbortTest", "wait 0.1");
    Assert.True(sdd.areYouSureButton.activeSelf);
    Assert.InRange(sdd.areYouSureButton.GetComponent<UISprite>().width, 1, 199);
    Run("wait 4");
    Assert.False(sdd.areYouSureButton.activeSelf);
  }

  /// <summary>
  /// Details hold the very same CurTest object, carrying the unit's last error and in-progress
  /// status. After Back the panel closes within 0.2 s, but the graph returns only after another 0.2
  /// s.
  /// </summary>
  [Fact]
  public void DetailsOfTheRunningTestCarryItsErrorAndStatusAndBackRestoresTheGraph()
  {
    Start(false, Unit(1, "InProgress", ",\"uCntPoints\":3,\"uLastError\":5", Sample(3)));
    Run("click ShowDetails");
    DetailsDesktop details = Part<DetailsDesktop>();
    Assert.Same(CoreDesktop.Self.gadgets[0].CurTest, details.test);
    Assert.Equal((5, CompletedTests.TestStatus.in_progress), (details.test.errorCode, details.test.status));
    Assert.Equal("C1", details.cartridgeLabel.text);
    Assert.False(sdd.graphCont.activeSelf);
    Run("click DetailsDesktop.ClickedBack", "wait 0.2");
    Assert.False(details.mainPanel.activeSelf);
    Assert.False(sdd.graphCont.activeSelf);
    Run("wait 0.2");
    Assert.True(sdd.graphCont.activeSelf);
  }

  /// <summary>
  /// For a unit that is not running, details get a copy filled from the stored info. The first two
  /// QrCode fields become treshhold and ampTime, and the names map to types and sample channels.
  /// The unit's own CurTest keeps no barcode and a None channel.
  /// </summary>
  [Fact]
  public void DetailsOfTheKeptTestAreACopyWithTheStoredInfoAndItsCode()
  {
    Start(false, Unit(1, "Available", ",\"uCntPoints\":3",
      Sample(3) + ",\"info\":{\"ID\":\"OLD-7\",\"TimeUTC\":1700000000,\"QrCode\":\"25;35;FluB;RSV;IC;None\"}"));
    Run("click ExpandOldClicked");
    CompletedTests copy = Part<DetailsDesktop>().test;
    CompletedTests own = CoreDesktop.Self.gadgets[0].CurTest;
    Assert.NotSame(own, copy);
    Assert.Equal((25f, 35, AnalizType.FluB, AnalizType.IC), (copy.treshhold, copy.ampTime, copy.type1, copy.type3));
    Assert.Equal((1700000000, "OLD-7", "OLD-7"), (copy.timeDateUnix, copy.cartridgeID, copy.sample.Barcode));
    Assert.Equal(SampleParam.RSV, copy.sample.Channels[1]);
    Assert.Equal((null, SampleParam.None), (own.sample.Barcode, own.sample.Channels[1]));
  }

  /// <summary>
  /// A Finished thermostat unit is sent SetReady first, and the start panel opens only after a
  /// wait; a Ready unit opens it at once.
  /// </summary>
  [Fact]
  public void StartingANewTestSetsAThermostatUnitReadyFirstAndWaitsAfterAFinishedOne()
  {
    Start(false, Unit(1, "Finished", ",\"Flags\":\"Thermostat\""));
    Run("click ClickedStartNewTest");
    Assert.Contains("unit U1: SetReady", printed.ToString());
    Assert.False(Part<MainMenuDesktop>().startTestPanel.activeSelf);
    Run("wait 0.7");
    Assert.True(Part<MainMenuDesktop>().startTestPanel.activeSelf);

    Start(false, Unit(1, "Ready"));
    Run("click ClickedStartNewTest");
    Assert.True(Part<MainMenuDesktop>().startTestPanel.activeSelf);
  }

  /// <summary>
  /// Swipes page through What's next. A swipe down closes it, reopens the device screen and keeps
  /// the first unit selected.
  /// </summary>
  [Fact]
  public void WhatsNextPagesFollowSwipesAndDownCloses()
  {
    Start(false, Unit(1, "Ready"), Unit(2, "Ready"));
    WhatNextDesktop whatNext = Part<WhatNextDesktop>();
    Run("click ClickedWhatNext");
    Assert.True(whatNext.pages[0].activeSelf);
    Run("swipe left");
    Assert.True(whatNext.pages[1].activeSelf);
    Run("swipe right");
    Assert.True(whatNext.pages[0].activeSelf);
    Run("swipe down");
    Assert.False(whatNext.myPanel.activeSelf);
    Assert.True(sdd.myPanel.activeSelf);
    Assert.Same(CoreDesktop.Self.gadgets[0], ClusterSelectorTool.self.GetCurrentSingleSelected());
  }

  /// <summary>
  /// A swipe down fades the panel for about half a second before it deactivates. Swipes do nothing
  /// while it is closed, and clicking a unit reopens it on that unit. The second build uses
  /// Bluetooth and a true third flag; there, swipe left then down leaves the first unit shown and
  /// the panel open.
  /// </summary>
  [Fact]
  public void SwipesMoveBetweenUnitsAndDownClosesTheScreen()
  {
    Start(false, Unit(1, "Ready"), Unit(2, "Available"));
    Run("swipe left", "wait 1");
    Assert.Equal("Status: Available", sdd.header_label.text);
    Run("swipe right");
    Assert.Equal("Status: Ready", sdd.header_label.text);
    Run("swipe down", "wait 0.3");
    Assert.True(sdd.myPanel.GetComponent<UIWidget>().alpha < 1);
    Run("wait 0.2");
    Assert.False(sdd.myPanel.activeSelf);
    Run("swipe left");
    Assert.False(sdd.myPanel.activeSelf);
    Run("click ClickedUnit U2");
    Assert.True(sdd.myPanel.activeSelf);
    Assert.Equal("Status: Available", sdd.header_label.text);

    Host.Build(Units(Unit(1, "Ready"), Unit(2, "Available")), true, true, 1.5f);
    sdd = Host.root.GetComponent<SelectedDeviceDesktop>();
    Run("swipe left", "swipe down", "wait 1");
    Assert.Equal("ID: B1\nStatus: Ready", sdd.header_label.text);
    Assert.True(sdd.myPanel.activeSelf);
  }

  /// <summary>
  /// globalUpdateSign is private, hence NonPublic in the lookup. TranslateStatus maps InProgress to
  /// progress_connected, Maintenance to busy, and an unnamed value such as 42 to available.
  /// </summary>
  [Fact]
  public void CallsForOtherScreensClearHideAndMapStatuses()
  {
    Start(false, Unit(1, "InProgress", ",\"uCntPoints\":3", Sample(3)));
    Assert.False(((UnityEngine.GameObject)typeof(SelectedDeviceDesktop).GetField("globalUpdateSign",
      System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(sdd)).activeSelf);
    sdd.ClearGraphs();
    Assert.Empty(sdd.redGraph.linePoints);
    Assert.False(sdd.treshholdGraph.gameObject.activeSelf);
    Run("click ClickedShowCharts", "click HideGraphs");
    Assert.False(sdd.chartsContainer.activeSelf);
    sdd.NeedUpdate();
    Assert.True(sdd.panel_updating.activeSelf);
    Assert.False(sdd.panel_initial.activeSelf);
    sdd.DisplayFirstScreenWithNoData();
    Assert.True(sdd.panel_initial.activeSelf);
    Assert.True(sdd.btnStartNaming.activeSelf);
    Assert.Equal(CompletedTests.TestStatus.progress_connected, sdd.TranslateStatus(DeviceStatus.InProgress));
    Assert.Equal(CompletedTests.TestStatus.busy, sdd.TranslateStatus(DeviceStatus.Maintenance));
    Assert.Equal(CompletedTests.TestStatus.available, sdd.TranslateStatus((DeviceStatus)42));
  }
}
