-- Schema of the QMagic database for SQLite, one table per entity of Models/, named and typed as the model has them.

CREATE TABLE qmAppointment (
    AppointmentID INTEGER PRIMARY KEY AUTOINCREMENT,
    CheckInTime int NOT NULL
);

CREATE TABLE qmBranch (
    BranchID INTEGER PRIMARY KEY AUTOINCREMENT,
    BranchCode nvarchar,
    BranchName nvarchar,
    CentralBranchID int,
    CreationDate datetime,
    IPAddress nvarchar,
    PortNumber int
);

CREATE TABLE qmChat (
    ChatID INTEGER PRIMARY KEY AUTOINCREMENT,
    Message nvarchar,
    ReceiverTerminalID int NOT NULL,
    ReceiverUserID int NOT NULL,
    SendDate datetime NOT NULL,
    SenderTerminalID int NOT NULL,
    SenderUserID int NOT NULL
);

CREATE TABLE qmConfig (
    ConfigID INTEGER PRIMARY KEY AUTOINCREMENT,
    HQIP nvarchar,
    MobileDescription nvarchar,
    MobileFeedbackOn bit,
    MobileSenderID nvarchar,
    MobileServerKey nvarchar,
    MobileTitle nvarchar
);

CREATE TABLE qmConnection (
    ConnectionID INTEGER PRIMARY KEY AUTOINCREMENT,
    DeviceID int NOT NULL,
    DeviceType nvarchar,
    Token nvarchar
);

CREATE TABLE qmCounterDisplay (
    CounterDisplayID INTEGER PRIMARY KEY AUTOINCREMENT,
    ArabicTime bit,
    ArrowDirection int,
    Contrast int,
    DimmingTime int,
    DisplayID int,
    FakeID int,
    FlashCount int,
    ImageMethod int,
    InterfaceID int NOT NULL,
    LogoIMG nvarchar,
    Model nvarchar,
    Protocol nvarchar,
    RightToLeft bit,
    ScrollMessage nvarchar,
    ScrollMessageTime int,
    ShowServiceCode bit,
    ShowTerminalNo bit,
    StandartFont nvarchar,
    TerminalID int NOT NULL
);

CREATE TABLE qmCustomer (
    CustomerID INTEGER PRIMARY KEY AUTOINCREMENT,
    Address nvarchar,
    Country nvarchar,
    DeviceToken nvarchar,
    DeviceToken2 nvarchar,
    EMail nvarchar,
    GeneralNote nvarchar,
    HCID nvarchar,
    Name nvarchar,
    OTPCode nvarchar,
    Password nvarchar,
    Phone nvarchar,
    Surname nvarchar,
    UniqueID nvarchar
);

CREATE TABLE qmDigitalSignage (
    DigitalSignageID INTEGER PRIMARY KEY AUTOINCREMENT,
    BranchID int NOT NULL,
    DigitalSignageLocation nvarchar,
    DigitalSignageName nvarchar,
    IPAddress nvarchar,
    PortNumber int,
    QoSLock nvarchar,
    ScreenDesignID int
);

CREATE TABLE qmInterface (
    InterfaceID INTEGER PRIMARY KEY AUTOINCREMENT,
    BranchID int,
    IPAddress nvarchar,
    InterfaceName nvarchar,
    LineNumber int,
    Protocol nvarchar
);

CREATE TABLE qmKiosk (
    KioskID INTEGER PRIMARY KEY AUTOINCREMENT,
    BranchID int NOT NULL,
    IPAddress nvarchar,
    KioskLocation nvarchar,
    KioskName nvarchar,
    PortNumber int,
    QoSLock nvarchar,
    ScreenDesignID int
);

CREATE TABLE qmMDResponsibility (
    MDResponsibilityID INTEGER PRIMARY KEY AUTOINCREMENT,
    ArrowDirection int,
    FakeID int,
    InterfaceID int,
    MainDisplayID int NOT NULL,
    TerminalID int NOT NULL
);

CREATE TABLE qmMacro (
    MacroID INTEGER PRIMARY KEY AUTOINCREMENT,
    MacroName nvarchar,
    XMLField nvarchar
);

CREATE TABLE qmMainDisplay (
    MainDisplayID INTEGER PRIMARY KEY AUTOINCREMENT,
    ArabicTime bit,
    ArrowDirection int,
    Contrast int,
    DimmingTime int,
    FlashCount int,
    ImageMethod int,
    LogoIMG nvarchar,
    Model nvarchar,
    Protocol nvarchar,
    RightToLeft bit,
    RowID int,
    RowPiece int,
    ScrollMessage nvarchar,
    ScrollMessageTime int,
    ShowServiceCode bit,
    ShowTerminalNo bit,
    StandardFont nvarchar
);

CREATE TABLE qmMainDisplayFlash (
    MainDisplayFlashID INTEGER PRIMARY KEY AUTOINCREMENT,
    ArrowDirection int,
    MainDisplayID int NOT NULL,
    TerminalID int NOT NULL,
    TicketID int NOT NULL
);

CREATE TABLE qmScreenDesign (
    ScreenDesignID INTEGER PRIMARY KEY AUTOINCREMENT,
    CreationDate datetime,
    DesignName nvarchar,
    DesignSource nvarchar,
    DesignType int,
    LastEditDate datetime
);

CREATE TABLE qmSegment (
    SegmentID INTEGER PRIMARY KEY AUTOINCREMENT,
    AvgWaitingTime time,
    SegmentName nvarchar,
    SegmentPrefix nvarchar,
    SegmentPriority int,
    ServiceID int NOT NULL,
    TicketFinishNumber int NOT NULL,
    TicketStartNumber int NOT NULL
);

CREATE TABLE qmService (
    ServiceID INTEGER PRIMARY KEY AUTOINCREMENT,
    AvgWaitingTime time,
    Is24Hours bit NOT NULL,
    PauseEnd time,
    PauseStart time,
    Repeatable bit,
    Reset2Time time,
    ResetTime time,
    ScreenDesignID int,
    ServiceCode nvarchar,
    ServiceName nvarchar,
    ServicePrefix nvarchar,
    TicketFinishNumber int,
    TicketStartNumber int,
    WorkTimeFinish time,
    WorkTimeStart time
);

CREATE TABLE qmStatus (
    StatusID INTEGER PRIMARY KEY AUTOINCREMENT,
    StatusColor nvarchar,
    StatusName nvarchar
);

CREATE TABLE qmSurveyFill (
    SurveyFillID INTEGER PRIMARY KEY AUTOINCREMENT,
    TicketID int NOT NULL
);

CREATE TABLE qmTerminal (
    TerminalID INTEGER PRIMARY KEY AUTOINCREMENT,
    AutoTransferTerminalID int,
    BranchID int NOT NULL,
    BreakStatusID int,
    CloseStatusID int,
    ExitStatusID int,
    Floor int,
    IPAddress nvarchar,
    MacroID int,
    NextCallStatusID int,
    NoShowStatusID int,
    ParkStatusID int,
    ReadyStatusID int,
    RecallStatusID int,
    TerminalLocation nvarchar,
    TerminalName nvarchar,
    TerminalNumber int,
    TransferRuleGroupID int,
    TransferStatusID int
);

CREATE TABLE qmTerminalConnection (
    TerminalConnectionID INTEGER PRIMARY KEY AUTOINCREMENT,
    ConnectionID nvarchar,
    TerminalID int NOT NULL,
    UserID int NOT NULL
);

CREATE TABLE qmTicket (
    TicketID INTEGER PRIMARY KEY AUTOINCREMENT,
    AppointmentID int,
    AutoTransferRuleID int,
    BranchID int NOT NULL,
    CalledTerminalID int,
    CalledUserID int,
    CallingTime datetime,
    CustomerID int,
    EndTime datetime,
    IsPrinted bit,
    NoShow bit,
    PrintTime datetime NOT NULL,
    SegmentID int,
    ServiceID int,
    TicketNote nvarchar,
    TicketNumber int,
    TicketPrefix nvarchar
);

CREATE TABLE qmTicketHistory (
    TicketHistoryID INTEGER PRIMARY KEY AUTOINCREMENT,
    ActionEndTime datetime,
    ActionTime datetime NOT NULL,
    IsCalled bit,
    TakedAction nvarchar,
    TerminalID int NOT NULL,
    TicketID int NOT NULL
);

CREATE TABLE qmTransfer (
    TransferID INTEGER PRIMARY KEY AUTOINCREMENT,
    FirstCallTime time,
    TerminalID int,
    TicketID int,
    TransferCallTime time,
    TransferCalled bit,
    TransferTerminalID int,
    TransferTime time
);

CREATE TABLE qmTransferRule (
    TransferRuleID INTEGER PRIMARY KEY AUTOINCREMENT,
    IsTerminal bit NOT NULL,
    TransferID int NOT NULL,
    TransferRuleGroupID int NOT NULL
);

CREATE TABLE qmTransferService (
    TransferServiceID INTEGER PRIMARY KEY AUTOINCREMENT,
    CalledTerminalID int,
    FirstCallTime time,
    TerminalID int,
    TicketID int,
    TransferCallTime time,
    TransferCalled bit,
    TransferSegmentID int,
    TransferTime time
);

CREATE TABLE qmUser (
    UserID INTEGER PRIMARY KEY AUTOINCREMENT,
    CorporateNumber nvarchar,
    CreatedUserID int,
    CreationDate datetime,
    FullName nvarchar,
    Gender nvarchar,
    Password nvarchar,
    ProfilePicture nvarchar,
    UserRoleID int,
    Username nvarchar
);

INSERT INTO qmConfig (ConfigID, HQIP) VALUES (1, '');
