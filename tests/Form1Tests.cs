/*
 * Drives Form1 without showing it: before each test the CHome registry keys are wiped and laid
 * again by PhoneRegistry.Lay, then the Load event is raised by reflection and the form's private
 * fields are read by name to press keys, click menu items and read the lists. Apply's effect is
 * checked by reading back the registry values through Written. Message boxes are caught by a timer
 * that reads the box's text and closes it, so a test can assert on a message while the action
 * blocks. The data files beside the assembly are moved or edited only inside try blocks, and
 * finally puts them back for later tests.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace CHome_Tweaker {
    public class Form1Tests {
        /// <summary>
        /// The folder of the assembly that holds Form1; the tests look for CHomeSettings.xml and
        /// CHomeSettingsImgs.dat there.
        /// </summary>
        private static readonly string AppDir = Path.GetDirectoryName(typeof(Form1).Assembly.Location);
        /// <summary>
        /// Non-public instance members, which covers both Form1's private fields and the protected
        /// OnLoad and OnKeyDown.
        /// </summary>
        private const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;

        public Form1Tests() {
            // xUnit builds a new instance for each test, so every test starts from the laid
            // registry; false keeps a missing key from throwing.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\CHome", false);
            // Removing Security\CHome means the DefaultSettings copy exists only after a test
            // applies, which Written relies on.
            Registry.LocalMachine.DeleteSubKeyTree(@"Security\CHome", false);
            PhoneRegistry.Lay();
        }

        private static T Get<T>(Form1 form, string name) {
            // A misspelled field name makes GetField return null, and the call then throws
            // NullReferenceException.
            return (T)typeof(Form1).GetField(name, Hidden).GetValue(form);
        }

        // Raises the form's Load event, as showing it would, on a form that isn't shown.
        private static Form1 Loaded() {
            Form1 form = new Form1();
            // OnLoad is protected on Form, so it is looked up on Form and invoked directly.
            typeof(Form).GetMethod("OnLoad", Hidden).Invoke(form, new object[] { EventArgs.Empty });
            return form;
        }

        // Runs the action and returns the text of the message box it shows, closing the box. DoEvents
        // first takes up the quit that an earlier Application.Exit() left queued, which would end
        // the box at once.
        private static string MessageOf(Action action) {
            string text = null;
            // A Windows Forms timer ticks on the message loop that the modal box runs, so the
            // handler can act while the action is still blocked inside the box.
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += delegate {
                foreach (Form box in Application.OpenForms) {
                    // The box is matched by its type name and its text is read from a non-public
                    // field.
                    if (box.GetType().Name != "MessageBoxForm") continue;
                    text = box.GetType().GetField("msgbox_text", Hidden).GetValue(box).ToString();
                    // Stopping before closing keeps a later tick from searching again; if no box
                    // ever appears, text stays null.
                    timer.Stop();
                    box.Close();
                    break;
                }
            };
            timer.Start();
            Application.DoEvents();
            action();
            // Also stops the timer when the action showed no box.
            timer.Dispose();
            return text;
        }

        private static void Press(ListView lv, Keys key) {
            // Calling OnKeyDown runs the list's key handlers without focus or a window.
            typeof(Control).GetMethod("OnKeyDown", Hidden).Invoke(lv, new object[] { new KeyEventArgs(key) });
        }

        private static string[] Shown(ListView lv) {
            string[] texts = new string[lv.Items.Count];
            // A checked item reads as "+Home", an unchecked one as "-Calendar".
            for (int i = 0; i < texts.Length; i++) texts[i] = (lv.Items[i].Checked ? "+" : "-") + lv.Items[i].Text;
            return texts;
        }

        // What Apply writes: both copies of Plugins and Pages, then each page's Disabled.
        private static string Written() {
            string written = "";
            foreach (string path in new[] { @"SOFTWARE\Microsoft\CHome", @"Security\CHome\DefaultSettings" }) {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(path);
                // Each existing key adds "Plugins Pages "; before any Apply only the first path
                // exists, since the constructor deleted Security\CHome.
                if (key != null) written += key.GetValue("Plugins") + " " + key.OpenSubKey("Settings").GetValue("Pages") + " ";
            }
            foreach (string page in new[] { "Home", "Messages", "Weather", "Calendar", "Photos" }) {
                // Disabled of each plugin in a fixed order, giving parts such as "Home=1".
                written += page + "=" + Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\CHome\" + page).GetValue("Disabled") + " ";
            }
            return written.Trim();
        }

        [Fact]
        public void LanguageComesFromCurLangAndFallsBackTo1033() {
            // 1049 gives the Cyrillic texts checked below; 1031 has no texts of its own, so those
            // of 1033 are shown.
            Registry.CurrentUser.CreateSubKey("MUI").SetValue("CurLang", "1049");
            Form1 form = Loaded();
            Assert.Equal("Настройки CHome", form.Text);
            Assert.Equal("Применить", Get<MenuItem>(form, "menuItemApply").Text);
            Assert.Equal("Общие страницы", Get<MenuItem>(form, "menuItemCommonPages").Text);
            Assert.Equal("Страницы:", Get<Label>(form, "label1").Text);
            Assert.Equal("Главная", Get<ListView>(form, "listView1").Items[0].Text);

            Registry.CurrentUser.CreateSubKey("MUI").SetValue("CurLang", "1031");
            form = Loaded();
            Assert.Equal("CHome Settings", form.Text);
            Assert.Equal("Settings Pages", Get<MenuItem>(form, "menuItemSettingsPages").Text);
            Assert.Equal("Home", Get<ListView>(form, "listView1").Items[0].Text);
        }

        [Fact]
        public void CommonPagesFollowPluginsWithNamesChecksAndIcons() {
            ListView listView1 = Get<ListView>(Loaded(), "listView1");
            // Weather shows its LocName, and Calendar is the only unchecked item because Lay sets
            // Disabled to 1 for it alone.
            Assert.Equal(new[] { "+Home", "+Messages", "+Weather forecast", "-Calendar", "+Photos" }, Shown(listView1));
            Assert.Equal(5, listView1.SmallImageList.Images.Count);
            // Icons follow position: the item at index i uses image i.
            for (int i = 0; i < 5; i++) Assert.Equal(i, listView1.Items[i].ImageIndex);
        }

        [Fact]
        public void SettingsPagesTakeNamesAndChecksFromTheXmlOrTheirSubkeys() {
            // Pages: Clock;dSound;Wifi;dBluetooth;dVpn, where only Clock and Sound are in the XML;
            // Nfc has neither an entry there nor a subkey.
            RegistryKey settings = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\CHome\Settings");
            // Nfc has neither an XML entry nor a subkey, so it shows under its bare name and
            // checked.
            settings.SetValue("Pages", settings.GetValue("Pages") + ";Nfc");
            Assert.Equal(new[] { "+Clock", "-Sound", "+Wireless", "-Bluetooth radio", "-Vpn", "+Nfc" }, Shown(Get<ListView>(Loaded(), "listView2")));
            // Loading must not create a key from the name with its first letter cut; only a
            // leading "d" is a mark.
            Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\CHome\Settings\fc"));

            // An empty Pages value leaves the list empty and the common pages shown.
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\CHome\Settings").SetValue("Pages", "");
            Form1 form = Loaded();
            Assert.Empty(Get<ListView>(form, "listView2").Items);
            // Right on an empty list must not throw, and listView1 keeps its five items.
            Press(Get<ListView>(form, "listView2"), Keys.Right);
            Assert.Equal(5, Get<ListView>(form, "listView1").Items.Count);
        }

        [Fact]
        public void LeftAndRightMoveTheFocusedPageAndKeepEveryCheck() {
            ListView listView1 = Get<ListView>(Loaded(), "listView1");
            string[] loaded = Shown(listView1);
            // Calendar at index 3 swaps with Photos on Right; a second Right at the end changes
            // nothing, Left restores the order, and Left at index 0 changes nothing.
            listView1.Items[3].Focused = true;
            Press(listView1, Keys.Right);
            Assert.Equal(new[] { "+Home", "+Messages", "+Weather forecast", "+Photos", "-Calendar" }, Shown(listView1));
            Press(listView1, Keys.Right);
            Assert.Equal("-Calendar", Shown(listView1)[4]);
            Press(listView1, Keys.Left);
            Assert.Equal(loaded, Shown(listView1));
            listView1.Items[0].Focused = true;
            Press(listView1, Keys.Left);
            Assert.Equal(loaded, Shown(listView1));
        }

        [Fact]
        public void SwitchBringsTheOtherListToTheFront() {
            Form1 form = Loaded();
            MenuItem common = Get<MenuItem>(form, "menuItemCommonPages"), settings = Get<MenuItem>(form, "menuItemSettingsPages");
            settings.PerformClick();
            Assert.True(settings.Checked);
            Assert.False(common.Checked);
            // Child index 0 is the front of the form's z-order.
            Assert.Equal(0, form.Controls.GetChildIndex(Get<ListView>(form, "listView2")));
            common.PerformClick();
            Assert.True(common.Checked);
            Assert.False(settings.Checked);
            Assert.Equal(0, form.Controls.GetChildIndex(Get<ListView>(form, "listView1")));
        }

        [Fact]
        public void ApplyWritesTheOrderAndChecksOfBothLists() {
            Form1 form = Loaded();
            ListView listView1 = Get<ListView>(form, "listView1"), listView2 = Get<ListView>(form, "listView2");
            listView1.Items[0].Checked = false;
            listView1.Items[3].Checked = true;
            listView1.Items[1].Focused = true;
            // Messages moves right past Weather, giving Home;Weather;Messages;Calendar;Photos;
            // with Home unchecked and Calendar checked, Home gets Disabled 1 and the rest 0.
            Press(listView1, Keys.Right);
            // Only Wireless is left unchecked, so Wifi is written as "dWifi" and Sound, Bluetooth
            // and Vpn lose their "d".
            foreach (ListViewItem item in listView2.Items) item.Checked = item.Text != "Wireless";
            Get<MenuItem>(form, "menuItemApply").PerformClick();
            Assert.Equal("Home;Weather;Messages;Calendar;Photos Clock;Sound;dWifi;Bluetooth;Vpn"
                + " Home;Weather;Messages;Calendar;Photos Clock;Sound;dWifi;Bluetooth;Vpn"
                + " Home=1 Messages=0 Weather=0 Calendar=0 Photos=0", Written());
        }

        [Fact]
        public void ApplyIsRefusedWithAListAllUncheckedAndCancelWritesNothing() {
            // Taken before the form loads: only the first registry copy and the Disabled values
            // exist.
            string loaded = Written();
            Form1 form = Loaded();
            foreach (ListViewItem item in Get<ListView>(form, "listView2").Items) item.Checked = false;
            Assert.Equal("At least one item must be checked!", MessageOf(() => Get<MenuItem>(form, "menuItemApply").PerformClick()));
            Assert.Equal(loaded, Written());
            // After the refusal both menus stay enabled, so editing can go on.
            Assert.True(Get<MenuItem>(form, "menuItemSwitch").Enabled);
            Assert.True(Get<MenuItem>(form, "menuItemAction").Enabled);

            Get<ListView>(form, "listView1").Items[0].Checked = false;
            // An edit followed by Cancel must leave the registry as it was loaded.
            Get<MenuItem>(form, "menuItemCancel").PerformClick();
            Assert.Equal(loaded, Written());
        }

        [Fact]
        public void StartIsRefusedWithoutItsDataOrPages() {
            // Without Plugins the start is refused; Lay then writes the value again for the checks
            // below.
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\CHome").DeleteValue("Plugins");
            Assert.Equal("CHome isn't installed. Program will be closed.", MessageOf(() => Loaded()));
            PhoneRegistry.Lay();

            foreach (string name in new[] { "CHomeSettings.xml", "CHomeSettingsImgs.dat" }) {
                string path = Path.Combine(AppDir, name);
                // Each file is moved aside in turn, and finally moves it back even when the
                // assertion fails.
                File.Move(path, path + ".away");
                try {
                    Assert.Equal(name + " hasn't been found. Program will be closed.", MessageOf(() => Loaded()));
                }
                finally {
                    File.Move(path + ".away", path);
                }
            }

            string xmlPath = Path.Combine(AppDir, "CHomeSettings.xml"), xml = File.ReadAllText(xmlPath);
            // Lowers the version attribute of the XML so that loading refuses it; finally writes
            // the original text back.
            File.WriteAllText(xmlPath, xml.Replace("ver=\"1.1\"", "ver=\"1.0\""));
            try {
                Assert.Equal("The version of CHomeSettings.xml isn't supported", MessageOf(() => Loaded()));
            }
            finally {
                File.WriteAllText(xmlPath, xml);
            }
        }
    }
}
