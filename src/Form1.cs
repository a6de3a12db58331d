/*
 * Lets the user enable, disable and reorder the plugins and settings pages listed in the registry,
 * then writes the choice back. Load reads the UI language from the registry, takes menu texts from
 * CHomeSettings.xml, and fills two checkable list views, one per registry list, each item with an
 * icon cut out of CHomeSettingsImgs.dat by byte range. Two dictionaries map each shown text back
 * to its registry name, so items can be reordered with the arrow keys and still be resolved by
 * their text. Apply rebuilds both semicolon-separated values in list order, writes them under two
 * keys each, notifies the shell through aygshell and exits.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Drawing;
using Microsoft.Win32;

namespace CHome_Tweaker {
    public partial class Form1 : System.Windows.Forms.Form {
        private XmlDocument xmlDoc = new XmlDocument();
        /// <summary>
        /// Folder of the running executable; the XML and image data files are looked up next to it.
        /// </summary>
        private readonly string AppDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
        /// <summary>
        /// Maps the text shown in listView1 to the plugin name stored in the registry, so Apply can
        /// rebuild the Plugins value from item texts whatever order the items end up in.
        /// </summary>
        private Dictionary<string, string> cHomeTable = new Dictionary<string, string>();
        /// <summary>
        /// Maps the text shown in listView2 to the page name without any "d" prefix; Apply decides
        /// the prefix from the item's check box.
        /// </summary>
        private Dictionary<string, string> settingsTable = new Dictionary<string, string>();
        /// <summary>
        /// Language id such as "1033"; XML language nodes are named "l" followed by it.
        /// </summary>
        private string currentMUI;
        private XmlElement xmlElem;
        /// <summary>
        /// Set in Load when the screen is at least 240 pixels wide; chooses the 22-pixel image
        /// lists and the "big" image ranges.
        /// </summary>
        private bool isQVGA = false;
        /// <summary>
        /// Only imageTo has an initializer, so imageFrom starts at 0 and the fallback range is
        /// bytes 0 to 828 until Load widens it to 829 to 2201. The range is used for entries that
        /// have no XML node.
        /// </summary>
        private int imageFrom, imageTo = 828;
        
        public Form1() {
            InitializeComponent();
        }

        [DllImport("aygshell.dll")]
        public static extern int SHOnPluginDataChange(ref Guid clsid);

        /// <summary>
        /// Both menus are disabled for the duration so the lists can't be switched or applied twice
        /// while the registry is written; Refresh repaints the disabled state before the work
        /// starts.
        /// </summary>
        private void menuItemApply_Click(object sender, EventArgs e) {
            menuItemSwitch.Enabled = false;
            menuItemAction.Enabled = false;
            Refresh();
            bool flagC = false, flagS = false;
            for (int i = 0; i < listView1.Items.Count; i++) {
                if (listView1.Items[i].Checked) {
                    flagC = true;
                    break;
                }
            }
            for (int i = 0; i < listView2.Items.Count; i++) {
                if (listView2.Items[i].Checked) {
                    flagS = true;
                    break;
                }
            }
            // Both lists need a checked item; otherwise nothing is written and the menus are
            // re-enabled.
            if (!flagC || !flagS) {
                MessageBox.Show("At least one item must be checked!", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                menuItemSwitch.Enabled = true;
                menuItemAction.Enabled = true;
                return;
            }

            // Every plugin goes into the Plugins value, checked or not, in the current list order;
            // the check box only sets the plugin's own Disabled flag (0 checked, 1 unchecked).
            string newCHomeVal = "";
            for (int i = 0; i < listView1.Items.Count; i++) {
                string val;
                // The item text is the key because reordering moves items away from the indexes
                // they had when the table was filled.
                cHomeTable.TryGetValue(listView1.Items[i].Text, out val);
                newCHomeVal += val + ";";
                RegistryKey tregkey = Registry.LocalMachine;
                tregkey = tregkey.CreateSubKey(@"SOFTWARE\Microsoft\CHome\" + val);
                if (listView1.Items[i].Checked) tregkey.SetValue("Disabled", 0);
                else tregkey.SetValue("Disabled", 1);
                tregkey.Close();
            }
            RegistryKey cRegKey = Registry.LocalMachine;
            RegistryKey securityRegKey = Registry.LocalMachine;
            cRegKey = cRegKey.CreateSubKey(@"SOFTWARE\Microsoft\CHome");
            securityRegKey = securityRegKey.CreateSubKey(@"Security\CHome\DefaultSettings");
            // Substring drops the trailing separator: items A and B give "A;B;" and store "A;B".
            // The same value goes to the Security\CHome\DefaultSettings key as well.
            cRegKey.SetValue("Plugins", newCHomeVal.Substring(0, newCHomeVal.Length - 1));
            securityRegKey.SetValue("Plugins", newCHomeVal.Substring(0, newCHomeVal.Length - 1));
            cRegKey.Close();
            securityRegKey.Close();

            // Unlike plugins, pages carry their state in the list itself: checked Foo and
            // unchecked Bar give "Foo;dBar".
            string newSettingsVal = "";
            for (int i = 0; i < listView2.Items.Count; i++) {
                string val;
                settingsTable.TryGetValue(listView2.Items[i].Text, out val);
                if (listView2.Items[i].Checked) newSettingsVal += val + ";";
                else newSettingsVal += "d" + val + ";";
            }
            RegistryKey sRegKey = Registry.LocalMachine;
            RegistryKey securityRegKey2 = Registry.LocalMachine;
            sRegKey = sRegKey.CreateSubKey(@"SOFTWARE\Microsoft\CHome\Settings");
            securityRegKey2 = securityRegKey2.CreateSubKey(@"Security\CHome\DefaultSettings\Settings");
            sRegKey.SetValue("Pages", newSettingsVal.Substring(0, newSettingsVal.Length - 1));
            securityRegKey2.SetValue("Pages", newSettingsVal.Substring(0, newSettingsVal.Length - 1));
            sRegKey.Close();
            securityRegKey2.Close();

            // Tells the shell through aygshell that plugin data changed, after both values are
            // written, then the program exits.
            Guid guid = new Guid("E9267CAB-02EE-4f37-8216-6BF6A8FF5A71");
            SHOnPluginDataChange(ref guid);  
            Application.Exit();
        }

        /// <summary>
        /// Both lists sit at the same position and size; bringing one to front and focusing it is
        /// the whole switch, and the menu checks mark which is shown.
        /// </summary>
        private void menuItemCommonPages_Click(object sender, EventArgs e) {
            menuItemCommonPages.Checked = true;
            menuItemSettingsPages.Checked = false;
            listView1.BringToFront();
            listView1.Focus();
        }

        private void menuItemSettingsPages_Click(object sender, EventArgs e) {
            menuItemCommonPages.Checked = false;
            menuItemSettingsPages.Checked = true;
            listView2.BringToFront();
            listView2.Focus();
        }

        private void Form1_Load(object sender, EventArgs e) {
            // On wide screens the larger image lists, the larger fonts and the second fallback
            // byte range are chosen before any image is loaded, so every icon added below matches
            // the list it goes into.
            if (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width >= 240) {
                imageFrom = 829;
                imageTo = 2201;
                isQVGA = true;
                listView1.SmallImageList = imageList3;
                listView2.SmallImageList = imageList4;
                listView1.Font = new Font("Tahoma", 10F, FontStyle.Regular);
                listView2.Font = new Font("Tahoma", 10F, FontStyle.Regular);
            }

            RegistryKey muiRegKey = Registry.CurrentUser;
            muiRegKey = muiRegKey.CreateSubKey("MUI");
            // CurLang falls back to "1033" when absent; if the XML has no node for that language,
            // the "l1033" node is used instead.
            currentMUI = muiRegKey.GetValue("CurLang", "1033").ToString();
            muiRegKey.Close();

            string xmlPath = AppDir + "\\CHomeSettings.xml";
            if (!File.Exists(xmlPath)) {
                MessageBox.Show("CHomeSettings.xml hasn't been found. Program will be closed.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                Application.Exit();
                return;
            }
            if(!File.Exists(AppDir + "\\CHomeSettingsImgs.dat")){
                MessageBox.Show("CHomeSettingsImgs.dat hasn't been found. Program will be closed.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                Application.Exit();
                return;
            }
            xmlDoc.Load(xmlPath);
            xmlElem = xmlDoc["CHomeSettings"];
            // Only a root element with ver="1.1" is accepted; any other value shows a message and
            // exits.
            if (xmlElem.Attributes["ver"].Value != "1.1") {
                MessageBox.Show("The version of CHomeSettings.xml isn't supported", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                Application.Exit();
                return;
            }

            XmlNode sett = xmlElem.SelectSingleNode("sett");
            XmlNode muis = sett.SelectSingleNode("mui"), tmui = muis.SelectSingleNode("l" + currentMUI);
            if(tmui == null){
                currentMUI = "1033";
                tmui = muis.SelectSingleNode("l" + currentMUI);
            }
            this.Text = tmui.Attributes["Title"].Value;
            menuItemAction.Text = tmui.Attributes["Action"].Value;
            menuItemApply.Text = tmui.Attributes["Apply"].Value;
            menuItemCancel.Text = tmui.Attributes["Cancel"].Value;
            menuItemSwitch.Text = tmui.Attributes["Switch"].Value;
            menuItemSettingsPages.Text = tmui.Attributes["SettingsPages"].Value;
            menuItemCommonPages.Text = tmui.Attributes["CommonPages"].Value;
            label1.Text = tmui.Attributes["Pages"].Value;

            XmlNode cHomePagesNode = sett.SelectSingleNode("CHomePages");

            RegistryKey regKey = Registry.LocalMachine;
            regKey = regKey.CreateSubKey(@"SOFTWARE\Microsoft\CHome");
            // The split keeps empty entries, so an empty or single-name value yields one element
            // and fails the next test: "" gives [""] and is reported as CHome not being installed,
            // while "A;B" gives two names.
            string[] currentPlugins = regKey.GetValue("Plugins", "").ToString().Split(';');
            regKey.Close();
            if (currentPlugins.Length > 1) {
                // One stream serves every GetImage call below; each call seeks to its own offset,
                // and the stream is closed after both lists are filled.
                Stream reader = File.Open(AppDir + "\\CHomeSettingsImgs.dat", FileMode.Open);
                for (int i = 0; i < currentPlugins.Length; i++) {
                    // A plugin named in the XML gets its localized text and image range from
                    // there; otherwise the registry's LocName (or the plugin name itself) and the
                    // fallback range are used.
                    XmlNode tempNode = cHomePagesNode.SelectSingleNode(currentPlugins[i]);
                    string loc;
                    if (tempNode == null) {
                        RegistryKey nRegKey = Registry.LocalMachine;
                        nRegKey = nRegKey.CreateSubKey(@"SOFTWARE\Microsoft\CHome\" + currentPlugins[i]);
                        loc = nRegKey.GetValue("LocName", currentPlugins[i]).ToString();
                        nRegKey.Close();
                        if (!isQVGA) imageList1.Images.Add(GetImage(reader, imageFrom, imageTo));
                        else imageList3.Images.Add(GetImage(reader, imageFrom, imageTo));
                    }
                    else {
                        loc = tempNode.SelectSingleNode("descr").SelectSingleNode("l" + currentMUI).Attributes["t"].Value;
                        if (!isQVGA) imageList1.Images.Add(GetImage(reader, Int32.Parse(tempNode.SelectSingleNode("img").SelectSingleNode("small").Attributes["f"].Value), Int32.Parse(tempNode.SelectSingleNode("img").SelectSingleNode("small").Attributes["t"].Value)));
                        else imageList3.Images.Add(GetImage(reader, Int32.Parse(tempNode.SelectSingleNode("img").SelectSingleNode("big").Attributes["f"].Value), Int32.Parse(tempNode.SelectSingleNode("img").SelectSingleNode("big").Attributes["t"].Value)));
                    }
                    // Each pass adds exactly one image and one item, so image index i belongs to
                    // item i. Shown texts must be unique because they are the table keys.
                    cHomeTable.Add(loc, currentPlugins[i]);
                    ListViewItem newItem = new ListViewItem();
                    newItem.Text = loc;
                    listView1.Items.Add(newItem);
                    listView1.Items[i].ImageIndex = i;
                    listView1.Items[i].BackColor = Color.White;
                    listView1.Items[i].ForeColor = Color.Black;
                    RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\CHome\" + currentPlugins[i]);
                    // A missing Disabled value counts as "0", so the plugin starts checked.
                    if (key.GetValue("Disabled", "0").ToString() == "0") {
                        listView1.Items[listView1.Items.Count - 1].Checked = true;
                    }
                    key.Close();

                }
                // Focusing the first item gives the arrow-key handler a focused item to move.
                listView1.Items[0].Focused = true;
                listView1.Items[0].Selected = true;
                
                XmlNode sPagesNode = sett.SelectSingleNode("SettingsPages");
                RegistryKey sRegKey = Registry.LocalMachine;
                sRegKey = sRegKey.CreateSubKey(@"SOFTWARE\Microsoft\CHome\Settings");
                // Empty entries are dropped here, so a trailing ";" or an empty value adds no
                // page.
                string[] csettings = sRegKey.GetValue("Pages", "").ToString().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                sRegKey.Close();
                for (int i = 0; i < csettings.Length; i++) {
                    bool enabled, prefixed;
                    enabled = prefixed = false;
                    XmlNode tempNode = null;
                    // SelectSingleNode takes the name as an XPath expression, and a name that
                    // isn't a valid expression throws; the empty catch leaves tempNode null so the
                    // lookups below still run.
                    try {
                        tempNode = sPagesNode.SelectSingleNode(csettings[i]);
                    }
                    catch { }
                    string setting;
                    if (tempNode == null) {
                        // Retry without the first character, the "d" that marks a disabled page:
                        // "dFoo" finds the node for Foo, and the page starts unchecked.
                        tempNode = sPagesNode.SelectSingleNode(csettings[i].Substring(1));
                        if (tempNode == null) {
                            sRegKey = Registry.LocalMachine;
                            sRegKey = sRegKey.CreateSubKey(@"SOFTWARE\Microsoft\CHome\Settings");
                            string[] subKeyNames = sRegKey.GetSubKeyNames();
                            sRegKey.Close();
                            foreach (var name in subKeyNames) {
                                // The page is enabled when a registry subkey matches the raw
                                // name, or the name has no "d" prefix.
                                if (string.Equals(name, csettings[i], StringComparison.OrdinalIgnoreCase)) {
                                    enabled = true;
                                    break;
                                }
                            }
                            if (csettings[i][0] != 'd') enabled = true;
                            // An enabled page reads its TEXT1 from the subkey of its full name; a
                            // disabled one from the subkey without the "d". For example "dFoo",
                            // with no subkey named "dFoo", reads Settings\Foo and shows "Foo" if
                            // TEXT1 is absent.
                            if (enabled) {
                                sRegKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\CHome\Settings\" + csettings[i]);
                                setting = sRegKey.GetValue("TEXT1", csettings[i]).ToString();
                            }
                            else {
                                sRegKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\CHome\Settings\" + csettings[i].Substring(1));
                                setting = sRegKey.GetValue("TEXT1", csettings[i].Substring(1)).ToString();
                                prefixed = true;
                            }
                            sRegKey.Close();
                            if (!isQVGA) imageList2.Images.Add(GetImage(reader, imageFrom, imageTo));
                            else imageList4.Images.Add(GetImage(reader, imageFrom, imageTo));
                        }
                        else {
                            setting = tempNode.SelectSingleNode("descr").SelectSingleNode("l" + currentMUI).Attributes["t"].Value;
                            if (!isQVGA) imageList2.Images.Add(GetImage(reader, Int32.Parse(tempNode.SelectSingleNode("img").SelectSingleNode("small").Attributes["f"].Value), Int32.Parse(tempNode.SelectSingleNode("img").SelectSingleNode("small").Attributes["t"].Value)));
                            else imageList4.Images.Add(GetImage(reader, Int32.Parse(tempNode.SelectSingleNode("img").SelectSingleNode("big").Attributes["f"].Value), Int32.Parse(tempNode.SelectSingleNode("img").SelectSingleNode("big").Attributes["t"].Value)));
                            // prefixed marks that the stored name carried the "d" prefix, so the table
                            // keeps the name without it. On apply the prefix is added back only
                            // for unchecked items.
                            prefixed = true;
                        }
                    }
                    else {
                        setting = tempNode.SelectSingleNode("descr").SelectSingleNode("l" + currentMUI).Attributes["t"].Value;
                        if (!isQVGA) imageList2.Images.Add(GetImage(reader, Int32.Parse(tempNode.SelectSingleNode("img").SelectSingleNode("small").Attributes["f"].Value), Int32.Parse(tempNode.SelectSingleNode("img").SelectSingleNode("small").Attributes["t"].Value)));
                        else imageList4.Images.Add(GetImage(reader, Int32.Parse(tempNode.SelectSingleNode("img").SelectSingleNode("big").Attributes["f"].Value), Int32.Parse(tempNode.SelectSingleNode("img").SelectSingleNode("big").Attributes["t"].Value)));
                        enabled = true;
                    }
                    // Prefixed entries store the name without "d", so Apply can add it back only
                    // for unchecked items.
                    if (prefixed) settingsTable.Add(setting, csettings[i].Substring(1));
                    else settingsTable.Add(setting, csettings[i]);
                    ListViewItem newItemS = new ListViewItem();
                    newItemS.Text = setting;
                    listView2.Items.Add(newItemS);
                    listView2.Items[i].BackColor = Color.White;
                    listView2.Items[i].ForeColor = Color.Black;
                    listView2.Items[i].ImageIndex = i;
                    if (enabled) listView2.Items[i].Checked = true;
                }
                if (listView2.Items.Count > 0) {
                    listView2.Items[0].Focused = true;
                    listView2.Items[0].Selected = true;
                }
                // Closed only on this path; the else branch never opened the stream.
                reader.Close();
            }
            else {
                // Reached when the Plugins value holds fewer than two names.
                MessageBox.Show("CHome isn't installed. Program will be closed.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                Application.Exit();
            }
        }

        /// <summary>
        /// Reads bytes [from, to) of the image file into a bitmap. For example, from 0 and to 828
        /// reads 828 bytes starting at offset 0. Any failure shows a message and exits, returning
        /// an empty bitmap, so that the caller's image list takes it.
        /// </summary>
        private Image GetImage(Stream reader, int from, int to){
            try{
                MemoryStream ms = new MemoryStream();
                // Byte count is the end offset minus the start: 829 to 2201 reads 1372 bytes.
                int bc = to - from;
                byte[] buffer = new byte[bc];
                // Offsets are absolute from the start of the file, so the order of calls on the
                // shared stream doesn't matter.
                reader.Seek(from, SeekOrigin.Begin);
                reader.Read(buffer, 0, bc);
                ms.Write(buffer, 0, bc);
                System.Drawing.Bitmap bmp = new Bitmap(ms);
                ms.Close();
                return bmp;
            }
            catch (Exception) {
                // Restores the normal cursor before the message box appears.
                Cursor.Current = Cursors.Default;
                MessageBox.Show("Loading one of images is failed. Program will be closed.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                Application.Exit();
                return new Bitmap(1, 1);
            }
        }

        /// <summary>
        /// Swaps the item at fi with the one before it; callers keep fi above 0. The higher index
        /// is removed first so fi - 1 still points at the right item. For fi = 2 the items at 1 and
        /// 2 change places and focus moves to 1, following the moved item.
        /// </summary>
        private void MoveItemLeft(ListView lv, int fi) {
            ListViewItem item1 = lv.Items[fi - 1], item2 = lv.Items[fi];
            lv.Items.RemoveAt(fi);
            lv.Items.RemoveAt(fi - 1);
            lv.Items.Insert(fi - 1, item2);
            lv.Items.Insert(fi, item1);
            lv.Items[fi - 1].Focused = true;
            lv.Items[fi - 1].Selected = true;
        }

        /// <summary>
        /// Swaps the item at fi with the one after it; callers keep fi below the last index.
        /// Removing fi + 1 first keeps fi valid, and focus follows the moved item to fi + 1.
        /// </summary>
        private void MoveItemRight(ListView lv, int fi) {
            ListViewItem item1 = lv.Items[fi], item2 = lv.Items[fi + 1];
            lv.Items.RemoveAt(fi + 1);
            lv.Items.RemoveAt(fi);
            lv.Items.Insert(fi, item2);
            lv.Items.Insert(fi + 1, item1);
            lv.Items[fi + 1].Focused = true;
            lv.Items[fi + 1].Selected = true;
        }

        /// <summary>
        /// Right moves the focused item one place later and Left one place earlier; the end checks
        /// keep the moves inside the list. Since Apply writes items in list order, this is how the
        /// stored order changes.
        /// </summary>
        private void listView1_KeyDown(object sender, KeyEventArgs e) {
            int fi = listView1.FocusedItem.Index;
            if (e.KeyCode == Keys.Right && fi != listView1.Items.Count - 1) MoveItemRight(listView1, fi);
            if (e.KeyCode == Keys.Left && fi != 0) MoveItemLeft(listView1, fi);
        }

        private void listView2_KeyDown(object sender, KeyEventArgs e) {
            // An empty Pages value leaves this list empty, with no focused item.
            if (listView2.FocusedItem == null) return;
            int fi = listView2.FocusedItem.Index;
            if (e.KeyCode == Keys.Right && fi != listView2.Items.Count - 1) MoveItemRight(listView2, fi);
            if (e.KeyCode == Keys.Left && fi != 0) MoveItemLeft(listView2, fi);
        }

        /// <summary>
        /// Exits without touching the registry; all changes are written only by Apply.
        /// </summary>
        private void menuItemCancel_Click(object sender, EventArgs e) {
            Application.Exit();
        }
    }
}
