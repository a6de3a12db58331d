namespace CHome_Tweaker {
    partial class Form1
    {
        /// <summary>
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary>
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent() {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItemSwitch = new System.Windows.Forms.MenuItem();
            this.menuItemCommonPages = new System.Windows.Forms.MenuItem();
            this.menuItemSettingsPages = new System.Windows.Forms.MenuItem();
            this.menuItemAction = new System.Windows.Forms.MenuItem();
            this.menuItemApply = new System.Windows.Forms.MenuItem();
            this.menuItemCancel = new System.Windows.Forms.MenuItem();
            this.listView1 = new System.Windows.Forms.ListView();
            this.imageList1 = new System.Windows.Forms.ImageList();
            this.imageList3 = new System.Windows.Forms.ImageList();
            this.label1 = new System.Windows.Forms.Label();
            this.listView2 = new System.Windows.Forms.ListView();
            this.imageList2 = new System.Windows.Forms.ImageList();
            this.imageList4 = new System.Windows.Forms.ImageList();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItemSwitch);
            this.mainMenu1.MenuItems.Add(this.menuItemAction);
            // 
            // menuItemSwitch
            // 
            this.menuItemSwitch.MenuItems.Add(this.menuItemCommonPages);
            this.menuItemSwitch.MenuItems.Add(this.menuItemSettingsPages);
            this.menuItemSwitch.Text = "Switch";
            // 
            // menuItemCommonPages
            // 
            this.menuItemCommonPages.Checked = true;
            this.menuItemCommonPages.Text = "Common Pages";
            this.menuItemCommonPages.Click += new System.EventHandler(this.menuItemCommonPages_Click);
            // 
            // menuItemSettingsPages
            // 
            this.menuItemSettingsPages.Text = "Settings Pages";
            this.menuItemSettingsPages.Click += new System.EventHandler(this.menuItemSettingsPages_Click);
            // 
            // menuItemAction
            // 
            this.menuItemAction.MenuItems.Add(this.menuItemApply);
            this.menuItemAction.MenuItems.Add(this.menuItemCancel);
            this.menuItemAction.Text = "Action";
            // 
            // menuItemApply
            // 
            this.menuItemApply.Text = "Apply";
            this.menuItemApply.Click += new System.EventHandler(this.menuItemApply_Click);
            // 
            // menuItemCancel
            // 
            this.menuItemCancel.Text = "Cancel";
            this.menuItemCancel.Click += new System.EventHandler(this.menuItemCancel_Click);
            // 
            // listView1
            // 
            this.listView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listView1.BackColor = System.Drawing.Color.White;
            this.listView1.CheckBoxes = true;
            this.listView1.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.listView1.ForeColor = System.Drawing.Color.Black;
            this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView1.Location = new System.Drawing.Point(0, 23);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(176, 172);
            this.listView1.SmallImageList = this.imageList1;
            this.listView1.TabIndex = 0;
            this.listView1.View = System.Windows.Forms.View.List;
            this.listView1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listView1_KeyDown);
            // 
            // imageList1
            // 
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            // 
            // imageList3
            // 
            this.imageList3.ImageSize = new System.Drawing.Size(22, 22);
            // 
            // label1
            // 
            this.label1.ForeColor = System.Drawing.Color.Black;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(174, 20);
            this.label1.Text = "Pages:";
            // 
            // listView2
            // 
            this.listView2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listView2.BackColor = System.Drawing.Color.White;
            this.listView2.CheckBoxes = true;
            this.listView2.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.listView2.ForeColor = System.Drawing.Color.Black;
            this.listView2.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView2.Location = new System.Drawing.Point(0, 23);
            this.listView2.Name = "listView2";
            this.listView2.Size = new System.Drawing.Size(176, 172);
            this.listView2.SmallImageList = this.imageList2;
            this.listView2.TabIndex = 2;
            this.listView2.View = System.Windows.Forms.View.List;
            this.listView2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listView2_KeyDown);
            // 
            // imageList2
            // 
            this.imageList2.ImageSize = new System.Drawing.Size(16, 16);
            // 
            // imageList4
            // 
            this.imageList4.ImageSize = new System.Drawing.Size(22, 22);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(174, 194);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.listView2);
            this.ForeColor = System.Drawing.Color.Black;
            this.Menu = this.mainMenu1;
            this.Name = "Form1";
            this.Text = "CHome Settings";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ImageList imageList3;
        private System.Windows.Forms.MenuItem menuItemApply;
        private System.Windows.Forms.MenuItem menuItemSwitch;
        private System.Windows.Forms.MenuItem menuItemSettingsPages;
        private System.Windows.Forms.ListView listView2;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.MenuItem menuItemCommonPages;
        private System.Windows.Forms.ImageList imageList2;
        private System.Windows.Forms.ImageList imageList4;
        private System.Windows.Forms.MenuItem menuItemAction;
        private System.Windows.Forms.MenuItem menuItemCancel;
    }
}
