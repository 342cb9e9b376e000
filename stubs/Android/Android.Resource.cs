// Stand-in for Android.Resource and Android.Manifest (Mono.Android): the framework's own resource
// ids and permission names that the app names.
namespace Android
{
    public sealed partial class Resource
    {
        public static class Id
        {
            public const int Content = 0x01020002, Text1 = 0x01020014, Text2 = 0x01020015, Home = 0x0102002c, Icon = 0x01020006, Title = 0x01020016;
        }

        public static class Layout
        {
            public const int SimpleListItem1 = 0x01090003, SimpleListItem2 = 0x01090004, SimpleSpinnerItem = 0x01090008,
                SimpleSpinnerDropDownItem = 0x01090009, SimpleDropDownItem1Line = 0x0109000a, SelectDialogItem = 0x01090011;
        }

        public static class Attribute
        {
            public const int StatePressed = 0x010100a7, StateSelected = 0x010100a1, StateChecked = 0x010100a0,
                StateEnabled = 0x0101009e, StateFocused = 0x0101009c, StateActivated = 0x010102fe;
        }

        public static class Color
        {
            public const int Transparent = 0x0106000d, White = 0x0106000b, Black = 0x0106000c;
        }

        public static class String
        {
            public const int Ok = 0x0104000a, Cancel = 0x01040000, Yes = 0x01040013, No = 0x01040009;
        }
    }

    public static class Manifest
    {
        public static class Permission
        {
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE",
                WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE", RecordAudio = "android.permission.RECORD_AUDIO",
                Camera = "android.permission.CAMERA", ReadPhoneState = "android.permission.READ_PHONE_STATE";
        }
    }
}
