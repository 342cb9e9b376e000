namespace Veltelio.UnityWebService.Client
{
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum ActivityType
    {
        Unknown = 0,
        Todo = 1,
        Arrangement = 2,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum AlarmSeverity
    {
        Informative = 0,
        Success = 1,
        Low = 2,
        Medium = 3,
        High = 4,
        Critical = 5,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum AlarmStateCodes
    {
        Inactive = 0,
        Active = 7,
        EmergencyCall = 10,
        AlarmCall = 50,
        Present = 88,
        Assistance = 110,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum AlarmTypeCodes
    {
        Unknown = 0,
        GeneralAlarm = 1,
        PatientSignalAlarm = 2,
        FixedSocialCareAlarm = 4,
        Obsolete5 = 5,
        MobileAssaultAlarm = 6,
        FixedAssaultAlarm = 7,
        HighTemperatureAlarm = 8,
        LowTemperatureAlarm = 9,
        WanderingAlarm = 10,
        MobileSocialCareAlarm = 11,
        OutOfBedAlarm = 12,
        GpsTrackingAlarm = 13,
        MobileAssistanceAlarm = 14,
        OutOfRoomAlarm = 15,
        FireAlarm = 47,
        NotClosedAlarm = 899,
        NotOutOfBedAlarm = 900,
        InactivityAlarm = 901,
        Obsolete902 = 902,
        SoundLevelAlarm = 903,
        EpilepsyAlarm = 904,
        LowFoodIntakeAlarm = 905,
        PronePositionAlarm = 906,
        IncontinenceAlarm = 907,
        NotBackInBedAlarm = 908,
        StoveGuardAlarm = 909,
        WaterLeakageAlarm = 910,
        UprightInBedAlarm = 911,
        ActivityAlarm = 912,
        PersonEntersRoomAlarm = 913,
        OutOfChairAlarm = 914,
        TooLongGoneAlarm = 915,
        AbsenceAlarm = 916,
        MedicineNotTakenAlarm = 917,
        MedicinesNotTakenAlarm = 918,
        MedicineSoonEmptyAlarm = 919,
        MedicineEmptyAlarm = 920,
        RespirationRateAlarm = 921,
        OxygenSaturationAlarm = 922,
        OfflineAlert = 950,
        BatteryLowAlert = 951,
        BatteryFailureAlert = 952,
        JammedAlert = 953,
        PowerFailureAlert = 954,
        TamperAlert = 955,
        LowSignalAlert = 956,
        CriticallyLowBatteryAlert = 957,
        MalfunctionAlert = 966,
        LoggedOutAlert = 980,
        HighEnergyAlert = 981,
        LowEnergyAlert = 982,
        LoadErrorAlert = 984,
        MaintenanceNeededAlert = 1001,
        PowerOverloadAlert = 1002,
        ConfigurationAlert = 1003,
        OutdatedSoftwareAlert = 1004,
        PowerOffAlert = 1005,
        LightsOnMiracle = 10003,
        LightsOffMiracle = 10004,
        LockedMiracle = 10007,
        UnlockedMiracle = 10008,
        DoorCallMiracle = 10009,
        OpenMiracle = 10010,
        ClosedMiracle = 10011,
        VideoSupervisionMiracle = 10012,
        DigitalSupervisionMiracle = 10013,
        MedicineTakenMiracle = 10014,
        PresentMiracle = 10015,
        TwoWaySpeechMiracle = 10016,
        RegularCallMiracle = 10017,
        SocialCareAlarmCallMiracle = 10018,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum AntennaMode
    {
        Internal = 0,
        External = 1,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum ArticleType
    {
        Unknown = 0,
        News = 1,
        NewsLetter = 2,
        Benefit = 3,
        Informational = 4,
        NewsLetterItem = 5,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    [System.Flags]
    public enum AudioVideoTransport
    {
        Undefined = 0,
        Sip = 1,
        Gsm = 2,
        Http = 4,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    [System.Flags]
    public enum AutomaticPresenceFlag
    {
        Off = 0,
        SetPresence = 1,
        SetInactive = 2,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum Availability
    {
        Available = 0,
        Vacation = 1,
        Unavailable = 2,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum BookingPeriodScheme
    {
        OneTimeDate = 1,
        OneTimeDateAndTime = 2,
        OneTimePeriodDate = 3,
        OneTimePeriodDateAndTime = 4,
        RecurringWeekly = 5,
        OneTimeCheckInCheckOut = 6,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum CallCategory
    {
        DoorPhone = 1,
        TwoWaySpeech = 2,
        Supervision = 3,
        RegularConversation = 4,
        SocialCareAlarm = 5,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum CallConnectType
    {
        Direct = 1,
        ServerCallback = 3,
        Session = 4,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum ConfigurationUpdateMode
    {
        PollFromClient = 0,
        PushFromServer = 1,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum ControllerModel
    {
        Unknown = 0,
        SC1 = 1,
        X1 = 2,
        Raspberry = 3,
        Smartly = 4,
        Virtual = 5,
        ClimaxGx8 = 6,
        Develco = 7,
        ClimaxPwsr = 8,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum CreateJournalEntryBadRequestErrorCode
    {
        Other = 1,
        PersonalIdentityNumberForUserRequired = 2,
        TargetUserDoesNotExist = 3,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum DayOfWeek
    {
        Sunday = 0,
        Monday = 1,
        Tuesday = 2,
        Wednesday = 3,
        Thursday = 4,
        Friday = 5,
        Saturday = 6,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum DeviceTech
    {
        XComfort = 0,
        ZWave = 1,
        Obsolete2 = 2,
        Obsolete3 = 3,
        TwoN = 4,
        KNX = 5,
        Safemate = 6,
        Bluetooth = 7,
        Smartly = 8,
        CareTech = 9,
        ELTek = 10,
        BeKey = 11,
        Verisure = 12,
        ClimaxMx8 = 13,
        SC1 = 14,
        Axis = 15,
        DLink = 16,
        Hikvision = 17,
        Ycam = 18,
        Foscam = 19,
        InStar = 20,
        SIO4R = 21,
        DoorBird = 22,
        MeshTech = 23,
        Netatmo = 24,
        WestMile = 25,
        ACTi = 26,
        ZWay = 27,
        NetworkDevice = 28,
        Brickcom = 29,
        SmarterThings = 30,
        Wanscam = 31,
        LinkSys = 32,
        Dahua = 33,
        WebcamsTravel = 34,
        IrControlledHeatPump = 35,
        ObsoleteScaip = 36,
        Vivotek = 37,
        ClimaxGx8 = 38,
        TPLink = 39,
        NewXcomfort = 40,
        RoomMate = 41,
        DoroCare = 42,
        Tunstall = 43,
        AVtech = 44,
        PhilipsHue = 45,
        IntegrationPartner = 46,
        Sonos = 47,
        H7 = 48,
        Unfi = 49,
        GeneralScaip = 50,
        Milesight = 51,
        Cedel = 52,
        YR = 53,
        ZigBee = 54,
        ClimaxAlarmHub = 55,
        Lutron = 56,
        Vayyar = 57,
        Grandstream = 58,
        Lux = 59,
        Virtual = 1000,
        Unknown = 1001,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum DeviceType
    {
        Invalid = 0,
        Text = 1,
        Timer = 4,
        Thermostat = 7,
        Relay = 8,
        TempSensor = 10,
        Switch = 11,
        Delay = 13,
        IR_Out = 14,
        RS232_OUT = 16,
        HTTPRequest = 17,
        RS232_IN = 20,
        Dimmer = 21,
        Memory = 23,
        Socket = 24,
        Macro = 25,
        IO = 28,
        Buffer = 29,
        MemoryString = 31,
        ExtThermostat = 34,
        TwelveChannel = 36,
        Mq = 38,
        HeatRelay = 39,
        ElectricCarCharger = 40,
        Smartmeter = 41,
        Door = 1000,
        Lock = 1001,
        Alarm = 1002,
        Meter = 1003,
        Usage = 1004,
        InternalLock = 1005,
        HeatPump = 1006,
        AssaultAlarm = 1036,
        SocialCareAlarm = 1037,
        Camera = 1038,
        Tracker = 1039,
        Beacon = 1040,
        TrackerLargeButton = 1041,
        MotionDetector = 1042,
        DoorSensor = 1043,
        PullCord = 1044,
        SmokeDetector = 1045,
        FallDetector = 1046,
        WaterLeakageSensor = 1048,
        DoorPhone = 1049,
        SupervisionSensor = 1050,
        AlarmTriggerWithVoice = 1051,
        TrackingTag = 1052,
        MultiDetector = 1053,
        PillDispenser = 1054,
        AudioDevice = 1055,
        AlarmReceiver = 1056,
        Speaker = 1057,
        ClientApplication = 10000,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum DoorLockMode
    {
        Locked = 0,
        Unlocked = 1,
        UnlockedTwoSided = 2,
        LockedTwoSided = 3,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum EventCategory
    {
        Unknown = 0,
        Alarm = 1,
        Alert = 2,
        Other = 3,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum EventLogAttachmentType
    {
        ImageAttachmentType = 0,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum EventNotificationChannel
    {
        Push = 1,
        Socket = 2,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum ExternalDeviceType
    {
        Default = 0,
        Temperature = 1,
        Motion = 2,
        Fire = 3,
        Relay = 4,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum FirmwareUpdateAdvice
    {
        NotNeeded = 0,
        Recommended = 1,
        Required = 2,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum FirmwareUpdateState
    {
        NotStarted = 0,
        InProgress = 1,
        CompleteSuccess = 2,
        CompleteFailure = 3,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum GuiType
    {
        GenericHomeAutomation = 0,
        SmartlyHomeAutomation = 1,
        Obsolete2 = 2,
        WelfareInfoPanel = 3,
        WelfareRoomPanel = 4,
        WelfareHcWcPanel = 5,
        WelfareSingleRoomCamera = 6,
        WelfareMultiRoomCamera = 7,
        Obsolete8 = 8,
        Obsolete9 = 9,
        Custom = 10000,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    [System.Flags]
    public enum ImageMode
    {
        Clear = 1,
        Anonymous = 2,
        Night = 4,
        ClearNight = 5,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum InOut
    {
        Off = 0,
        Exit = 1,
        Enter = 2,
        All = 3,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum IpsLogLevel
    {
        Normal = 0,
        Verbose = 1,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum JournalCategory
    {
        Unspecified = 0,
        SocialCareAlarm = 1,
        Localization = 2,
        DigitalSupervision = 3,
        PatientSignal = 4,
        Medication = 5,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum JournalOption
    {
        Never = 0,
        Optional = 1,
        Required = 2,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum MediaFunctionFormat
    {
        SC1 = 0,
        GC = 1,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum MediaFunctionType
    {
        STANDBY = 0,
        OFF = 1,
        ON = 2,
        VOL_INC = 3,
        VOL_DEC = 4,
        CH_INC = 5,
        CH_DEC = 6,
        KEY0 = 7,
        KEY1 = 8,
        KEY2 = 9,
        KEY3 = 10,
        KEY4 = 11,
        KEY5 = 12,
        KEY6 = 13,
        KEY7 = 14,
        KEY8 = 15,
        KEY9 = 16,
        HOME = 17,
        MENU = 18,
        MENU_UP = 19,
        MENU_DOWN = 20,
        MENU_LEFT = 21,
        MENU_RIGHT = 22,
        MENU_OK = 23,
        EXIT = 24,
        BACK = 25,
        PLAY = 26,
        STOP = 27,
        PAUSE = 28,
        RECORD = 29,
        PREV = 30,
        NEXT = 31,
        FFW = 32,
        REV = 33,
        SRC1 = 34,
        SRC2 = 35,
        SRC3 = 36,
        SRC4 = 37,
        SRC5 = 38,
        SRC6 = 39,
        SRC7 = 40,
        SRC8 = 41,
        SRC9 = 42,
        INFO = 43,
        TV = 44,
        TEXT = 45,
        TVGUIDE = 46,
        PORTAL = 47,
        RED = 48,
        GREEN = 49,
        YELLOW = 50,
        BLUE = 51,
        MUTE = 52,
        DVR = 53,
        ASPECT = 54,
        IRIS = 55,
        SONOSID = 56,
        ON_ACTION = 57,
        OFF_ACTION = 58,
        BTN_3D = 59,
        NA = -1,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum MediaType
    {
        TV = 0,
        DECODER = 1,
        AMPLIFIER = 2,
        PROJECTOR = 3,
        SWITCH = 4,
        TUNER = 5,
        DVD = 6,
        APPLE_TV = 7,
        RECEIVER = 8,
        HDMI_SWITCH = 9,
        SONOS = 10,
        SONOS_CONVERTED = 11,
        NA = -1,
    }
}
