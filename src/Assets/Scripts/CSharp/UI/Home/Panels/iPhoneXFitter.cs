namespace Renvivel.iPhoneXFitter
{
    // Tells whether the app runs on an iPhone X, whose screen needs extra insets.
    public static class iPhoneXFitter
    {
        public static bool isIphoneX
        {
            get
            {
#if UNITY_IOS
                return UnityEngine.iOS.Device.generation == UnityEngine.iOS.DeviceGeneration.iPhoneX;
#else
                return false;
#endif
            }
        }
    }
}
