/*
 * Builds the whole window in code instead of markup. Each control is an instance field created by
 * its initializer, so all of them exist before the constructor body runs. InitializeComponent then
 * adds them to one Grid per tab through LayoutGrid, adds the five tabs to TabControl1 and fills
 * the navigation grid. It sets the window's Content to a root Grid holding the frame, the tabs and
 * the navigation bar, and finally subscribes the event handlers. The handlers themselves live in
 * the other parts of this partial class. The only link between the layout and the behavior is
 * these shared fields.
 */
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using Npgsql;
using System.Windows.Threading;
using System.Net.Mail;
using System.Windows.Media.Animation;
using System.Data.SQLite;
using Microsoft.Win32;
using System.Media;
using System.Security.Cryptography;

namespace MeldaTia
{
    public partial class CetusWindow : Window
    {
        // Window frame
        internal System.Windows.Shapes.Rectangle TitleBarCetus = new System.Windows.Shapes.Rectangle();
        /// <summary>
        /// MinimizeApp and CloseApp get Click handlers in InitializeComponent, and TitleBarCetus
        /// gets a MouseLeftButtonDown handler there.
        /// </summary>
        internal Button MinimizeApp = new Button();
        internal Button CloseApp = new Button();
        /// <summary>
        /// Tabs are added in a fixed order, which sets their SelectedIndex values. User profile is
        /// 0, communication setup 1, measurements 2, property editor 3 and the wireless collector
        /// 4. Inserting or reordering a tab shifts every later index.
        /// </summary>
        internal TabControl TabControl1 = new TabControl();

        // User profile tab
        internal TabItem TabItemUserProfile = new TabItem();
        /// <summary>
        /// TBPasswordshow is a plain TextBox that sits beside the PasswordBox TBPassword. Its
        /// TextChanged goes to PasswordTextChanged, and it has its own PreviewKeyDown and
        /// PreviewMouseDown handlers. BHidePassword and BPasswordShower are the two buttons wired
        /// alongside this pair.
        /// </summary>
        internal TextBox TBPasswordshow = new TextBox();
        internal TextBox TBUserName = new TextBox();
        internal Button BLogin = new Button();
        internal Label LUserName = new Label();
        internal Label LPassword = new Label();
        internal TextBlock LTitle = new TextBlock();
        /// <summary>
        /// A PasswordBox has no TextChanged event, so only its preview key and mouse events are
        /// hooked here. TBPasswordshow carries the text-change hook.
        /// </summary>
        internal PasswordBox TBPassword = new PasswordBox();
        internal Button BHidePassword = new Button();
        internal Button BPasswordShower = new Button();
        /// <summary>
        /// TBHelp reacts to MouseDown rather than Click, since TextBlock has no Click event.
        /// </summary>
        internal TextBlock TBHelp = new TextBlock();
        internal TextBlock LTitle2 = new TextBlock();
        /// <summary>
        /// TBSWAbout and PBSWAbout both route MouseDown to PBSWAbout_MouseDown. PBNWLogo in the
        /// navigation bar uses the same handler, so any change to that method affects all three.
        /// </summary>
        internal TextBlock TBSWAbout = new TextBlock();
        internal Image PBSWAbout = new Image();

        // Communication setup tab
        internal TabItem TabItemCommunicationSetup = new TabItem();
        /// <summary>
        /// COMPort has DropDownOpened and SelectionChanged handlers. ComBaud, ComParity, TBDataBits
        /// and CBStopBits get no handler in InitializeComponent.
        /// </summary>
        internal ComboBox COMPort = new ComboBox();
        internal ComboBox ComBaud = new ComboBox();
        internal ComboBox ComParity = new ComboBox();
        internal TextBox TBDataBits = new TextBox();
        /// <summary>
        /// StartBtn and EndBtn each have their own Click handler. BCommSetupNext is the forward
        /// button of this tab.
        /// </summary>
        internal Button StartBtn = new Button();
        internal TextBlock TBMeterConStatus = new TextBlock();
        internal ComboBox CBStopBits = new ComboBox();
        internal Button EndBtn = new Button();
        internal Button BCommSetupNext = new Button();

        // Measurements tab
        internal TabItem TabItemMeasurements = new TabItem();
        /// <summary>
        /// TestSend, TestRecieve and TestBSend form a free-text send and receive area. Only
        /// TestBSend has a handler here.
        /// </summary>
        internal TextBox TestSend = new TextBox();
        internal TextBox TestRecieve = new TextBox();
        internal Button TestBSend = new Button();
        /// <summary>
        /// The group boxes are added as siblings of the labels and text blocks, not as their
        /// parents. No Content is set on either GroupBox here, so any framing must come from
        /// placement set elsewhere.
        /// </summary>
        internal GroupBox GBMeterInformation = new GroupBox();
        internal GroupBox GBMeterInformation_Copy = new GroupBox();
        internal Label LMeterType = new Label();
        internal TextBlock TBMeterType = new TextBlock();
        internal Label LMeterID = new Label();
        internal Label LForwardVolume = new Label();
        internal Label LReverseolume = new Label();
        internal TextBlock TBMeterID = new TextBlock();
        internal TextBlock TBForwardVolume = new TextBlock();
        internal TextBlock TBReverseVolume = new TextBlock();
        internal Label LNetVolume = new Label();
        internal TextBlock TBNetVolume = new TextBlock();
        internal Label LVoltage = new Label();
        internal Label LInstantFlowRate = new Label();
        internal TextBlock TBInstantFlowRate = new TextBlock();
        internal TextBlock TBSystemStatus = new TextBlock();
        internal Label LSystemStatus = new Label();
        internal TextBlock TBVoltage = new TextBlock();
        internal Label LMeterTime = new Label();
        internal TextBlock TBMeterTime1 = new TextBlock();
        internal Button BMeasurementsBack = new Button();
        internal Button BReadByFMeterInfo = new Button();
        internal Button BReadMeterInfo = new Button();
        internal Button BNoiseMeterInfo = new Button();
        internal Label LMeterIDParameter = new Label();
        internal Label LFlow1 = new Label();
        internal Label LFlow4 = new Label();
        internal Label LT1Compensation = new Label();
        internal Label LFlow3 = new Label();
        internal Label LFlow2 = new Label();
        internal TextBlock TBMeterIDParameter = new TextBlock();
        internal TextBlock TBFlow1 = new TextBlock();
        internal TextBlock TBFlow4 = new TextBlock();
        internal TextBlock TBT1Com = new TextBlock();
        internal TextBlock TBFlow3 = new TextBlock();
        internal TextBlock TBFlow2 = new TextBlock();
        internal Label LT2Compensation = new Label();
        internal Label LTempX1 = new Label();
        internal Label LTempX4 = new Label();
        internal Label LTempX5 = new Label();
        internal Label LCurrValue = new Label();
        internal Label LStValue = new Label();
        internal TextBlock TBT2Com = new TextBlock();
        internal TextBlock TBTempX1 = new TextBlock();
        internal TextBlock TBTempX4 = new TextBlock();
        internal TextBlock TBTempX5 = new TextBlock();
        internal TextBlock TBCurrValue = new TextBlock();
        internal TextBlock TBStValue = new TextBlock();
        internal TextBlock TBInstantFlowUnit = new TextBlock();
        internal TextBlock TBForwardUnit = new TextBlock();
        internal TextBlock TBReverseUnit = new TextBlock();
        internal TextBlock TBNetUnit = new TextBlock();
        /// <summary>
        /// These _Copy labels and their neighbouring text blocks have no handlers. They are only
        /// added to the measurements grid.
        /// </summary>
        internal Label LMeterType_Copy2 = new Label();
        internal Label LMeterID_Copy8 = new Label();
        internal Label LMeterTime_Copy2 = new Label();
        internal Label LMeterConduct_Copy5 = new Label();
        internal Label LMeterID_Copy9 = new Label();
        internal Label LMeterID_Copy10 = new Label();
        internal TextBlock TBCheckTime = new TextBlock();
        internal TextBlock TBCorrection = new TextBlock();
        internal TextBlock TBStartupFlow = new TextBlock();
        internal TextBlock TBCaliber = new TextBlock();
        internal TextBlock TBSlope = new TextBlock();
        internal TextBlock TBKWHGJ = new TextBlock();
        internal Label LMeterType_Copy3 = new Label();
        internal Label LMeterID_Copy11 = new Label();
        internal Label LMeterTime_Copy3 = new Label();
        internal Label LMeterConduct_Copy6 = new Label();
        internal Label LMeterID_Copy12 = new Label();
        internal Label LMeterID_Copy13 = new Label();
        internal TextBlock TBVersion = new TextBlock();
        internal TextBlock TBDivid1 = new TextBlock();
        internal TextBlock TBDisplayUnit = new TextBlock();
        internal TextBlock TBSleepTime = new TextBlock();
        internal TextBlock TBDivid3 = new TextBlock();
        internal TextBlock TBDivid2 = new TextBlock();
        /// <summary>
        /// The read, clear and BDis buttons each route Click to a handler named after the button.
        /// BMPropertyEditor is the exception and uses MPropertyEditor_Click.
        /// </summary>
        internal Button BReadMemPara = new Button();
        internal Button BReadByFPara = new Button();
        internal Button BReadByIDPara = new Button();
        internal Button BClearPara = new Button();
        internal Button BMPropertyEditor = new Button();
        internal Button BDisMeterID = new Button();
        internal Button BDisT1 = new Button();
        internal Button BDisVersion = new Button();
        internal Button BDisA1 = new Button();
        internal Button BDisClock = new Button();
        internal Button BdisA2 = new Button();
        internal Button BDisStatic = new Button();
        internal Button BDisSleepVoltage = new Button();
        internal Button BDisInstantFlow = new Button();
        internal Button BDisStartupCaliber = new Button();
        internal Button BDisA2Total = new Button();
        internal Button BDisSlopeCorrection = new Button();
        internal Button BDisPulse = new Button();
        internal Button BDisTotalHeat = new Button();
        internal Button BDisCompensation = new Button();
        internal Button BDisFlowXDivid = new Button();
        internal Button BDisUoload = new Button();
        internal Button BDisT2 = new Button();
        internal TextBlock TBVoltageUnit = new TextBlock();
        /// <summary>
        /// BClearInfo has its own handler, while BClearPara_Copy below reuses BClearPara_Click.
        /// Both clear buttons therefore run the same code.
        /// </summary>
        internal Button BClearInfo = new Button();
        internal Button BdisA3 = new Button();
        internal Label LMeterIDStatic = new Label();
        internal Label LTempStatus = new Label();
        internal TextBlock TBMeterIDStatic = new TextBlock();
        internal TextBlock TBStatusStatic = new TextBlock();
        /// <summary>
        /// Shares BClearPara_Click with BClearPara, so that handler has to suit being raised from
        /// either button.
        /// </summary>
        internal Button BClearPara_Copy = new Button();
        internal Button BClearStatic = new Button();
        internal Button BReadStatic = new Button();
        internal Label LStatic = new Label();
        internal Label LTempStatic = new Label();
        internal TextBlock TBStatic = new TextBlock();
        internal TextBlock TBTempStatic = new TextBlock();
        internal TextBlock TBTempStatic_Copy = new TextBlock();
        internal TextBlock TBTempStatic_Copy1 = new TextBlock();
        /// <summary>
        /// BMGPRSCollector_Click is also attached to BPropEditorGPRSC on the property editor tab.
        /// BMUpload has its own handler, BMUpload_Click.
        /// </summary>
        internal Button BMGPRSCollector = new Button();
        internal Button BMUpload = new Button();

        // Property editor tab
        internal TabItem TabItemPropertyEditor = new TabItem();
        /// <summary>
        /// BPropEditorMeasurements_Click is also used by BGPRSMeasurements and
        /// BMeasurementsPropEditor on the wireless collector tab. All three buttons share one code
        /// path.
        /// </summary>
        internal Button BPropEditorMeasurements = new Button();
        internal GroupBox GBMeterSettings = new GroupBox();
        /// <summary>
        /// TBMeterIDSet has no handler here. BMeterIDSet's Click is the event hooked beside it.
        /// </summary>
        internal TextBox TBMeterIDSet = new TextBox();
        internal Label LMeterID_Copy = new Label();
        internal TextBlock TBMeterIDProprtyEditor = new TextBlock();
        internal Label LMeterIDSet = new Label();
        internal Label LParaSendData = new Label();
        internal Label LParaReceiveData = new Label();
        internal TextBlock TBDateTimeSet = new TextBlock();
        internal Button BTimeDateSet = new Button();
        internal Button BMeterIDSet = new Button();
        internal Button BTotalizerSet = new Button();
        internal Label LMeterIDSet_Copy2 = new Label();
        internal TextBox TBForwardSet = new TextBox();
        internal TextBox TBReverseSet = new TextBox();
        internal GroupBox GBCalibrationSettings = new GroupBox();
        internal Button BReadForwardError = new Button();
        internal Button BSetForwardError = new Button();
        /// <summary>
        /// Each of the four forward converted-error boxes has its own TextChanged, PreviewTextInput
        /// and PreviewKeyDown handler, numbered to match the box. The reverse converted boxes
        /// follow the same pattern.
        /// </summary>
        internal TextBox TBForwardErrConverted1 = new TextBox();
        /// <summary>
        /// TBFwErr1's TextChanged and PreviewTextInput handlers are shared by all eight raw error
        /// boxes: TBFwErr1 to TBFwErr4 and TBRevErr1 to TBRevErr4. Anything those handlers do for
        /// one box alone must be decided through the sender argument.
        /// </summary>
        internal TextBox TBFwErr1 = new TextBox();
        internal TextBox TBForwardErrConverted2 = new TextBox();
        internal TextBox TBFwErr2 = new TextBox();
        internal TextBox TBForwardErrConverted3 = new TextBox();
        internal TextBox TBFwErr3 = new TextBox();
        internal TextBox TBForwardErrConverted4 = new TextBox();
        internal TextBox TBFwErr4 = new TextBox();
        /// <summary>
        /// BOriginalForwardError and BOriginlReverseError each have their own handler, as do the
        /// read and set buttons for each direction.
        /// </summary>
        internal Button BOriginalForwardError = new Button();
        internal Button BReadReverseError = new Button();
        internal Button BSetReverseError = new Button();
        internal TextBox TBRevErrConverted1 = new TextBox();
        /// <summary>
        /// Though reverse-side, this box uses the TBFwErr1 handlers like the forward raw boxes.
        /// </summary>
        internal TextBox TBRevErr1 = new TextBox();
        internal TextBox TBRevErrConverted2 = new TextBox();
        internal TextBox TBRevErr2 = new TextBox();
        internal TextBox TBRevErrConverted3 = new TextBox();
        internal TextBox TBRevErr3 = new TextBox();
        internal TextBox TBRevErrConverted4 = new TextBox();
        internal TextBox TBRevErr4 = new TextBox();
        internal Button BOriginlReverseError = new Button();
        /// <summary>
        /// Each of these single-action buttons, from BResetMeter to BClearAmper, routes Click to a
        /// handler named after it. BSetStartupValue pairs with the TBSetStartupValue text box.
        /// </summary>
        internal Button BResetMeter = new Button();
        internal Button BOriginalCoef = new Button();
        internal Button BClearAlarm = new Button();
        internal Button BSetStartupValue = new Button();
        internal Button BEmptyOper = new Button();
        internal Button BClearBattery = new Button();
        internal Button BClearAmper = new Button();
        internal TextBox TBSetStartupValue = new TextBox();
        /// <summary>
        /// The LRK and LFK labels have no handlers. They are only placed in the property editor
        /// grid.
        /// </summary>
        internal Label LRK1 = new Label();
        internal Label LRK2 = new Label();
        internal Label LRK3 = new Label();
        internal Label LRK4 = new Label();
        internal Label LFK1 = new Label();
        internal Label LFK2 = new Label();
        internal Label LFK3 = new Label();
        internal Label LFK4 = new Label();
        /// <summary>
        /// Its Click runs the same upload as BMUpload on the measurements tab.
        /// </summary>
        internal Button BCalUpload = new Button();
        internal Button BPropEditorGPRSC = new Button();
        internal Label LPPAcessLevel = new Label();
        /// <summary>
        /// The two access-level text blocks and BUserModeEdit sit together. Only BUserModeEdit has
        /// a handler in InitializeComponent.
        /// </summary>
        internal TextBlock LPAccessLevelAdmin = new TextBlock();
        internal TextBlock LPAccessLevelUser = new TextBlock();
        internal Button BUserModeEdit = new Button();
        internal TextBlock TBLMeterIDSet = new TextBlock();
        internal DatePicker DatePicker = new DatePicker();
        /// <summary>
        /// Checked and Unchecked go to separate handlers. IsThreeState is not set here, so clicks
        /// toggle between those two states only.
        /// </summary>
        internal CheckBox ChBTimeSync = new CheckBox();
        /// <summary>
        /// Each ScrollBar raises ValueChanged into its own handler and sits beside a matching
        /// TextBox: hour, minute or second. No Minimum or Maximum is set here, so the range comes
        /// from the RangeBase defaults unless other code sets it.
        /// </summary>
        internal System.Windows.Controls.Primitives.ScrollBar ScrollBarHour = new System.Windows.Controls.Primitives.ScrollBar();
        internal TextBox TBHour = new TextBox();
        internal System.Windows.Controls.Primitives.ScrollBar ScrollBarMinute = new System.Windows.Controls.Primitives.ScrollBar();
        internal TextBox TBMinute = new TextBox();
        internal System.Windows.Controls.Primitives.ScrollBar ScrollBarSecond = new System.Windows.Controls.Primitives.ScrollBar();
        internal TextBox TBSecond = new TextBox();
        internal Label LColonTime = new Label();
        internal Label LColonTime_Copy = new Label();
        internal GroupBox GBWirelessSettings = new GroupBox();
        /// <summary>
        /// Enable and disable are separate buttons with separate handlers.
        /// </summary>
        internal Button BWirelessEnable = new Button();
        internal Button BWirelessDisable = new Button();
        internal Label LForwardUnit = new Label();
        internal Label LReverseUnit = new Label();
        /// <summary>
        /// Every forward and reverse coefficient, K1 to K4, has a Save and an Edit button, each
        /// with its own handler. BEditFwK1 and BSaveFwK1 come last in the grid's child list.
        /// </summary>
        internal Button BSaveFwK2 = new Button();
        internal Button BSaveFwK3 = new Button();
        internal Button BSaveFwK4 = new Button();
        internal Button BSaveRevK1 = new Button();
        internal Button BSaveRevK2 = new Button();
        internal Button BSaveRevK3 = new Button();
        internal Button BSaveRevK4 = new Button();
        internal Button BEditFwK2 = new Button();
        internal Button BEditFwK3 = new Button();
        internal Button BEditFwK4 = new Button();
        internal Button BEditRevK1 = new Button();
        internal Button BEditRevK2 = new Button();
        internal Button BEditRevK3 = new Button();
        internal Button BEditRevK4 = new Button();
        internal Button BEditFwK1 = new Button();
        internal Button BSaveFwK1 = new Button();

        // Wireless collector tab
        internal TabItem TabItemGPRSCollector = new TabItem();
        internal GroupBox GBSetNewDB = new GroupBox();
        /// <summary>
        /// None of the wireless collector combo boxes gets an event handler in InitializeComponent.
        /// Their values are read and written through the button handlers of this tab.
        /// </summary>
        internal ComboBox CBGPSUpload = new ComboBox();
        internal Label LGPSMeterID = new Label();
        internal TextBlock TBGPSMeterID = new TextBlock();
        internal Label LGPSUpload = new Label();
        internal Label LGPRSSending = new Label();
        internal Label LGPRSRecieving = new Label();
        /// <summary>
        /// BReadNewNB, BSetNewNB and BReSetNewNB form the read, set and reset trio for this group.
        /// BReadATS, BSetATS and BReSetATS do the same for the acquisition group.
        /// </summary>
        internal Button BReadNewNB = new Button();
        internal ComboBox CBGPSUpTime = new ComboBox();
        internal Label LGPSUpTime = new Label();
        internal ComboBox CBGPSCollectInterval = new ComboBox();
        internal Label LGPSCollectInterval = new Label();
        internal ComboBox CBGPSUploadMin = new ComboBox();
        internal Label LGPSUploadMin = new Label();
        internal ComboBox CBGPSMode = new ComboBox();
        internal Label LGPSUploadMode = new Label();
        internal ComboBox CBGPSSilencedEnabled = new ComboBox();
        internal Label LGPSSilenceEnabled = new Label();
        internal ComboBox CBGPSnotsendbeginatnight = new ComboBox();
        internal Label LGPSnotsendbeginatnight = new Label();
        internal ComboBox CBGPSnotsendatnight = new ComboBox();
        internal Label LGPSnotsendatnight = new Label();
        internal Button BSetNewNB = new Button();
        internal Button BReSetNewNB = new Button();
        internal GroupBox GBAcqSettings = new GroupBox();
        internal ComboBox CBGPSATSMode = new ComboBox();
        internal Label LGPSATSMode = new Label();
        internal ComboBox CBGPSATSSubMode = new ComboBox();
        internal Label LGPSATSSubMode = new Label();
        internal ComboBox CBGPSATSStartam = new ComboBox();
        internal Label LGPSATSStartam = new Label();
        internal ComboBox CBGPSATSEndam = new ComboBox();
        internal Label LGPSATSEndam = new Label();
        internal ComboBox CBGPSATSStartPM = new ComboBox();
        internal Label LGPSATSStartPM = new Label();
        internal ComboBox CBGPSATSEndPM = new ComboBox();
        internal Label LGPSATSEndPM = new Label();
        internal ComboBox CBGPSATSUploadCycle = new ComboBox();
        internal Label LGPSATSMode_Copy = new Label();
        internal ComboBox CBGPSATSTimePointSShort = new ComboBox();
        internal Label LGPSATSSubMode_Copy = new Label();
        internal ComboBox CBGPSATSShortReadInterval = new ComboBox();
        internal Label LGPSATSStartam_Copy = new Label();
        internal ComboBox CBGPSATSEPRI = new ComboBox();
        internal Label LGPSATSEndam_Copy = new Label();
        internal ComboBox CBGPSATSLMI = new ComboBox();
        internal Label LGPSATSStartPM_Copy = new Label();
        internal ComboBox CBGPSATSSMI = new ComboBox();
        internal Label LGPSATSEndPM_Copy = new Label();
        internal Button BReadATS = new Button();
        internal Button BSetATS = new Button();
        internal Button BReSetATS = new Button();
        internal GroupBox GBSetNewDB_Copy = new GroupBox();
        internal ComboBox CBGPSGPRSUploadCircle = new ComboBox();
        internal Label LGPSUpload_Copy = new Label();
        internal ComboBox CBGPSGPRSUploadTime = new ComboBox();
        internal Label LGPSUpTime_Copy = new Label();
        internal ComboBox CBGPSBatteryPowerReadCircle = new ComboBox();
        internal Label LGPSCollectInterval_Copy = new Label();
        internal ComboBox CBGPSExternalPowerReadCircle = new ComboBox();
        internal Label LGPSUploadMin_Copy = new Label();
        internal TextBox TBGPRS = new TextBox();
        /// <summary>
        /// The GPRS group has only read and set buttons, with no reset.
        /// </summary>
        internal Button BReadGPRS = new Button();
        internal Button BSetGPRS = new Button();
        /// <summary>
        /// Both buttons return through BPropEditorMeasurements_Click.
        /// </summary>
        internal Button BGPRSMeasurements = new Button();
        internal Button BMeasurementsPropEditor = new Button();

        // Navigation bar
        internal Grid SelectGrid = new Grid();
        /// <summary>
        /// Of the five navigation buttons, BCommunicationSetup, BMeasurements, BPropertyEditor and
        /// BGPRSCollector get Click handlers in InitializeComponent.
        /// </summary>
        internal Button BUserProfile = new Button();
        internal Button BCommunicationSetup = new Button();
        internal Button BMeasurements = new Button();
        internal Button BPropertyEditor = new Button();
        internal Button BGPRSCollector = new Button();
        /// <summary>
        /// One rectangle per navigation button. They are added after the buttons, so in the shared
        /// grid cell they are drawn over them.
        /// </summary>
        internal System.Windows.Shapes.Rectangle RectUserProfile1 = new System.Windows.Shapes.Rectangle();
        internal System.Windows.Shapes.Rectangle RectCommunicationSetup1 = new System.Windows.Shapes.Rectangle();
        internal System.Windows.Shapes.Rectangle RectMeasurements1 = new System.Windows.Shapes.Rectangle();
        internal System.Windows.Shapes.Rectangle RectPropertyEditor1 = new System.Windows.Shapes.Rectangle();
        internal System.Windows.Shapes.Rectangle RectGPRSCollector1 = new System.Windows.Shapes.Rectangle();
        /// <summary>
        /// PBNWLogo is the last child of the root Grid, so it is drawn above everything else. Its
        /// MouseDown reuses PBSWAbout_MouseDown.
        /// </summary>
        internal Image PBNWLogo = new Image();

        /// <summary>
        /// Appends the children in argument order and returns the same grid it was given. This lets
        /// a call build a new grid and assign it in one expression. With no children, the grid
        /// comes back unchanged. WPF throws InvalidOperationException if a child already has a
        /// logical parent, so each control can go into only one LayoutGrid call.
        /// </summary>
        private static Grid LayoutGrid(Grid grid, params UIElement[] children)
        {
            // Order matters. No rows, columns or ZIndex are set in this file, so children of one
            // Grid share its single cell and later ones are drawn on top. For example, in the root
            // Grid TitleBarCetus is drawn first and PBNWLogo last.
            foreach (UIElement child in children)
                grid.Children.Add(child);
            // Returning the argument rather than a copy is what lets SelectGrid be filled in
            // place.
            return grid;
        }

        /// <summary>
        /// Builds the tree bottom-up: tab contents, then the TabControl, then the navigation grid,
        /// and then the window Content. After that it subscribes every handler, including Loaded.
        /// It has to run before the window loads, or Window_Loaded is never attached. Running it a
        /// second time would try to reparent controls that already have parents, which throws. It
        /// would also subscribe every handler twice.
        /// </summary>
        private void InitializeComponent()
        {
            TabItemUserProfile.Content = LayoutGrid(new Grid(),
                TBPasswordshow, TBUserName, BLogin, LUserName, LPassword, LTitle, TBPassword,
                BHidePassword, BPasswordShower, TBHelp, LTitle2, TBSWAbout, PBSWAbout);

            TabItemCommunicationSetup.Content = LayoutGrid(new Grid(),
                COMPort, ComBaud, ComParity, TBDataBits, StartBtn, TBMeterConStatus, CBStopBits,
                EndBtn, BCommSetupNext);

            TabItemMeasurements.Content = LayoutGrid(new Grid(),
                TestSend, TestRecieve, TestBSend, GBMeterInformation, GBMeterInformation_Copy,
                LMeterType, TBMeterType, LMeterID, LForwardVolume, LReverseolume, TBMeterID,
                TBForwardVolume, TBReverseVolume, LNetVolume, TBNetVolume, LVoltage, LInstantFlowRate,
                TBInstantFlowRate, TBSystemStatus, LSystemStatus, TBVoltage, LMeterTime, TBMeterTime1,
                BMeasurementsBack, BReadByFMeterInfo, BReadMeterInfo, BNoiseMeterInfo, LMeterIDParameter,
                LFlow1, LFlow4, LT1Compensation, LFlow3, LFlow2, TBMeterIDParameter, TBFlow1, TBFlow4,
                TBT1Com, TBFlow3, TBFlow2, LT2Compensation, LTempX1, LTempX4, LTempX5, LCurrValue,
                LStValue, TBT2Com, TBTempX1, TBTempX4, TBTempX5, TBCurrValue, TBStValue,
                TBInstantFlowUnit, TBForwardUnit, TBReverseUnit, TBNetUnit, LMeterType_Copy2,
                LMeterID_Copy8, LMeterTime_Copy2, LMeterConduct_Copy5, LMeterID_Copy9, LMeterID_Copy10,
                TBCheckTime, TBCorrection, TBStartupFlow, TBCaliber, TBSlope, TBKWHGJ, LMeterType_Copy3,
                LMeterID_Copy11, LMeterTime_Copy3, LMeterConduct_Copy6, LMeterID_Copy12, LMeterID_Copy13,
                TBVersion, TBDivid1, TBDisplayUnit, TBSleepTime, TBDivid3, TBDivid2, BReadMemPara,
                BReadByFPara, BReadByIDPara, BClearPara, BMPropertyEditor, BDisMeterID, BDisT1,
                BDisVersion, BDisA1, BDisClock, BdisA2, BDisStatic, BDisSleepVoltage, BDisInstantFlow,
                BDisStartupCaliber, BDisA2Total, BDisSlopeCorrection, BDisPulse, BDisTotalHeat,
                BDisCompensation, BDisFlowXDivid, BDisUoload, BDisT2, TBVoltageUnit, BClearInfo, BdisA3,
                LMeterIDStatic, LTempStatus, TBMeterIDStatic, TBStatusStatic, BClearPara_Copy,
                BClearStatic, BReadStatic, LStatic, LTempStatic, TBStatic, TBTempStatic,
                TBTempStatic_Copy, TBTempStatic_Copy1, BMGPRSCollector, BMUpload);

            TabItemPropertyEditor.Content = LayoutGrid(new Grid(),
                BPropEditorMeasurements, GBMeterSettings, TBMeterIDSet, LMeterID_Copy,
                TBMeterIDProprtyEditor, LMeterIDSet, LParaSendData, LParaReceiveData, TBDateTimeSet,
                BTimeDateSet, BMeterIDSet, BTotalizerSet, LMeterIDSet_Copy2, TBForwardSet, TBReverseSet,
                GBCalibrationSettings, BReadForwardError, BSetForwardError, TBForwardErrConverted1,
                TBFwErr1, TBForwardErrConverted2, TBFwErr2, TBForwardErrConverted3, TBFwErr3,
                TBForwardErrConverted4, TBFwErr4, BOriginalForwardError, BReadReverseError,
                BSetReverseError, TBRevErrConverted1, TBRevErr1, TBRevErrConverted2, TBRevErr2,
                TBRevErrConverted3, TBRevErr3, TBRevErrConverted4, TBRevErr4, BOriginlReverseError,
                BResetMeter, BOriginalCoef, BClearAlarm, BSetStartupValue, BEmptyOper, BClearBattery,
                BClearAmper, TBSetStartupValue, LRK1, LRK2, LRK3, LRK4, LFK1, LFK2, LFK3, LFK4,
                BCalUpload, BPropEditorGPRSC, LPPAcessLevel, LPAccessLevelAdmin, LPAccessLevelUser,
                BUserModeEdit, TBLMeterIDSet, DatePicker, ChBTimeSync, ScrollBarHour, TBHour,
                ScrollBarMinute, TBMinute, ScrollBarSecond, TBSecond, LColonTime, LColonTime_Copy,
                GBWirelessSettings, BWirelessEnable, BWirelessDisable, LForwardUnit, LReverseUnit,
                BSaveFwK2, BSaveFwK3, BSaveFwK4, BSaveRevK1, BSaveRevK2, BSaveRevK3, BSaveRevK4,
                BEditFwK2, BEditFwK3, BEditFwK4, BEditRevK1, BEditRevK2, BEditRevK3, BEditRevK4,
                BEditFwK1, BSaveFwK1);

            TabItemGPRSCollector.Content = LayoutGrid(new Grid(),
                GBSetNewDB, CBGPSUpload, LGPSMeterID, TBGPSMeterID, LGPSUpload, LGPRSSending,
                LGPRSRecieving, BReadNewNB, CBGPSUpTime, LGPSUpTime, CBGPSCollectInterval,
                LGPSCollectInterval, CBGPSUploadMin, LGPSUploadMin, CBGPSMode, LGPSUploadMode,
                CBGPSSilencedEnabled, LGPSSilenceEnabled, CBGPSnotsendbeginatnight,
                LGPSnotsendbeginatnight, CBGPSnotsendatnight, LGPSnotsendatnight, BSetNewNB, BReSetNewNB,
                GBAcqSettings, CBGPSATSMode, LGPSATSMode, CBGPSATSSubMode, LGPSATSSubMode,
                CBGPSATSStartam, LGPSATSStartam, CBGPSATSEndam, LGPSATSEndam, CBGPSATSStartPM,
                LGPSATSStartPM, CBGPSATSEndPM, LGPSATSEndPM, CBGPSATSUploadCycle, LGPSATSMode_Copy,
                CBGPSATSTimePointSShort, LGPSATSSubMode_Copy, CBGPSATSShortReadInterval,
                LGPSATSStartam_Copy, CBGPSATSEPRI, LGPSATSEndam_Copy, CBGPSATSLMI, LGPSATSStartPM_Copy,
                CBGPSATSSMI, LGPSATSEndPM_Copy, BReadATS, BSetATS, BReSetATS, GBSetNewDB_Copy,
                CBGPSGPRSUploadCircle, LGPSUpload_Copy, CBGPSGPRSUploadTime, LGPSUpTime_Copy,
                CBGPSBatteryPowerReadCircle, LGPSCollectInterval_Copy, CBGPSExternalPowerReadCircle,
                LGPSUploadMin_Copy, TBGPRS, BReadGPRS, BSetGPRS, BGPRSMeasurements,
                BMeasurementsPropEditor);

            TabControl1.Items.Add(TabItemUserProfile);
            TabControl1.Items.Add(TabItemCommunicationSetup);
            TabControl1.Items.Add(TabItemMeasurements);
            TabControl1.Items.Add(TabItemPropertyEditor);
            TabControl1.Items.Add(TabItemGPRSCollector);

            LayoutGrid(SelectGrid,
                BUserProfile, BCommunicationSetup, BMeasurements, BPropertyEditor, BGPRSCollector,
                RectUserProfile1, RectCommunicationSetup1, RectMeasurements1, RectPropertyEditor1,
                RectGPRSCollector1);

            Content = LayoutGrid(new Grid(),
                TitleBarCetus, MinimizeApp, CloseApp, TabControl1, SelectGrid, PBNWLogo);

            // Window and frame events
            Loaded += Window_Loaded;
            TitleBarCetus.MouseLeftButtonDown += TitleBarCetus_MouseLeftButtonDown;
            MinimizeApp.Click += MinimizeApp_Click;
            CloseApp.Click += CloseApp_Click;
            TabControl1.SelectionChanged += TabControl1_SelectionChanged;

            // User profile
            TBPasswordshow.TextChanged += PasswordTextChanged;
            TBPasswordshow.PreviewKeyDown += TBPasswordshow_PreviewKeyDown;
            TBPasswordshow.PreviewMouseDown += TBPasswordshow_PreviewMouseDown;
            TBUserName.PreviewKeyDown += TBUserName_PreviewKeyDown;
            TBUserName.PreviewMouseDown += TBUserName_PreviewMouseDown;
            BLogin.Click += BLogin_Click;
            TBPassword.PreviewKeyDown += TBPassword_PreviewKeyDown;
            TBPassword.PreviewMouseDown += TBPassword_PreviewMouseDown;
            BHidePassword.Click += BHidePassword_Click;
            BPasswordShower.Click += BPasswordShower_Click;
            TBHelp.MouseDown += TBHelp_MouseDown;
            TBSWAbout.MouseDown += PBSWAbout_MouseDown;
            PBSWAbout.MouseDown += PBSWAbout_MouseDown;

            // Communication setup
            COMPort.DropDownOpened += COMPort_DropDownOpened;
            COMPort.SelectionChanged += COMPort_SelectionChanged;
            StartBtn.Click += StartBtn_Click;
            EndBtn.Click += EndBtn_Click;
            BCommSetupNext.Click += BCommSetupNext_Click;

            // Measurements
            TestBSend.Click += TestBSend_Click;
            BMeasurementsBack.Click += BMeasurementsBack_Click;
            BReadByFMeterInfo.Click += BReadByFMeterInfo_Click;
            BReadMeterInfo.Click += BReadMeterInfo_Click;
            BNoiseMeterInfo.Click += BNoiseMeterInfo_Click;
            BReadMemPara.Click += BReadMemPara_Click;
            BReadByFPara.Click += BReadByFPara_Click;
            BReadByIDPara.Click += BReadByIDPara_Click;
            BClearPara.Click += BClearPara_Click;
            BMPropertyEditor.Click += MPropertyEditor_Click;
            BDisMeterID.Click += BDisMeterID_Click;
            BDisT1.Click += BDisT1_Click;
            BDisVersion.Click += BDisVersion_Click;
            BDisA1.Click += BDisA1_Click;
            BDisClock.Click += BDisClock_Click;
            BdisA2.Click += BdisA2_Click;
            BDisStatic.Click += BDisStatic_Click;
            BDisSleepVoltage.Click += BDisSleepVoltage_Click;
            BDisInstantFlow.Click += BDisInstantFlow_Click;
            BDisStartupCaliber.Click += BDisStartupCaliber_Click;
            BDisA2Total.Click += BDisA2Total_Click;
            BDisSlopeCorrection.Click += BDisSlopeCorrection_Click;
            BDisPulse.Click += BDisPulse_Click;
            BDisTotalHeat.Click += BDisTotalHeat_Click;
            BDisCompensation.Click += BDisCompensation_Click;
            BDisFlowXDivid.Click += BDisFlowXDivid_Click;
            BDisUoload.Click += BDisUoload_Click;
            BDisT2.Click += BDisT2_Click;
            BClearInfo.Click += BClearInfo_Click;
            BdisA3.Click += BdisA3_Click;
            BClearPara_Copy.Click += BClearPara_Click;
            BClearStatic.Click += BClearStatic_Click;
            BReadStatic.Click += BReadStatic_Click;
            BMGPRSCollector.Click += BMGPRSCollector_Click;
            BMUpload.Click += BMUpload_Click;

            // Property editor
            BPropEditorMeasurements.Click += BPropEditorMeasurements_Click;
            BTimeDateSet.Click += BTimeDateSet_Click;
            BMeterIDSet.Click += BMeterIDSet_Click;
            BTotalizerSet.Click += BTotalizerSet_Click;
            BReadForwardError.Click += BReadForwardError_Click;
            BSetForwardError.Click += BSetForwardError_Click;
            TBForwardErrConverted1.TextChanged += TBForwardErrConverted1_TextChanged;
            TBForwardErrConverted1.PreviewTextInput += TBForwardErrConverted1_PreviewTextInput;
            TBForwardErrConverted1.PreviewKeyDown += TBForwardErrConverted1_PreviewKeyDown;
            TBFwErr1.TextChanged += TBFwErr1_TextChanged;
            TBFwErr1.PreviewTextInput += TBFwErr1_PreviewTextInput;
            TBForwardErrConverted2.TextChanged += TBForwardErrConverted2_TextChanged;
            TBForwardErrConverted2.PreviewTextInput += TBForwardErrConverted2_PreviewTextInput;
            TBForwardErrConverted2.PreviewKeyDown += TBForwardErrConverted2_PreviewKeyDown;
            TBFwErr2.TextChanged += TBFwErr1_TextChanged;
            TBFwErr2.PreviewTextInput += TBFwErr1_PreviewTextInput;
            TBForwardErrConverted3.TextChanged += TBForwardErrConverted3_TextChanged;
            TBForwardErrConverted3.PreviewTextInput += TBForwardErrConverted3_PreviewTextInput;
            TBForwardErrConverted3.PreviewKeyDown += TBForwardErrConverted3_PreviewKeyDown;
            TBFwErr3.TextChanged += TBFwErr1_TextChanged;
            TBFwErr3.PreviewTextInput += TBFwErr1_PreviewTextInput;
            TBForwardErrConverted4.TextChanged += TBForwardErrConverted4_TextChanged;
            TBForwardErrConverted4.PreviewTextInput += TBForwardErrConverted4_PreviewTextInput;
            TBForwardErrConverted4.PreviewKeyDown += TBForwardErrConverted4_PreviewKeyDown;
            TBFwErr4.TextChanged += TBFwErr1_TextChanged;
            TBFwErr4.PreviewTextInput += TBFwErr1_PreviewTextInput;
            BOriginalForwardError.Click += BOriginalForwardError_Click;
            BReadReverseError.Click += BReadReverseError_Click;
            BSetReverseError.Click += BSetReverseError_Click;
            TBRevErrConverted1.TextChanged += TBRevErrConverted1_TextChanged;
            TBRevErrConverted1.PreviewTextInput += TBRevErrConverted1_PreviewTextInput;
            TBRevErrConverted1.PreviewKeyDown += TBRevErrConverted1_PreviewKeyDown;
            TBRevErr1.TextChanged += TBFwErr1_TextChanged;
            TBRevErr1.PreviewTextInput += TBFwErr1_PreviewTextInput;
            TBRevErrConverted2.TextChanged += TBRevErrConverted2_TextChanged;
            TBRevErrConverted2.PreviewTextInput += TBRevErrConverted2_PreviewTextInput;
            TBRevErrConverted2.PreviewKeyDown += TBRevErrConverted2_PreviewKeyDown;
            TBRevErr2.TextChanged += TBFwErr1_TextChanged;
            TBRevErr2.PreviewTextInput += TBFwErr1_PreviewTextInput;
            TBRevErrConverted3.TextChanged += TBRevErrConverted3_TextChanged;
            TBRevErrConverted3.PreviewTextInput += TBRevErrConverted3_PreviewTextInput;
            TBRevErrConverted3.PreviewKeyDown += TBRevErrConverted3_PreviewKeyDown;
            TBRevErr3.TextChanged += TBFwErr1_TextChanged;
            TBRevErr3.PreviewTextInput += TBFwErr1_PreviewTextInput;
            TBRevErrConverted4.TextChanged += TBRevErrConverted4_TextChanged;
            TBRevErrConverted4.PreviewTextInput += TBRevErrConverted4_PreviewTextInput;
            TBRevErrConverted4.PreviewKeyDown += TBRevErrConverted4_PreviewKeyDown;
            TBRevErr4.TextChanged += TBFwErr1_TextChanged;
            TBRevErr4.PreviewTextInput += TBFwErr1_PreviewTextInput;
            BOriginlReverseError.Click += BOriginlReverseError_Click;
            BResetMeter.Click += BResetMeter_Click;
            BOriginalCoef.Click += BOriginalCoef_Click;
            BClearAlarm.Click += BClearAlarm_Click;
            BSetStartupValue.Click += BSetStartupValue_Click;
            BEmptyOper.Click += BEmptyOper_Click;
            BClearBattery.Click += BClearBattery_Click;
            BClearAmper.Click += BClearAmper_Click;
            BCalUpload.Click += BCalUpload_Click;
            BPropEditorGPRSC.Click += BMGPRSCollector_Click;
            BUserModeEdit.Click += BUserModeEdit_Click;
            ChBTimeSync.Checked += ChBTimeSync_Checked;
            ChBTimeSync.Unchecked += ChBTimeSync_Unchecked;
            ScrollBarHour.ValueChanged += ScrollBarHour_ValueChanged;
            ScrollBarMinute.ValueChanged += ScrollBarMinute_ValueChanged;
            ScrollBarSecond.ValueChanged += ScrollBarSecond_ValueChanged;
            BWirelessEnable.Click += BWirelessEnable_Click;
            BWirelessDisable.Click += BWirelessDisable_Click;
            BSaveFwK1.Click += BSaveFwK1_Click;
            BSaveFwK2.Click += BSaveFwK2_Click;
            BSaveFwK3.Click += BSaveFwK3_Click;
            BSaveFwK4.Click += BSaveFwK4_Click;
            BSaveRevK1.Click += BSaveRevK1_Click;
            BSaveRevK2.Click += BSaveRevK2_Click;
            BSaveRevK3.Click += BSaveRevK3_Click;
            BSaveRevK4.Click += BSaveRevK4_Click;
            BEditFwK1.Click += BEditFwK1_Click;
            BEditFwK2.Click += BEditFwK2_Click;
            BEditFwK3.Click += BEditFwK3_Click;
            BEditFwK4.Click += BEditFwK4_Click;
            BEditRevK1.Click += BEditRevK1_Click;
            BEditRevK2.Click += BEditRevK2_Click;
            BEditRevK3.Click += BEditRevK3_Click;
            BEditRevK4.Click += BEditRevK4_Click;

            // Wireless collector
            BReadNewNB.Click += BReadNewNB_Click;
            BSetNewNB.Click += BSetNewNB_Click;
            BReSetNewNB.Click += BReSetNewNB_Click;
            BReadATS.Click += BReadATS_Click;
            BSetATS.Click += BSetATS_Click;
            BReSetATS.Click += BReSetATS_Click;
            BReadGPRS.Click += BReadGPRS_Click;
            BSetGPRS.Click += BSetGPRS_Click;
            BGPRSMeasurements.Click += BPropEditorMeasurements_Click;
            BMeasurementsPropEditor.Click += BPropEditorMeasurements_Click;

            // Navigation bar
            BCommunicationSetup.Click += BCommunicationSetup_Click;
            BMeasurements.Click += BMeasurements_Click;
            BPropertyEditor.Click += BPropertyEditor_Click;
            BGPRSCollector.Click += BGPRSCollector_Click;
            PBNWLogo.MouseDown += PBSWAbout_MouseDown;
        }
    }
}
