namespace FENROBEX.Client.Winform.UIElements.Main.MonthView
{
    partial class ucMonthView
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.chk_31 = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.chk_30 = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.chk_29 = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.chk_28 = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.chk_27 = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.chk_26 = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.chk_25 = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.chk_24 = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.chk_23 = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.chk_22 = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.chk_21 = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.chk_20 = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.chk_19 = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.chk_18 = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.chk_17 = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.chk_16 = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.chk_15 = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.chk_14 = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.chk_13 = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.chk_12 = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.chk_11 = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.chk_10 = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.chk_9 = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.chk_8 = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.chk_7 = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.chk_6 = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.chk_5 = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.chk_4 = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.chk_3 = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.chk_2 = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.chk_1 = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.SuspendLayout();
            // 
            // chk_31
            // 
            this.chk_31.Appearance = System.Windows.Forms.Appearance.Button;
            this.chk_31.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chk_31.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chk_31.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.chk_31.Location = new System.Drawing.Point(56, 88);
            this.chk_31.Name = "chk_31";
            this.chk_31.Size = new System.Drawing.Size(29, 23);
            this.chk_31.TabIndex = 31;
            this.chk_31.Text = "31";
            this.chk_31.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chk_31.UseVisualStyleBackColor = true;
            this.chk_31.Click += new System.EventHandler(this.chk_31_Click);
            this.chk_31.MouseHover += new System.EventHandler(this.chk_31_MouseHover);
            // 
            // chk_30
            // 
            this.chk_30.Appearance = System.Windows.Forms.Appearance.Button;
            this.chk_30.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chk_30.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chk_30.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.chk_30.Location = new System.Drawing.Point(28, 88);
            this.chk_30.Name = "chk_30";
            this.chk_30.Size = new System.Drawing.Size(29, 23);
            this.chk_30.TabIndex = 30;
            this.chk_30.Text = "30";
            this.chk_30.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chk_30.UseVisualStyleBackColor = true;
            this.chk_30.Click += new System.EventHandler(this.chk_30_Click);
            this.chk_30.MouseHover += new System.EventHandler(this.chk_30_MouseHover);
            // 
            // chk_29
            // 
            this.chk_29.Appearance = System.Windows.Forms.Appearance.Button;
            this.chk_29.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chk_29.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chk_29.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.chk_29.Location = new System.Drawing.Point(0, 88);
            this.chk_29.Name = "chk_29";
            this.chk_29.Size = new System.Drawing.Size(29, 23);
            this.chk_29.TabIndex = 29;
            this.chk_29.Text = "29";
            this.chk_29.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chk_29.UseVisualStyleBackColor = true;
            this.chk_29.Click += new System.EventHandler(this.chk_29_Click);
            this.chk_29.MouseHover += new System.EventHandler(this.chk_29_MouseHover);
            // 
            // chk_28
            // 
            this.chk_28.Appearance = System.Windows.Forms.Appearance.Button;
            this.chk_28.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chk_28.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chk_28.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.chk_28.Location = new System.Drawing.Point(168, 66);
            this.chk_28.Name = "chk_28";
            this.chk_28.Size = new System.Drawing.Size(29, 23);
            this.chk_28.TabIndex = 28;
            this.chk_28.Text = "28";
            this.chk_28.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chk_28.UseVisualStyleBackColor = true;
            this.chk_28.Click += new System.EventHandler(this.chk_28_Click);
            this.chk_28.MouseHover += new System.EventHandler(this.chk_28_MouseHover);
            // 
            // chk_27
            // 
            this.chk_27.Appearance = System.Windows.Forms.Appearance.Button;
            this.chk_27.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chk_27.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chk_27.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.chk_27.Location = new System.Drawing.Point(140, 66);
            this.chk_27.Name = "chk_27";
            this.chk_27.Size = new System.Drawing.Size(29, 23);
            this.chk_27.TabIndex = 27;
            this.chk_27.Text = "27";
            this.chk_27.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chk_27.UseVisualStyleBackColor = true;
            this.chk_27.Click += new System.EventHandler(this.chk_27_Click);
            this.chk_27.MouseHover += new System.EventHandler(this.chk_27_MouseHover);
            // 
            // chk_26
            // 
            this.chk_26.Appearance = System.Windows.Forms.Appearance.Button;
            this.chk_26.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chk_26.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chk_26.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.chk_26.Location = new System.Drawing.Point(112, 66);
            this.chk_26.Name = "chk_26";
            this.chk_26.Size = new System.Drawing.Size(29, 23);
            this.chk_26.TabIndex = 26;
            this.chk_26.Text = "26";
            this.chk_26.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chk_26.UseVisualStyleBackColor = true;
            this.chk_26.Click += new System.EventHandler(this.chk_26_Click);
            this.chk_26.MouseHover += new System.EventHandler(this.chk_26_MouseHover);
            // 
            // chk_25
            // 
            this.chk_25.Appearance = System.Windows.Forms.Appearance.Button;
            this.chk_25.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chk_25.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chk_25.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.chk_25.Location = new System.Drawing.Point(84, 66);
            this.chk_25.Name = "chk_25";
            this.chk_25.Size = new System.Drawing.Size(29, 23);
            this.chk_25.TabIndex = 25;
            this.chk_25.Text = "25";
            this.chk_25.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chk_25.UseVisualStyleBackColor = true;
            this.chk_25.Click += new System.EventHandler(this.chk_25_Click);
            this.chk_25.MouseHover += new System.EventHandler(this.chk_25_MouseHover);
            // 
            // chk_24
            // 
            this.chk_24.Appearance = System.Windows.Forms.Appearance.Button;
            this.chk_24.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chk_24.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chk_24.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.chk_24.Location = new System.Drawing.Point(56, 66);
            this.chk_24.Name = "chk_24";
            this.chk_24.Size = new System.Drawing.Size(29, 23);
            this.chk_24.TabIndex = 24;
            this.chk_24.Text = "24";
            this.chk_24.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chk_24.UseVisualStyleBackColor = true;
            this.chk_24.Click += new System.EventHandler(this.chk_24_Click);
            this.chk_24.MouseHover += new System.EventHandler(this.chk_24_MouseHover);
            // 
            // chk_23
            // 
            this.chk_23.Appearance = System.Windows.Forms.Appearance.Button;
            this.chk_23.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chk_23.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chk_23.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.chk_23.Location = new System.Drawing.Point(28, 66);
            this.chk_23.Name = "chk_23";
            this.chk_23.Size = new System.Drawing.Size(29, 23);
            this.chk_23.TabIndex = 23;
            this.chk_23.Text = "23";
            this.chk_23.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chk_23.UseVisualStyleBackColor = true;
            this.chk_23.Click += new System.EventHandler(this.chk_23_Click);
            this.chk_23.MouseHover += new System.EventHandler(this.chk_23_MouseHover);
            // 
            // chk_22
            // 
            this.chk_22.Appearance = System.Windows.Forms.Appearance.Button;
            this.chk_22.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chk_22.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chk_22.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.chk_22.Location = new System.Drawing.Point(0, 66);
            this.chk_22.Name = "chk_22";
            this.chk_22.Size = new System.Drawing.Size(29, 23);
            this.chk_22.TabIndex = 22;
            this.chk_22.Text = "22";
            this.chk_22.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chk_22.UseVisualStyleBackColor = true;
            this.chk_22.Click += new System.EventHandler(this.chk_22_Click);
            this.chk_22.MouseHover += new System.EventHandler(this.chk_22_MouseHover);
            // 
            // chk_21
            // 
            this.chk_21.Appearance = System.Windows.Forms.Appearance.Button;
            this.chk_21.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chk_21.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chk_21.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.chk_21.Location = new System.Drawing.Point(168, 44);
            this.chk_21.Name = "chk_21";
            this.chk_21.Size = new System.Drawing.Size(29, 23);
            this.chk_21.TabIndex = 21;
            this.chk_21.Text = "21";
            this.chk_21.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chk_21.UseVisualStyleBackColor = true;
            this.chk_21.Click += new System.EventHandler(this.chk_21_Click);
            this.chk_21.MouseHover += new System.EventHandler(this.chk_21_MouseHover);
            // 
            // chk_20
            // 
            this.chk_20.Appearance = System.Windows.Forms.Appearance.Button;
            this.chk_20.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chk_20.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chk_20.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.chk_20.Location = new System.Drawing.Point(140, 44);
            this.chk_20.Name = "chk_20";
            this.chk_20.Size = new System.Drawing.Size(29, 23);
            this.chk_20.TabIndex = 20;
            this.chk_20.Text = "20";
            this.chk_20.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chk_20.UseVisualStyleBackColor = true;
            this.chk_20.Click += new System.EventHandler(this.chk_20_Click);
            this.chk_20.MouseHover += new System.EventHandler(this.chk_20_MouseHover);
            // 
            // chk_19
            // 
            this.chk_19.Appearance = System.Windows.Forms.Appearance.Button;
            this.chk_19.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chk_19.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chk_19.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.chk_19.Location = new System.Drawing.Point(112, 44);
            this.chk_19.Name = "chk_19";
            this.chk_19.Size = new System.Drawing.Size(29, 23);
            this.chk_19.TabIndex = 19;
            this.chk_19.Text = "19";
            this.chk_19.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chk_19.UseVisualStyleBackColor = true;
            this.chk_19.Click += new System.EventHandler(this.chk_19_Click);
            this.chk_19.MouseHover += new System.EventHandler(this.chk_19_MouseHover);
            // 
            // chk_18
            // 
            this.chk_18.Appearance = System.Windows.Forms.Appearance.Button;
            this.chk_18.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chk_18.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chk_18.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.chk_18.Location = new System.Drawing.Point(84, 44);
            this.chk_18.Name = "chk_18";
            this.chk_18.Size = new System.Drawing.Size(29, 23);
            this.chk_18.TabIndex = 18;
            this.chk_18.Text = "18";
            this.chk_18.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chk_18.UseVisualStyleBackColor = true;
            this.chk_18.Click += new System.EventHandler(this.chk_18_Click);
            this.chk_18.MouseHover += new System.EventHandler(this.chk_18_MouseHover);
            // 
            // chk_17
            // 
            this.chk_17.Appearance = System.Windows.Forms.Appearance.Button;
            this.chk_17.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chk_17.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chk_17.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.chk_17.Location = new System.Drawing.Point(56, 44);
            this.chk_17.Name = "chk_17";
            this.chk_17.Size = new System.Drawing.Size(29, 23);
            this.chk_17.TabIndex = 17;
            this.chk_17.Text = "17";
            this.chk_17.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chk_17.UseVisualStyleBackColor = true;
            this.chk_17.Click += new System.EventHandler(this.chk_17_Click);
            this.chk_17.MouseHover += new System.EventHandler(this.chk_17_MouseHover);
            // 
            // chk_16
            // 
            this.chk_16.Appearance = System.Windows.Forms.Appearance.Button;
            this.chk_16.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chk_16.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chk_16.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.chk_16.Location = new System.Drawing.Point(28, 44);
            this.chk_16.Name = "chk_16";
            this.chk_16.Size = new System.Drawing.Size(29, 23);
            this.chk_16.TabIndex = 16;
            this.chk_16.Text = "16";
            this.chk_16.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chk_16.UseVisualStyleBackColor = true;
            this.chk_16.Click += new System.EventHandler(this.chk_16_Click);
            this.chk_16.MouseHover += new System.EventHandler(this.chk_16_MouseHover);
            // 
            // chk_15
            // 
            this.chk_15.Appearance = System.Windows.Forms.Appearance.Button;
            this.chk_15.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chk_15.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chk_15.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.chk_15.Location = new System.Drawing.Point(0, 44);
            this.chk_15.Name = "chk_15";
            this.chk_15.Size = new System.Drawing.Size(29, 23);
            this.chk_15.TabIndex = 15;
            this.chk_15.Text = "15";
            this.chk_15.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chk_15.UseVisualStyleBackColor = true;
            this.chk_15.Click += new System.EventHandler(this.chk_15_Click);
            this.chk_15.MouseHover += new System.EventHandler(this.chk_15_MouseHover);
            // 
            // chk_14
            // 
            this.chk_14.Appearance = System.Windows.Forms.Appearance.Button;
            this.chk_14.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chk_14.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chk_14.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.chk_14.Location = new System.Drawing.Point(168, 22);
            this.chk_14.Name = "chk_14";
            this.chk_14.Size = new System.Drawing.Size(29, 23);
            this.chk_14.TabIndex = 14;
            this.chk_14.Text = "14";
            this.chk_14.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chk_14.UseVisualStyleBackColor = true;
            this.chk_14.Click += new System.EventHandler(this.chk_14_Click);
            this.chk_14.MouseHover += new System.EventHandler(this.chk_14_MouseHover);
            // 
            // chk_13
            // 
            this.chk_13.Appearance = System.Windows.Forms.Appearance.Button;
            this.chk_13.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chk_13.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chk_13.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.chk_13.Location = new System.Drawing.Point(140, 22);
            this.chk_13.Name = "chk_13";
            this.chk_13.Size = new System.Drawing.Size(29, 23);
            this.chk_13.TabIndex = 13;
            this.chk_13.Text = "13";
            this.chk_13.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chk_13.UseVisualStyleBackColor = true;
            this.chk_13.Click += new System.EventHandler(this.chk_13_Click);
            this.chk_13.MouseHover += new System.EventHandler(this.chk_13_MouseHover);
            // 
            // chk_12
            // 
            this.chk_12.Appearance = System.Windows.Forms.Appearance.Button;
            this.chk_12.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chk_12.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chk_12.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.chk_12.Location = new System.Drawing.Point(112, 22);
            this.chk_12.Name = "chk_12";
            this.chk_12.Size = new System.Drawing.Size(29, 23);
            this.chk_12.TabIndex = 12;
            this.chk_12.Text = "12";
            this.chk_12.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chk_12.UseVisualStyleBackColor = true;
            this.chk_12.Click += new System.EventHandler(this.chk_12_Click);
            this.chk_12.MouseHover += new System.EventHandler(this.chk_12_MouseHover);
            // 
            // chk_11
            // 
            this.chk_11.Appearance = System.Windows.Forms.Appearance.Button;
            this.chk_11.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chk_11.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chk_11.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.chk_11.Location = new System.Drawing.Point(84, 22);
            this.chk_11.Name = "chk_11";
            this.chk_11.Size = new System.Drawing.Size(29, 23);
            this.chk_11.TabIndex = 11;
            this.chk_11.Text = "11";
            this.chk_11.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chk_11.UseVisualStyleBackColor = true;
            this.chk_11.Click += new System.EventHandler(this.chk_11_Click);
            this.chk_11.MouseHover += new System.EventHandler(this.chk_11_MouseHover);
            // 
            // chk_10
            // 
            this.chk_10.Appearance = System.Windows.Forms.Appearance.Button;
            this.chk_10.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chk_10.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chk_10.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.chk_10.Location = new System.Drawing.Point(56, 22);
            this.chk_10.Name = "chk_10";
            this.chk_10.Size = new System.Drawing.Size(29, 23);
            this.chk_10.TabIndex = 10;
            this.chk_10.Text = "10";
            this.chk_10.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chk_10.UseVisualStyleBackColor = true;
            this.chk_10.Click += new System.EventHandler(this.chk_10_Click);
            this.chk_10.MouseHover += new System.EventHandler(this.chk_10_MouseHover);
            // 
            // chk_9
            // 
            this.chk_9.Appearance = System.Windows.Forms.Appearance.Button;
            this.chk_9.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chk_9.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chk_9.Location = new System.Drawing.Point(28, 22);
            this.chk_9.Name = "chk_9";
            this.chk_9.Size = new System.Drawing.Size(29, 23);
            this.chk_9.TabIndex = 9;
            this.chk_9.Text = "9";
            this.chk_9.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chk_9.UseVisualStyleBackColor = true;
            this.chk_9.Click += new System.EventHandler(this.chk_9_Click);
            this.chk_9.MouseHover += new System.EventHandler(this.chk_9_MouseHover);
            // 
            // chk_8
            // 
            this.chk_8.Appearance = System.Windows.Forms.Appearance.Button;
            this.chk_8.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chk_8.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chk_8.Location = new System.Drawing.Point(0, 22);
            this.chk_8.Name = "chk_8";
            this.chk_8.Size = new System.Drawing.Size(29, 23);
            this.chk_8.TabIndex = 8;
            this.chk_8.Text = "8";
            this.chk_8.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chk_8.UseVisualStyleBackColor = true;
            this.chk_8.Click += new System.EventHandler(this.chk_8_Click);
            this.chk_8.MouseHover += new System.EventHandler(this.chk_8_MouseHover);
            // 
            // chk_7
            // 
            this.chk_7.Appearance = System.Windows.Forms.Appearance.Button;
            this.chk_7.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chk_7.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chk_7.Location = new System.Drawing.Point(168, 0);
            this.chk_7.Name = "chk_7";
            this.chk_7.Size = new System.Drawing.Size(29, 23);
            this.chk_7.TabIndex = 6;
            this.chk_7.Text = "7";
            this.chk_7.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chk_7.UseVisualStyleBackColor = true;
            this.chk_7.Click += new System.EventHandler(this.chk_7_Click);
            this.chk_7.MouseHover += new System.EventHandler(this.chk_7_MouseHover);
            // 
            // chk_6
            // 
            this.chk_6.Appearance = System.Windows.Forms.Appearance.Button;
            this.chk_6.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chk_6.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chk_6.Location = new System.Drawing.Point(140, 0);
            this.chk_6.Name = "chk_6";
            this.chk_6.Size = new System.Drawing.Size(29, 23);
            this.chk_6.TabIndex = 5;
            this.chk_6.Text = "6";
            this.chk_6.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chk_6.UseVisualStyleBackColor = true;
            this.chk_6.Click += new System.EventHandler(this.chk_6_Click);
            this.chk_6.MouseHover += new System.EventHandler(this.chk_6_MouseHover);
            // 
            // chk_5
            // 
            this.chk_5.Appearance = System.Windows.Forms.Appearance.Button;
            this.chk_5.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chk_5.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chk_5.Location = new System.Drawing.Point(112, 0);
            this.chk_5.Name = "chk_5";
            this.chk_5.Size = new System.Drawing.Size(29, 23);
            this.chk_5.TabIndex = 4;
            this.chk_5.Text = "5";
            this.chk_5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chk_5.UseVisualStyleBackColor = true;
            this.chk_5.Click += new System.EventHandler(this.chk_5_Click);
            this.chk_5.MouseHover += new System.EventHandler(this.chk_5_MouseHover);
            // 
            // chk_4
            // 
            this.chk_4.Appearance = System.Windows.Forms.Appearance.Button;
            this.chk_4.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chk_4.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chk_4.Location = new System.Drawing.Point(84, 0);
            this.chk_4.Name = "chk_4";
            this.chk_4.Size = new System.Drawing.Size(29, 23);
            this.chk_4.TabIndex = 3;
            this.chk_4.Text = "4";
            this.chk_4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chk_4.UseVisualStyleBackColor = true;
            this.chk_4.Click += new System.EventHandler(this.chk_4_Click);
            this.chk_4.MouseHover += new System.EventHandler(this.chk_4_MouseHover);
            // 
            // chk_3
            // 
            this.chk_3.Appearance = System.Windows.Forms.Appearance.Button;
            this.chk_3.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chk_3.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chk_3.Location = new System.Drawing.Point(56, 0);
            this.chk_3.Name = "chk_3";
            this.chk_3.Size = new System.Drawing.Size(29, 23);
            this.chk_3.TabIndex = 2;
            this.chk_3.Text = "3";
            this.chk_3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chk_3.UseVisualStyleBackColor = true;
            this.chk_3.Click += new System.EventHandler(this.chk_3_Click);
            this.chk_3.MouseHover += new System.EventHandler(this.chk_3_MouseHover);
            // 
            // chk_2
            // 
            this.chk_2.Appearance = System.Windows.Forms.Appearance.Button;
            this.chk_2.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chk_2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chk_2.Location = new System.Drawing.Point(28, 0);
            this.chk_2.Name = "chk_2";
            this.chk_2.Size = new System.Drawing.Size(29, 23);
            this.chk_2.TabIndex = 1;
            this.chk_2.Text = "2";
            this.chk_2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chk_2.UseVisualStyleBackColor = true;
            this.chk_2.Click += new System.EventHandler(this.chk_2_Click);
            this.chk_2.MouseHover += new System.EventHandler(this.chk_2_MouseHover);
            // 
            // chk_1
            // 
            this.chk_1.Appearance = System.Windows.Forms.Appearance.Button;
            this.chk_1.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chk_1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chk_1.Location = new System.Drawing.Point(0, 0);
            this.chk_1.Name = "chk_1";
            this.chk_1.Size = new System.Drawing.Size(29, 23);
            this.chk_1.TabIndex = 0;
            this.chk_1.Text = "1";
            this.chk_1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chk_1.UseVisualStyleBackColor = true;
            this.chk_1.Click += new System.EventHandler(this.chk_1_Click);
            this.chk_1.MouseHover += new System.EventHandler(this.chk_1_MouseHover);
            // 
            // ucMonthView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chk_31);
            this.Controls.Add(this.chk_30);
            this.Controls.Add(this.chk_29);
            this.Controls.Add(this.chk_28);
            this.Controls.Add(this.chk_27);
            this.Controls.Add(this.chk_26);
            this.Controls.Add(this.chk_25);
            this.Controls.Add(this.chk_24);
            this.Controls.Add(this.chk_23);
            this.Controls.Add(this.chk_22);
            this.Controls.Add(this.chk_21);
            this.Controls.Add(this.chk_20);
            this.Controls.Add(this.chk_19);
            this.Controls.Add(this.chk_18);
            this.Controls.Add(this.chk_17);
            this.Controls.Add(this.chk_16);
            this.Controls.Add(this.chk_15);
            this.Controls.Add(this.chk_14);
            this.Controls.Add(this.chk_13);
            this.Controls.Add(this.chk_12);
            this.Controls.Add(this.chk_11);
            this.Controls.Add(this.chk_10);
            this.Controls.Add(this.chk_9);
            this.Controls.Add(this.chk_8);
            this.Controls.Add(this.chk_7);
            this.Controls.Add(this.chk_6);
            this.Controls.Add(this.chk_5);
            this.Controls.Add(this.chk_4);
            this.Controls.Add(this.chk_3);
            this.Controls.Add(this.chk_2);
            this.Controls.Add(this.chk_1);
            this.MaximumSize = new System.Drawing.Size(197, 111);
            this.MinimumSize = new System.Drawing.Size(197, 111);
            this.Name = "ucMonthView";
            this.Size = new System.Drawing.Size(197, 111);
            this.ResumeLayout(false);

        }

        #endregion

        private FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox chk_1;
        private FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox chk_2;
        private FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox chk_3;
        private FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox chk_4;
        private FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox chk_5;
        private FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox chk_6;
        private FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox chk_7;
        private FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox chk_8;
        private FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox chk_9;
        private FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox chk_10;
        private FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox chk_11;
        private FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox chk_12;
        private FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox chk_13;
        private FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox chk_14;
        private FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox chk_15;
        private FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox chk_16;
        private FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox chk_17;
        private FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox chk_18;
        private FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox chk_19;
        private FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox chk_20;
        private FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox chk_21;
        private FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox chk_22;
        private FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox chk_23;
        private FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox chk_24;
        private FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox chk_25;
        private FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox chk_26;
        private FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox chk_27;
        private FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox chk_28;
        private FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox chk_29;
        private FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox chk_30;
        private FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox chk_31;
    }
}
