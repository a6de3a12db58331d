// Stand-in for the phone, not part of the program: lays the registry that the phone's home screen
// leaves, so that the program has pages to show here. Under Mono the registry lives in files: HKLM
// under MONO_REGISTRY_PATH, HKCU under $HOME/.mono/registry.
using Microsoft.Win32;

namespace CHome_Tweaker {
    public static class PhoneRegistry {
        public static void Main() {
            Lay();
        }

        public static void Lay() {
            // Home, Messages and Calendar are described in CHomeSettings.xml; Weather has only its
            // LocName and Photos nothing but its name.
            RegistryKey cRegKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\CHome");
            cRegKey.SetValue("Plugins", "Home;Messages;Weather;Calendar;Photos");
            foreach (string plugin in cRegKey.GetValue("Plugins").ToString().Split(';')) {
                RegistryKey pRegKey = cRegKey.CreateSubKey(plugin);
                pRegKey.SetValue("Disabled", plugin == "Calendar" ? 1 : 0);
                if (plugin == "Weather") pRegKey.SetValue("LocName", "Weather forecast");
                pRegKey.Close();
            }
            cRegKey.Close();

            // Clock and Sound are described in the XML; Wifi, Bluetooth and Vpn only here, and a
            // leading "d" marks a disabled page.
            RegistryKey sRegKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\CHome\Settings");
            sRegKey.SetValue("Pages", "Clock;dSound;Wifi;dBluetooth;dVpn");
            sRegKey.CreateSubKey("Wifi").SetValue("TEXT1", "Wireless");
            sRegKey.CreateSubKey("Bluetooth").SetValue("TEXT1", "Bluetooth radio");
            sRegKey.CreateSubKey("Vpn");
            sRegKey.Close();

            RegistryKey muiRegKey = Registry.CurrentUser.CreateSubKey("MUI");
            muiRegKey.SetValue("CurLang", "1033");
            muiRegKey.Close();
        }
    }
}
