#pragma warning disable 108 // Xamarin project has Java.Lang.Object.Clone

#pragma warning disable

namespace Veltelio.UnityWebService.Client
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum MessageType
    {
        
        AlarmButtonPressed = 1,
        
        TrackingWiFi = 2,
        
        ManDown = 3,
        
        Periodic = 4,
        
        Tracking = 5,
        
        DeviceOn = 6,
        
        DeviceOff = 7,
        
        ChargingStarts = 8,
        
        NewAlarmPos = 9,
        
        BatteryLow = 10,
        
        GeofenceOut = 12,
        
        GeofenceIn = 13,
        
        DeviceReset = 14,
        
        ChargingEnds = 15,
        
        ConfigAck = 16,
        
        DeviceConnected = 17,
        
        BatteryLowReset = 45,
        
        FailedSelfCheck = 101,
        
        ResetProAlarms = 104,
        
        SelfCheckClear = 105,
        
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum OnHoliday
    {
        
        DontCare = 0,
        
        On = 1,
        
        Off = 2,
        
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum ProjectMetricEnergyGroup
    {
        
        Other = 0,
        
        Household = 1,
        
        Entertainment = 2,
        
        CarCharger = 3,
        
        Heating = 4,
        
        Light = 5,
        
        WaterHeater = 6,
        
        Apartment = 7,
        
        Ventilation = 8,
        
        Hottub = 9,
        
        Heatpump = 10,
        
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum ProjectMetricTimeResolution
    {
        
        Minute = 1,
        
        Hour = 2,
        
        Day = 3,
        
        Month = 5,
        
        Year = 6,
        
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum ProjectMetricType
    {
        
        Invalid = 0,
        
        RoomMode = 1,
        
        OutsideTemperature = 2,
        
        RoomMeasuredTemperature = 3,
        
        RoomSetTemperature = 4,
        
        Temperature = 5,
        
        HeatPower = 6,
        
        Energy = 7,
        
        Power = 8,
        
        MainMeter = 9,
        
        Humidity = 10,
        
        Rain = 11,
        
        Wind = 12,
        
        Light = 13,
        
        Audio = 14,
        
        Gas = 15,
        
        Pressure = 16,
        
        Time = 17,
        
        Current = 18,
        
        Voltage = 19,
        
        Angle = 20,
        
        Counter = 21,
        
        MainMeterCounter = 22,
        
        General = 99,
        
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum ProjectMetricUnit
    {
        
        NoUnit = 0,
        
        Celsius = 1,
        
        Watt = 2,
        
        KW = 3,
        
        KWh = 4,
        
        Percent = 5,
        
        Lux = 6,
        
        Mm = 7,
        
        DB = 8,
        
        Ppm = 9,
        
        Volt = 10,
        
        Ampere = 11,
        
        Bar = 12,
        
        PSI = 13,
        
        Seconds = 14,
        
        Minutes = 15,
        
        Hours = 16,
        
        Days = 17,
        
        Ms = 18,
        
        Degrees = 19,
        
        Times = 20,
        
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum ProjectPermission
    {
        
        Administrate = 2,
        
        ChangeOwner = 3,
        
        Configure = 4,
        
        Control = 5,
        
        Read = 6,
        
        List = 7,
        
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum ProjectRebuildAdvice
    {
        
        NotNeeded = 0,
        
        Recommended = 1,
        
        Required = 2,
        
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum ProjectRole
    {
        
        Owner = 10,
        
        Admin = 20,
        
        User = 30,
        
        Configurator = 40,
        
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum ProjectTag
    {
        
        ClientDevices = 0,
        
        FireCentral = 1,
        
        FixedSocialCareAlarms = 2,
        
        SmartHouse = 3,
        
        Obsolete4 = 4,
        
        ELock = 5,
        
        VideoSupervision = 6,
        
        IndoorPositioning = 7,
        
        DoorPhone = 8,
        
        PatientSignal = 9,
        
        ClimaxGx8 = 10,
        
        MobileSocialCareAlarms = 11,
        
        DigitalSupervision = 12,
        
        Care4Life = 13,
        
        MobileAssaultAlarms = 14,
        
        Obsolete15 = 15,
        
        IntegrationPartner = 16,
        
        HealthFacility = 17,
        
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum PushChannelType
    {
        
        Normal = 0,
        
        VoiceOverIp = 1,
        
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum ResourceType
    {
        
        Unknown = 0,
        
        Room = 1,
        
        Service = 2,
        
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum SipTransport
    {
        
        Udp = 0,
        
        Tcp = 1,
        
        Tls = 2,
        
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum SiteRole
    {
        
        Resident = 40,
        
        Admin = 41,
        
        Employee = 42,
        
        Relative = 44,
        
        Technical = 45,
        
        Integration = 46,
        
        ResponseCenter = 47,
        
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum StickyMode
    {
        
        Off = 0,
        
        Residence = 1,
        
        All = 2,
        
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    [System.FlagsAttribute]
    public enum TimerDays
    {
        
        None = 0,
        
        Sunday = 1,
        
        Monday = 2,
        
        Tuesday = 4,
        
        Wednesday = 8,
        
        Thursday = 16,
        
        Friday = 32,
        
        Saturday = 64,
        
        All = 127,
        
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum TraceSeverity
    {
        
        Info = 0,
        
        Warning = 1,
        
        Error = 2,
        
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum TrackingForMode
    {
        
        WanderersAndActiveAlarms = 0,
        
        TrackerLargeButtonAndActivAlarms = 1,
        
        All = 2,
        
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum UserConsentState
    {
        
        None = 0,
        
        Rejected = 1,
        
        Accepted = 2,
        
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum UserConsentType
    {
        
        ResidentRoleServiceTerms = 0,
        
        PeriodicUserExperienceSurvey = 100,
        
        SubscribeToImportProductUpdates = 101,
        
        ResidenceKeySafeKeeping = 1000,
        
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum UserProjectPermission
    {
        
        Administrate = 2,
        
        Configure = 4,
        
        Control = 5,
        
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum UserResidenceRole
    {
        
        Resident = 1,
        
        Owner = 2,
        
        Admin = 3,
        
        Guest = 4,
        
        Tenant = 5,
        
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum UserZoneType
    {
        
        Invalid = 0,
        
        ResidenceIn = 1,
        
        PrimaryAlarmCentralZone = 2,
        
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum ValidationMessageType
    {
        
        Info = 0,
        
        Warning = 1,
        
        Error = 2,
        
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum WallPanelType
    {
        
        Inside = 1,
        
        Outside = 2,
        
        HcWc = 3,
        
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum ZoneSubType
    {
        
        Unspecified = 0,
        
        Kitchen = 1,
        
        Bathroom = 2,
        
        Livingroom = 3,
        
        Bedroom = 4,
        
        Hall = 5,
        
        Basement = 6,
        
        Corridor = 7,
        
        Office = 8,
        
        Attic = 9,
        
        Storage = 10,
        
        RoomSection = 11,
        
        House = 1001,
        
        Apartment = 1002,
        
        Room = 1003,
        
        GeographicArea = 2001,
        
        BuildingArea = 2002,
        
        Building = 2003,
        
        BuildingSection = 2004,
        
        BuildingFloor = 2005,
        
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum ZoneType
    {
        
        SubZone = 0,
        
        Residence = 1,
        
        Area = 2,
        
        Root = 3,
        
    }
}

#pragma warning restore

#pragma warning restore
