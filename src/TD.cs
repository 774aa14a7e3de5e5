/*
 * Shared enums and plain structs serve as codes across the program: states, feed providers,
 * settings pages, dispatch layers, trace levels, socket and message kinds, import modes, and the
 * wizard and settings-page protocols. Several enums give one value more than one name, so a switch
 * cannot list two aliases as separate cases, and ToString on such a value may return either name.
 * DataProvider is the only bit-flag set; the others hold one value at a time.
 */
using System;

/// <summary>
/// ServiceState, WorkerState, ListenerState, TimerState, LoaderState and EngineState share the
/// values 0 to 2 but are distinct types, so converting between them needs an explicit cast.
/// </summary>
internal enum ServiceState : int
{
    UnInitialized = 0,
    Running = 1,
    ShuttingDown = 2
}

internal enum WorkerState : int
{
    UnInitialized = 0,
    Running = 1,
    ShuttingDown = 2
}

/// <summary>
/// Each member is one bit, so values combine with |: Equity | Trial is 2048 + 16777216 = 16779264,
/// and HasFlag(DataProvider.Trial) is true for it.
/// </summary>
[Flags]
internal enum DataProvider : int
{
    Yahoo = 1,
    Odin = 2,
    TradeTiger = 4,
    TTAdv = 8,
    Forex = 16,
    Now = 32,
    NestTrader = 64,
    MCXDirect = 128,
    LifeTimePackage = 256,
    OdinToCsv = 512,
    FnODirect = 1024,
    Equity = 2048,
    TradeHelperAuto = 4096,
    OdinTradeHelper = 8192,
    NCDEXDirect = 16384,
    CurrencyDer = 32768,
    Flip = 65536,
    EOD = 131072,
    Combo = 262144,
    ComboType2 = 524288,
    Trial = 16777216,
    Disabled = 33554432,
    Invalid = 1073741824
}

/// <summary>
/// Numbered densely from 0, with None as the highest value, 33.
/// </summary>
internal enum SettingsPage : int
{
    GeneralSettings = 0,
    DebugSettings = 1,
    ProxyServerSettings = 2,
    AccountsSettings = 3,
    SymbolMappingSetting = 4,
    WorldIndicesSettings = 5,
    RTWatchlistYahoo = 6,
    RTWatchlistOdinDiet = 7,
    RTWatchlistOdinClient = 8,
    RTWatchlistAngelOdinDiet = 9,
    RTWatchlistTraderTerminal = 10,
    RTWatchlistTradeTiger = 11,
    RTWatchlistNow = 12,
    RTWatchlistNestTrader = 13,
    RTDataDirectoryPIB = 14,
    RTDataDirectoryTraderTerminal = 15,
    ChartingSWAmibrokerTickDB = 16,
    ChartingSWDroidTrader = 17,
    ChartingSWZenranix = 18,
    ChartingSWFCharts = 19,
    ChartingSWNinjaTrader = 20,
    ChartingSWExcel = 21,
    ChartingSWMetaTrader = 22,
    BackfillFolder = 23,
    MCXDirect = 24,
    FnODirect = 25,
    NCDEXDirect = 26,
    CurDerDirect = 27,
    Equity = 28,
    FX = 29,
    WO = 30,
    OdinToCsvSettings = 31,
    YahooRelogin = 32,
    None = 33
}

/// <summary>
/// INVALID is the last value, 9.
/// </summary>
internal enum ExchangeSegment : int
{
    COMMODITY = 0,
    FNO = 1,
    CD = 2,
    NCDEX = 3,
    EQUITY = 4,
    FX = 5,
    WO = 6,
    Combo = 7,
    ComboType2 = 8,
    INVALID = 9
}

internal enum CalendarDataKind : int
{
    Holidays = 0,
    SpecialTradingSessions = 1,
    MCXCodes = 2,
    NCDEXCodes = 3,
    CDExpiryDates = 4,
    FNOCustomExpiry = 5
}

/// <summary>
/// BrowserTabHost's Dispatch acts only on Selected, Refresh, Open, Close, Find, Add, Back and Next;
/// the other values do nothing there.
/// </summary>
public enum UiLayer : int
{
    UIInternal = 0,
    TickInternal = 1,
    GetHistory = 2,
    GetEODHistory = 3,
    GetCurrent = 4,
    TickData = 5,
    WatchlistRefresh = 6,
    SubscribeWatch = 7,
    UnsubscribeWatch = 8,
    Timer = 9,
    Shutdown = 10,
    Selected = 11,
    Close = 12,
    Open = 13,
    Add = 14,
    Refresh = 15,
    Find = 16,
    Back = 17,
    Next = 18,
    CloseToTray = 19,
    Backfill = 20,
    Backfill_Int = 21,
    BackfillDialog = 22,
    GetWatchlist = 23,
    GetWatchHandleList = 24,
    WatchlistChanged = 25,
    AddTickWatch = 26,
    DeleteTickWatch = 27,
    Control = 28,
    ConfigChange = 29,
    StatusBarUpdate = 30,
    StatusUpdate = 31,
    GetDBPath = 32,
    SetDBPath = 33,
    Dispose = 34,
    ConsoleLog = 35,
    GetMainWindow = 36,
    DisplayMainWindowMsg = 37,
    AddPolledWatch = 38,
    OdinToCsvStart = 39,
    OdinToCsvStop = 40,
    SetAllert = 41,
    ContinueAlert = 42,
    GetUIResource = 43,
    GetTickerList = 44,
    GetNSESymbols = 45,
    Focus = 46,
    SymbolMapping = 47,
    GetRegistrationInfo = 48,
    GetAvailableSymbolList = 49,
    NinjaTraderCommand = 50,
    AutoImport = 51,
    DoYahooLogin = 52,
    MivaroAmiChannelNotificationSubscription = 53,
    MivaroAmiChannelNotification = 54,
    LogOff = 55,
    Disable = 56,
    GetPluginDbList = 57,
    GetData = 58,
    None = 59,
    ProgressLog = 60
}

internal enum ListenerState : int
{
    UnInitialized = 0,
    Running = 1,
    ShuttingDown = 2
}

internal enum TimerState : int
{
    UnInitialized = 0,
    Running = 1,
    ShuttingDown = 2
}

internal enum LoaderState : int
{
    UnInitialized = 0,
    Running = 1,
    ShuttingDown = 2
}

/// <summary>
/// Stored as a byte; Unsupported is 100, leaving 9 to 99 unnamed.
/// </summary>
internal enum ClientPlatform : byte
{
    TerminalTrader = 0,
    Now = 1,
    OdinDiet = 2,
    AngelOdinDiet = 3,
    OdinClient = 4,
    NestTrader = 5,
    PIB = 6,
    TradeTiger = 7,
    TradeTiger2 = 8,
    Unsupported = 100
}

/// <summary>
/// Information equals 0 and Warn equals 1, the same values as Info and Warning.
/// </summary>
public enum TraceCategory : int
{
    Info = 0,
    Warning = 1,
    Error = 2,
    Information = Info,
    Warn = Warning,
    Debug = 3,
    Verbose = 4,
    Trace = 5,
    General = 6,
    Default = 7,
    Normal = 8,
    Inner = 9,
    Low_Impact = 10,
    Medium_Impact = 11
}

internal enum SocketState : int
{
    Uninitialized = 0,
    Created = 1,
    Closed = 2,
    Error = 3,
    Disconnected = 4,
    WaitingForClient = 5,
    Connected = 6,
    Writing = 7,
    Flushing = 8,
    Reading = 9,
    Timeout = 10,
    ShuttingDown = 11
}

internal enum ExecutionMode : int
{
    Synchronous = 0,
    Asynchronous = 1
}

/// <summary>
/// A struct's default layout follows the declared field order; the IntPtr fields are 4 bytes in a
/// 32-bit process and 8 in a 64-bit one.
/// </summary>
public struct NativeHandleInfo
{
    public IntPtr WindowHandle;
    public IntPtr ParentHandle;
    public uint Flags;
    public uint Options;
    public IntPtr Extra;
}

internal enum FeedDataType : int
{
    Tick = 0,
    CandleStickTick = 1,
    CandleStickLast = 2,
    WorldIndicesLTP = 3,
    WorldStockAndForex = 4,
    RTDirectData = 5,
    ComboRTData = 6
}

/// <summary>
/// Holds four edges, not a size: width is Right - Left, so Left 10 and Right 110 give 100.
/// </summary>
internal struct ScreenBounds
{
    internal int Left;
    internal int Top;
    internal int Right;
    internal int Bottom;
}

public enum QuoteField : int
{
    Ask = 0,
    Bid = 1,
    Last = 2,
    DailyHigh = 3,
    DailyLow = 4,
    DailyVolume = 5,
    LastClose = 6,
    Opening = 7,
    Unknown = 8
}

internal enum EngineState : int
{
    UnInitialized = 0,
    Running = 1,
    ShuttingDown = 2
}

internal enum SessionState : int
{
    Uninialized = 0,
    Disconnected = 1,
    Connected = 2,
    Closed = 3
}

/// <summary>
/// Stored as a byte. Data codes run 1 to 13, while ControlData (224), CommandSuccess (240) and
/// CommandError (241) sit high in the range; a cast from any other byte still yields a value, which
/// Enum.IsDefined reports as undefined.
/// </summary>
internal enum MessageType : byte
{
    None = 0,
    NewDataChannel = 1,
    DisconnectControlChannel = 2,
    CloseDataChannel = 3,
    TickHistory = 4,
    TickUpdate = 5,
    NewTick = 6,
    DeleteTick = 7,
    ExchangeList = 8,
    WatchList = 9,
    BackFill = 10,
    PeriodicityUpdate = 11,
    DBPathExchangeMap = 12,
    UpdateCurrentPrices = 13,
    ControlData = 224,
    CommandSuccess = 240,
    CommandError = 241
}

internal enum ValidationResult : int
{
    None = 0,
    Valid = 1,
    Invalid = 2,
    Expired = 3
}

internal enum LicenseEdition : int
{
    Standard = 0,
    Client = 1
}

/// <summary>
/// Used as the source and target arguments of ICommandRouter.RouteCommand.
/// </summary>
internal enum BackfillFlags : int
{
    TickSnapshot = 0,
    SetDataSubscription = 1
}

/// <summary>
/// Realtime, the mode the world quote watch registers, reads lines as Price does: four fields and
/// the quote's own exchange offset.
/// </summary>
internal enum FetchMode : int
{
    Price = 0,
    Time = 1,
    Realtime = Price
}

/// <summary>
/// Running is 0 here, unlike the lifecycle enums where 0 is UnInitialized, so a default-initialised
/// field reads as Running.
/// </summary>
internal enum ConnectionState : int
{
    Running = 0,
    Dying = 1
}

internal enum ReceiveState : int
{
    Idle = 0,
    Receiving = 1,
    Busy = 2
}

/// <summary>
/// Running is again 0, so default(ServiceState2) is Running, not Stopped.
/// </summary>
internal enum ServiceState2 : int
{
    Running = 0,
    Stopping = 1,
    Stopped = 2
}

internal enum ScheduleKind : int
{
    Original = 0,
    Upload = 1,
    Deleted = 2
}

/// <summary>
/// APPEND and REPLACE_EXISTING are the same modes as Append and Replace.
/// </summary>
internal enum ImportMode : int
{
    Append = 0,
    APPEND = Append,
    Replace = 1,
    REPLACE_EXISTING = Replace,
    Merge = 2,
    Update = 3,
    LastThreeRows = 4,
    Csv = 5,
    Schedule = 6,
    WriteHQDatas = 7
}

/// <summary>
/// The wizard protocol between a host and its page. The names of DataDirectoryForm stand for the
/// same buttons: ClearDatabase, UploadDatabase and DownloadDatabase are next, previous and MT5.
/// ContentChanged is what the settings dialog reads as ActionKind2.Confirm.
/// </summary>
internal enum ActionKind : int
{
    GO_NEXT = 0,
    GO_PREVIOUS = 1,
    GO_CONNECT_TO_MT5 = 2,
    ContentChanged = 3,
    GET_ACTIVE_BUTTONS = 4,
    INITIALIZE = 5,
    SET_SESSIONS = 6,
    GET_BUTTON_DATAS = 7,
    /// <summary>
    /// These aliases share values with the GO_ names, so a 0 reads as GO_NEXT or ClearDatabase
    /// depending on the reader.
    /// </summary>
    ClearDatabase = GO_NEXT,
    UploadDatabase = GO_PREVIOUS,
    DownloadDatabase = GO_CONNECT_TO_MT5,
    GetAllowedActions = GET_ACTIVE_BUTTONS,
    ConfigureButtons = INITIALIZE
}

/// <summary>
/// The settings-page protocol: the dialog sends Validate (4) to every page, then Apply (2); a page
/// reports a change with Confirm (3). The other names are the same four calls as the pages spell
/// them.
/// </summary>
internal enum ActionKind2 : int
{
    Ok = 0,
    Cancel = 1,
    Apply = 2,
    Confirm = 3,
    Validate = 4,
    SetConnection = 5,
    NextStep = 6,
    PreviousStep = 7,
    EnterStep = 8,
    ExitStep = 9,
    /// <summary>
    /// Aliases collapse onto 0 to 4. Ok, IsInitialized, Save and ReloadRes are all 0, so code
    /// receiving 0 cannot tell which name the sender meant.
    /// </summary>
    IsInitialized = Ok,
    Initialized = Cancel,
    Unloaded = Apply,
    ValidateData = Validate,
    Save = Ok,
    IsPermitted = Cancel,
    ReloadRes = Ok,
    ValidateMenus = Cancel,
    RefreshResources = Apply,
    ModifyResources = Confirm,
    PreSaveResources = Validate
}

/// <summary>
/// The buttons a wizard page allows; Upload, Erase and Download are DataDirectoryForm's names for
/// the same three.
/// </summary>
internal enum AccountState : int
{
    PREV = 0,
    NEXT = 1,
    MT5 = 2,
    Upload = PREV,
    Erase = NEXT,
    Download = MT5
}

/// <summary>
/// The list index that GetAvailableSymbolList takes, in the order SymbolSelectionForm2 sends them.
/// All asks the combo feed.
/// </summary>
internal enum SymbolFilter : int
{
    McxDirect = 0,
    FnoDirect = 1,
    NcdexDirect = 2,
    CurrencyDer = 3,
    Equity = 4,
    Forex = 5,
    Yahoo = 6,
    Combo = 7,
    ComboType2 = 8,
    All = Combo
}

/// <summary>
/// FAIL, FRONT, SECOND and THIRD are the same kinds as Undefined and the first three months.
/// </summary>
internal enum DateCodeKind : int
{
    Undefined = 0,
    FAIL = Undefined,
    FirstMonth = 1,
    FRONT = FirstMonth,
    SecondMonth = 2,
    SECOND = SecondMonth,
    ThirdMonth = 3,
    THIRD = ThirdMonth,
    FourthMonth = 4
}

/// <summary>
/// CommandKind, UpdateKind, AlertKind, ResultCode and DisableTarget declare their first member as
/// 0, which is also each type's default value.
/// </summary>
internal enum CommandKind : int
{
    Start = 0,
    Stop = 1
}

internal enum UpdateKind : int
{
    Processed = 0
}

internal enum AlertKind : int
{
    Range = 0
}

internal enum ResultCode : int
{
    Success = 0
}

internal enum DisableTarget : int
{
    Capture = 0
}

/// <summary>
/// Has no named members; any int can still be cast to it, and IBatchUpdater pairs such values with
/// an object array.
/// </summary>
public enum PropertyId : int
{
}

/// <summary>
/// The feed sources whose server locations ExchangeConfig keeps; one per DataProvider segment.
/// </summary>
internal enum DataSource : int
{
    /// <summary>
    /// Values 0 to 8 match SymbolFilter's for the same names, e.g. Combo is 7 in both.
    /// </summary>
    MCXDirect = 0,
    FnODirect = 1,
    NCDEXDirect = 2,
    CurrencyDer = 3,
    Equity = 4,
    Forex = 5,
    Yahoo = 6,
    Combo = 7,
    ComboType2 = 8
}
