namespace SeldeRo
{
    partial class MainForm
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.Logo = new System.Windows.Forms.PictureBox();
            this.DeviceTypeLabel = new System.Windows.Forms.Label();
            this.DeviceType = new System.Windows.Forms.ComboBox();
            this.PortNameLabel = new System.Windows.Forms.Label();
            this.PortName = new System.Windows.Forms.ComboBox();
            this.Connect = new System.Windows.Forms.Button();
            this.FuelBar1 = new VerticalProgressBar();
            this.FuelBar2 = new VerticalProgressBar();
            this.Freq1 = new System.Windows.Forms.Label();
            this.Volt1 = new System.Windows.Forms.Label();
            this.Temp1 = new System.Windows.Forms.Label();
            this.Freq2 = new System.Windows.Forms.Label();
            this.Volt2 = new System.Windows.Forms.Label();
            this.Temp2 = new System.Windows.Forms.Label();
            this.SettingsGroup = new System.Windows.Forms.GroupBox();
            this.ModeLabel = new System.Windows.Forms.Label();
            this.ModeBox = new System.Windows.Forms.ComboBox();
            this.AvrgLevelLabel = new System.Windows.Forms.Label();
            this.AvrgLevelBox = new System.Windows.Forms.NumericUpDown();
            this.TempSourceLabel = new System.Windows.Forms.Label();
            this.TempSourceBox = new System.Windows.Forms.ComboBox();
            this.SaveModeLabel = new System.Windows.Forms.Label();
            this.SaveModeBox = new System.Windows.Forms.ComboBox();
            this.Channel2DisableBox = new System.Windows.Forms.CheckBox();
            this.Tank1Label = new System.Windows.Forms.Label();
            this.Tank2Label = new System.Windows.Forms.Label();
            this.TankVolumeLabel = new System.Windows.Forms.Label();
            this.TankVolume1 = new System.Windows.Forms.NumericUpDown();
            this.TankVolume2 = new System.Windows.Forms.NumericUpDown();
            this.FuelAlertLabel = new System.Windows.Forms.Label();
            this.FuelAlert1 = new System.Windows.Forms.NumericUpDown();
            this.FuelAlert2 = new System.Windows.Forms.NumericUpDown();
            this.AddressLabel = new System.Windows.Forms.Label();
            this.Address1 = new System.Windows.Forms.NumericUpDown();
            this.Address2 = new System.Windows.Forms.NumericUpDown();
            this.KoefAnalLabel = new System.Windows.Forms.Label();
            this.KoefAnal1 = new System.Windows.Forms.NumericUpDown();
            this.KoefAnal2 = new System.Windows.Forms.NumericUpDown();
            this.KoefFreqLabel = new System.Windows.Forms.Label();
            this.KoefFreq1 = new System.Windows.Forms.NumericUpDown();
            this.KoefFreq2 = new System.Windows.Forms.NumericUpDown();
            this.CalGrid = new System.Windows.Forms.DataGridView();
            this.Input1Column = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Fuel1Column = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Input2Column = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Fuel2Column = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ReadSettings = new System.Windows.Forms.Button();
            this.WriteSettings = new System.Windows.Forms.Button();
            this.Defaults = new System.Windows.Forms.Button();
            this.OmnicommImport = new System.Windows.Forms.Button();
            this.SaveFile = new System.Windows.Forms.Button();
            this.OpenFile = new System.Windows.Forms.Button();
            this.Service = new System.Windows.Forms.Button();
            this.Firmware = new System.Windows.Forms.Button();
            this.FirmwareProgress = new System.Windows.Forms.ProgressBar();
            this.StatusBar = new System.Windows.Forms.StatusStrip();
            this.Status = new System.Windows.Forms.ToolStripStatusLabel();
            this.PollTimer = new System.Windows.Forms.Timer(this.components);
            this.FirmwareTimer = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.Logo)).BeginInit();
            this.SettingsGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.AvrgLevelBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TankVolume1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TankVolume2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.FuelAlert1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.FuelAlert2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Address1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Address2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.KoefAnal1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.KoefAnal2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.KoefFreq1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.KoefFreq2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.CalGrid)).BeginInit();
            this.StatusBar.SuspendLayout();
            this.SuspendLayout();
            // 
            // Logo
            // 
            this.Logo.Image = global::SeldeRo.Properties.Resources.melmetix;
            this.Logo.Location = new System.Drawing.Point(12, 8);
            this.Logo.Name = "Logo";
            this.Logo.Size = new System.Drawing.Size(160, 48);
            this.Logo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.Logo.TabIndex = 0;
            this.Logo.TabStop = false;
            // 
            // DeviceTypeLabel
            // 
            this.DeviceTypeLabel.AutoSize = true;
            this.DeviceTypeLabel.Location = new System.Drawing.Point(185, 23);
            this.DeviceTypeLabel.Name = "DeviceTypeLabel";
            this.DeviceTypeLabel.Size = new System.Drawing.Size(29, 13);
            this.DeviceTypeLabel.Text = "Тип:";
            // 
            // DeviceType
            // 
            this.DeviceType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.DeviceType.Items.AddRange(new object[] {
            "KAR-FLI-A",
            "KAR-FLI-D",
            "KAR-FLI-D2",
            "KAR-FLI-AFD"});
            this.DeviceType.Location = new System.Drawing.Point(220, 20);
            this.DeviceType.Name = "DeviceType";
            this.DeviceType.Size = new System.Drawing.Size(110, 21);
            this.DeviceType.TabIndex = 1;
            this.DeviceType.SelectedIndexChanged += new System.EventHandler(this.DeviceType_SelectedIndexChanged);
            // 
            // PortNameLabel
            // 
            this.PortNameLabel.AutoSize = true;
            this.PortNameLabel.Location = new System.Drawing.Point(340, 23);
            this.PortNameLabel.Name = "PortNameLabel";
            this.PortNameLabel.Size = new System.Drawing.Size(35, 13);
            this.PortNameLabel.Text = "Порт:";
            // 
            // PortName
            // 
            this.PortName.Location = new System.Drawing.Point(380, 20);
            this.PortName.Name = "PortName";
            this.PortName.Size = new System.Drawing.Size(180, 21);
            this.PortName.TabIndex = 2;
            // 
            // Connect
            // 
            this.Connect.Image = global::SeldeRo.Properties.Resources.connect;
            this.Connect.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.Connect.Location = new System.Drawing.Point(575, 12);
            this.Connect.Name = "Connect";
            this.Connect.Size = new System.Drawing.Size(130, 36);
            this.Connect.TabIndex = 3;
            this.Connect.Text = "Подключить";
            this.Connect.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.Connect.UseVisualStyleBackColor = true;
            this.Connect.Click += new System.EventHandler(this.Connect_Click);
            // 
            // FuelBar1
            // 
            this.FuelBar1.DUTImg = global::SeldeRo.Properties.Resources.dut;
            this.FuelBar1.Location = new System.Drawing.Point(12, 66);
            this.FuelBar1.Name = "FuelBar1";
            this.FuelBar1.Size = new System.Drawing.Size(100, 260);
            // 
            // FuelBar2
            // 
            this.FuelBar2.DUTImg = global::SeldeRo.Properties.Resources.dut;
            this.FuelBar2.Location = new System.Drawing.Point(122, 66);
            this.FuelBar2.Name = "FuelBar2";
            this.FuelBar2.Size = new System.Drawing.Size(100, 260);
            // 
            // Freq1, Volt1, Temp1, Freq2, Volt2, Temp2
            // 
            this.Freq1.Location = new System.Drawing.Point(12, 332);
            this.Freq1.Name = "Freq1";
            this.Freq1.Size = new System.Drawing.Size(108, 16);
            this.Freq1.Text = "Частота:";
            this.Volt1.Location = new System.Drawing.Point(12, 350);
            this.Volt1.Name = "Volt1";
            this.Volt1.Size = new System.Drawing.Size(110, 16);
            this.Volt1.Text = "Напряжение:";
            this.Temp1.Location = new System.Drawing.Point(12, 368);
            this.Temp1.Name = "Temp1";
            this.Temp1.Size = new System.Drawing.Size(108, 16);
            this.Temp1.Text = "Температура:";
            this.Freq2.Location = new System.Drawing.Point(122, 332);
            this.Freq2.Name = "Freq2";
            this.Freq2.Size = new System.Drawing.Size(108, 16);
            this.Freq2.Text = "Частота:";
            this.Volt2.Location = new System.Drawing.Point(122, 350);
            this.Volt2.Name = "Volt2";
            this.Volt2.Size = new System.Drawing.Size(113, 16);
            this.Volt2.Text = "Напряжение:";
            this.Temp2.Location = new System.Drawing.Point(122, 368);
            this.Temp2.Name = "Temp2";
            this.Temp2.Size = new System.Drawing.Size(108, 16);
            this.Temp2.Text = "Температура:";
            // 
            // SettingsGroup
            // 
            this.SettingsGroup.Controls.Add(this.ModeLabel);
            this.SettingsGroup.Controls.Add(this.ModeBox);
            this.SettingsGroup.Controls.Add(this.AvrgLevelLabel);
            this.SettingsGroup.Controls.Add(this.AvrgLevelBox);
            this.SettingsGroup.Controls.Add(this.TempSourceLabel);
            this.SettingsGroup.Controls.Add(this.TempSourceBox);
            this.SettingsGroup.Controls.Add(this.SaveModeLabel);
            this.SettingsGroup.Controls.Add(this.SaveModeBox);
            this.SettingsGroup.Controls.Add(this.Channel2DisableBox);
            this.SettingsGroup.Controls.Add(this.Tank1Label);
            this.SettingsGroup.Controls.Add(this.Tank2Label);
            this.SettingsGroup.Controls.Add(this.TankVolumeLabel);
            this.SettingsGroup.Controls.Add(this.TankVolume1);
            this.SettingsGroup.Controls.Add(this.TankVolume2);
            this.SettingsGroup.Controls.Add(this.FuelAlertLabel);
            this.SettingsGroup.Controls.Add(this.FuelAlert1);
            this.SettingsGroup.Controls.Add(this.FuelAlert2);
            this.SettingsGroup.Controls.Add(this.AddressLabel);
            this.SettingsGroup.Controls.Add(this.Address1);
            this.SettingsGroup.Controls.Add(this.Address2);
            this.SettingsGroup.Controls.Add(this.KoefAnalLabel);
            this.SettingsGroup.Controls.Add(this.KoefAnal1);
            this.SettingsGroup.Controls.Add(this.KoefAnal2);
            this.SettingsGroup.Controls.Add(this.KoefFreqLabel);
            this.SettingsGroup.Controls.Add(this.KoefFreq1);
            this.SettingsGroup.Controls.Add(this.KoefFreq2);
            this.SettingsGroup.Location = new System.Drawing.Point(235, 60);
            this.SettingsGroup.Name = "SettingsGroup";
            this.SettingsGroup.Size = new System.Drawing.Size(330, 330);
            this.SettingsGroup.TabIndex = 4;
            this.SettingsGroup.TabStop = false;
            this.SettingsGroup.Text = "Настройки";
            // 
            // ModeLabel, ModeBox
            // 
            this.ModeLabel.AutoSize = true;
            this.ModeLabel.Location = new System.Drawing.Point(10, 25);
            this.ModeLabel.Name = "ModeLabel";
            this.ModeLabel.Text = "Режим работы:";
            this.ModeBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ModeBox.Location = new System.Drawing.Point(170, 22);
            this.ModeBox.Name = "ModeBox";
            this.ModeBox.Size = new System.Drawing.Size(150, 21);
            this.ModeBox.TabIndex = 0;
            // 
            // AvrgLevelLabel, AvrgLevelBox
            // 
            this.AvrgLevelLabel.AutoSize = true;
            this.AvrgLevelLabel.Location = new System.Drawing.Point(10, 52);
            this.AvrgLevelLabel.Name = "AvrgLevelLabel";
            this.AvrgLevelLabel.Text = "Уровень усреднения:";
            this.AvrgLevelBox.Location = new System.Drawing.Point(170, 49);
            this.AvrgLevelBox.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
            this.AvrgLevelBox.Name = "AvrgLevelBox";
            this.AvrgLevelBox.Size = new System.Drawing.Size(150, 20);
            this.AvrgLevelBox.TabIndex = 1;
            // 
            // TempSourceLabel, TempSourceBox
            // 
            this.TempSourceLabel.AutoSize = true;
            this.TempSourceLabel.Location = new System.Drawing.Point(10, 79);
            this.TempSourceLabel.Name = "TempSourceLabel";
            this.TempSourceLabel.Text = "Источник температуры:";
            this.TempSourceBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.TempSourceBox.Location = new System.Drawing.Point(170, 76);
            this.TempSourceBox.Name = "TempSourceBox";
            this.TempSourceBox.Size = new System.Drawing.Size(150, 21);
            this.TempSourceBox.TabIndex = 2;
            // 
            // SaveModeLabel, SaveModeBox
            // 
            this.SaveModeLabel.AutoSize = true;
            this.SaveModeLabel.Location = new System.Drawing.Point(10, 106);
            this.SaveModeLabel.Name = "SaveModeLabel";
            this.SaveModeLabel.Text = "Режим сохранения:";
            this.SaveModeBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SaveModeBox.Location = new System.Drawing.Point(170, 103);
            this.SaveModeBox.Name = "SaveModeBox";
            this.SaveModeBox.Size = new System.Drawing.Size(150, 21);
            this.SaveModeBox.TabIndex = 3;
            // 
            // Channel2DisableBox
            // 
            this.Channel2DisableBox.AutoSize = true;
            this.Channel2DisableBox.Location = new System.Drawing.Point(13, 132);
            this.Channel2DisableBox.Name = "Channel2DisableBox";
            this.Channel2DisableBox.TabIndex = 4;
            this.Channel2DisableBox.Text = "Второй канал отключен";
            this.Channel2DisableBox.UseVisualStyleBackColor = true;
            // 
            // Tank1Label, Tank2Label
            // 
            this.Tank1Label.AutoSize = true;
            this.Tank1Label.Location = new System.Drawing.Point(170, 162);
            this.Tank1Label.Name = "Tank1Label";
            this.Tank1Label.Text = "Бак 1";
            this.Tank2Label.AutoSize = true;
            this.Tank2Label.Location = new System.Drawing.Point(248, 162);
            this.Tank2Label.Name = "Tank2Label";
            this.Tank2Label.Text = "Бак 2";
            // 
            // TankVolumeLabel, TankVolume1, TankVolume2
            // 
            this.TankVolumeLabel.AutoSize = true;
            this.TankVolumeLabel.Location = new System.Drawing.Point(10, 183);
            this.TankVolumeLabel.Name = "TankVolumeLabel";
            this.TankVolumeLabel.Text = "Объем бака, л:";
            this.TankVolume1.Location = new System.Drawing.Point(170, 180);
            this.TankVolume1.Maximum = new decimal(new int[] { 99999, 0, 0, 0 });
            this.TankVolume1.Name = "TankVolume1";
            this.TankVolume1.Size = new System.Drawing.Size(72, 20);
            this.TankVolume1.TabIndex = 5;
            this.TankVolume2.Location = new System.Drawing.Point(248, 180);
            this.TankVolume2.Maximum = new decimal(new int[] { 99999, 0, 0, 0 });
            this.TankVolume2.Name = "TankVolume2";
            this.TankVolume2.Size = new System.Drawing.Size(72, 20);
            this.TankVolume2.TabIndex = 6;
            // 
            // FuelAlertLabel, FuelAlert1, FuelAlert2
            // 
            this.FuelAlertLabel.AutoSize = true;
            this.FuelAlertLabel.Location = new System.Drawing.Point(10, 209);
            this.FuelAlertLabel.Name = "FuelAlertLabel";
            this.FuelAlertLabel.Text = "Порог тревоги, л:";
            this.FuelAlert1.Location = new System.Drawing.Point(170, 206);
            this.FuelAlert1.Maximum = new decimal(new int[] { 99999, 0, 0, 0 });
            this.FuelAlert1.Name = "FuelAlert1";
            this.FuelAlert1.Size = new System.Drawing.Size(72, 20);
            this.FuelAlert1.TabIndex = 7;
            this.FuelAlert2.Location = new System.Drawing.Point(248, 206);
            this.FuelAlert2.Maximum = new decimal(new int[] { 99999, 0, 0, 0 });
            this.FuelAlert2.Name = "FuelAlert2";
            this.FuelAlert2.Size = new System.Drawing.Size(72, 20);
            this.FuelAlert2.TabIndex = 8;
            // 
            // AddressLabel, Address1, Address2
            // 
            this.AddressLabel.AutoSize = true;
            this.AddressLabel.Location = new System.Drawing.Point(10, 235);
            this.AddressLabel.Name = "AddressLabel";
            this.AddressLabel.Text = "Адрес:";
            this.Address1.Location = new System.Drawing.Point(170, 232);
            this.Address1.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
            this.Address1.Name = "Address1";
            this.Address1.Size = new System.Drawing.Size(72, 20);
            this.Address1.TabIndex = 9;
            this.Address2.Location = new System.Drawing.Point(248, 232);
            this.Address2.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
            this.Address2.Name = "Address2";
            this.Address2.Size = new System.Drawing.Size(72, 20);
            this.Address2.TabIndex = 10;
            // 
            // KoefAnalLabel, KoefAnal1, KoefAnal2
            // 
            this.KoefAnalLabel.AutoSize = true;
            this.KoefAnalLabel.Location = new System.Drawing.Point(10, 261);
            this.KoefAnalLabel.Name = "KoefAnalLabel";
            this.KoefAnalLabel.Text = "Коэффициент напряжения:";
            this.KoefAnal1.DecimalPlaces = 3;
            this.KoefAnal1.Location = new System.Drawing.Point(170, 258);
            this.KoefAnal1.Maximum = new decimal(new int[] { 655, 0, 0, 0 });
            this.KoefAnal1.Name = "KoefAnal1";
            this.KoefAnal1.Size = new System.Drawing.Size(72, 20);
            this.KoefAnal1.TabIndex = 11;
            this.KoefAnal2.DecimalPlaces = 3;
            this.KoefAnal2.Location = new System.Drawing.Point(248, 258);
            this.KoefAnal2.Maximum = new decimal(new int[] { 655, 0, 0, 0 });
            this.KoefAnal2.Name = "KoefAnal2";
            this.KoefAnal2.Size = new System.Drawing.Size(72, 20);
            this.KoefAnal2.TabIndex = 12;
            // 
            // KoefFreqLabel, KoefFreq1, KoefFreq2
            // 
            this.KoefFreqLabel.AutoSize = true;
            this.KoefFreqLabel.Location = new System.Drawing.Point(10, 287);
            this.KoefFreqLabel.Name = "KoefFreqLabel";
            this.KoefFreqLabel.Text = "Коэффициент частоты:";
            this.KoefFreq1.DecimalPlaces = 3;
            this.KoefFreq1.Location = new System.Drawing.Point(170, 284);
            this.KoefFreq1.Maximum = new decimal(new int[] { 655, 0, 0, 0 });
            this.KoefFreq1.Name = "KoefFreq1";
            this.KoefFreq1.Size = new System.Drawing.Size(72, 20);
            this.KoefFreq1.TabIndex = 13;
            this.KoefFreq2.DecimalPlaces = 3;
            this.KoefFreq2.Location = new System.Drawing.Point(248, 284);
            this.KoefFreq2.Maximum = new decimal(new int[] { 655, 0, 0, 0 });
            this.KoefFreq2.Name = "KoefFreq2";
            this.KoefFreq2.Size = new System.Drawing.Size(72, 20);
            this.KoefFreq2.TabIndex = 14;
            // 
            // CalGrid
            // 
            this.CalGrid.AllowUserToAddRows = false;
            this.CalGrid.AllowUserToDeleteRows = false;
            this.CalGrid.AllowUserToResizeRows = false;
            this.CalGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.CalGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Input1Column,
            this.Fuel1Column,
            this.Input2Column,
            this.Fuel2Column});
            this.CalGrid.Location = new System.Drawing.Point(575, 60);
            this.CalGrid.Name = "CalGrid";
            this.CalGrid.RowHeadersWidth = 50;
            this.CalGrid.Size = new System.Drawing.Size(413, 470);
            this.CalGrid.TabIndex = 5;
            this.CalGrid.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.CalGrid_CellBeginEdit);
            this.CalGrid.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.CalGrid_CellEndEdit);
            // 
            // Input1Column, Fuel1Column, Input2Column, Fuel2Column
            // 
            this.Input1Column.HeaderText = "Вход 1";
            this.Input1Column.Name = "Input1Column";
            this.Input1Column.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Input1Column.Width = 85;
            this.Fuel1Column.HeaderText = "Топливо 1, л";
            this.Fuel1Column.Name = "Fuel1Column";
            this.Fuel1Column.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Fuel1Column.Width = 85;
            this.Input2Column.HeaderText = "Вход 2";
            this.Input2Column.Name = "Input2Column";
            this.Input2Column.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Input2Column.Width = 85;
            this.Fuel2Column.HeaderText = "Топливо 2, л";
            this.Fuel2Column.Name = "Fuel2Column";
            this.Fuel2Column.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Fuel2Column.Width = 85;
            // 
            // ReadSettings
            // 
            this.ReadSettings.Location = new System.Drawing.Point(12, 400);
            this.ReadSettings.Name = "ReadSettings";
            this.ReadSettings.Size = new System.Drawing.Size(133, 31);
            this.ReadSettings.TabIndex = 6;
            this.ReadSettings.Text = "Прочитать";
            this.ReadSettings.UseVisualStyleBackColor = true;
            this.ReadSettings.Click += new System.EventHandler(this.ReadSettings_Click);
            // 
            // WriteSettings
            // 
            this.WriteSettings.Location = new System.Drawing.Point(151, 400);
            this.WriteSettings.Name = "WriteSettings";
            this.WriteSettings.Size = new System.Drawing.Size(133, 31);
            this.WriteSettings.TabIndex = 7;
            this.WriteSettings.Text = "Записать";
            this.WriteSettings.UseVisualStyleBackColor = true;
            this.WriteSettings.Click += new System.EventHandler(this.WriteSettings_Click);
            // 
            // Defaults
            // 
            this.Defaults.Location = new System.Drawing.Point(290, 400);
            this.Defaults.Name = "Defaults";
            this.Defaults.Size = new System.Drawing.Size(133, 31);
            this.Defaults.TabIndex = 8;
            this.Defaults.Text = "По умолчанию";
            this.Defaults.UseVisualStyleBackColor = true;
            this.Defaults.Click += new System.EventHandler(this.Defaults_Click);
            // 
            // OmnicommImport
            // 
            this.OmnicommImport.Location = new System.Drawing.Point(429, 400);
            this.OmnicommImport.Name = "OmnicommImport";
            this.OmnicommImport.Size = new System.Drawing.Size(136, 31);
            this.OmnicommImport.TabIndex = 9;
            this.OmnicommImport.Text = "Импорт Omnicomm";
            this.OmnicommImport.UseVisualStyleBackColor = true;
            this.OmnicommImport.Click += new System.EventHandler(this.OmnicommImport_Click);
            // 
            // SaveFile
            // 
            this.SaveFile.Location = new System.Drawing.Point(12, 437);
            this.SaveFile.Name = "SaveFile";
            this.SaveFile.Size = new System.Drawing.Size(133, 31);
            this.SaveFile.TabIndex = 10;
            this.SaveFile.Text = "Сохранить в файл";
            this.SaveFile.UseVisualStyleBackColor = true;
            this.SaveFile.Click += new System.EventHandler(this.SaveFile_Click);
            // 
            // OpenFile
            // 
            this.OpenFile.Location = new System.Drawing.Point(151, 437);
            this.OpenFile.Name = "OpenFile";
            this.OpenFile.Size = new System.Drawing.Size(133, 31);
            this.OpenFile.TabIndex = 11;
            this.OpenFile.Text = "Открыть файл";
            this.OpenFile.UseVisualStyleBackColor = true;
            this.OpenFile.Click += new System.EventHandler(this.OpenFile_Click);
            // 
            // Service
            // 
            this.Service.Location = new System.Drawing.Point(290, 437);
            this.Service.Name = "Service";
            this.Service.Size = new System.Drawing.Size(133, 31);
            this.Service.TabIndex = 12;
            this.Service.Text = "Сервисное меню";
            this.Service.UseVisualStyleBackColor = true;
            this.Service.Click += new System.EventHandler(this.Service_Click);
            // 
            // Firmware
            // 
            this.Firmware.Location = new System.Drawing.Point(429, 437);
            this.Firmware.Name = "Firmware";
            this.Firmware.Size = new System.Drawing.Size(136, 31);
            this.Firmware.TabIndex = 13;
            this.Firmware.Text = "Обновить прошивку";
            this.Firmware.UseVisualStyleBackColor = true;
            this.Firmware.Click += new System.EventHandler(this.Firmware_Click);
            // 
            // FirmwareProgress
            // 
            this.FirmwareProgress.Location = new System.Drawing.Point(12, 480);
            this.FirmwareProgress.Name = "FirmwareProgress";
            this.FirmwareProgress.Size = new System.Drawing.Size(553, 23);
            // 
            // StatusBar
            // 
            this.StatusBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.Status});
            this.StatusBar.Location = new System.Drawing.Point(0, 538);
            this.StatusBar.Name = "StatusBar";
            this.StatusBar.Size = new System.Drawing.Size(1000, 22);
            // 
            // Status
            // 
            this.Status.Name = "Status";
            this.Status.Text = "Нет подключения";
            // 
            // PollTimer
            // 
            this.PollTimer.Interval = 1000;
            this.PollTimer.Tick += new System.EventHandler(this.PollTimer_Tick);
            // 
            // FirmwareTimer
            // 
            this.FirmwareTimer.Interval = 200;
            this.FirmwareTimer.Tick += new System.EventHandler(this.FirmwareTimer_Tick);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1000, 560);
            this.Controls.Add(this.Logo);
            this.Controls.Add(this.DeviceTypeLabel);
            this.Controls.Add(this.DeviceType);
            this.Controls.Add(this.PortNameLabel);
            this.Controls.Add(this.PortName);
            this.Controls.Add(this.Connect);
            this.Controls.Add(this.FuelBar1);
            this.Controls.Add(this.FuelBar2);
            this.Controls.Add(this.Freq1);
            this.Controls.Add(this.Volt1);
            this.Controls.Add(this.Temp1);
            this.Controls.Add(this.Freq2);
            this.Controls.Add(this.Volt2);
            this.Controls.Add(this.Temp2);
            this.Controls.Add(this.SettingsGroup);
            this.Controls.Add(this.CalGrid);
            this.Controls.Add(this.ReadSettings);
            this.Controls.Add(this.WriteSettings);
            this.Controls.Add(this.Defaults);
            this.Controls.Add(this.OmnicommImport);
            this.Controls.Add(this.SaveFile);
            this.Controls.Add(this.OpenFile);
            this.Controls.Add(this.Service);
            this.Controls.Add(this.Firmware);
            this.Controls.Add(this.FirmwareProgress);
            this.Controls.Add(this.StatusBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SeldeRo - конфигуратор индикаторов уровня топлива KAR-FLI";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.Logo)).EndInit();
            this.SettingsGroup.ResumeLayout(false);
            this.SettingsGroup.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.AvrgLevelBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TankVolume1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TankVolume2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.FuelAlert1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.FuelAlert2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Address1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Address2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.KoefAnal1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.KoefAnal2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.KoefFreq1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.KoefFreq2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.CalGrid)).EndInit();
            this.StatusBar.ResumeLayout(false);
            this.StatusBar.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.PictureBox Logo;
        private System.Windows.Forms.Label DeviceTypeLabel;
        private System.Windows.Forms.ComboBox DeviceType;
        private System.Windows.Forms.Label PortNameLabel;
        private System.Windows.Forms.ComboBox PortName;
        private System.Windows.Forms.Button Connect;
        private VerticalProgressBar FuelBar1;
        private VerticalProgressBar FuelBar2;
        private System.Windows.Forms.Label Freq1;
        private System.Windows.Forms.Label Volt1;
        private System.Windows.Forms.Label Temp1;
        private System.Windows.Forms.Label Freq2;
        private System.Windows.Forms.Label Volt2;
        private System.Windows.Forms.Label Temp2;
        private System.Windows.Forms.GroupBox SettingsGroup;
        private System.Windows.Forms.Label ModeLabel;
        private System.Windows.Forms.ComboBox ModeBox;
        private System.Windows.Forms.Label AvrgLevelLabel;
        private System.Windows.Forms.NumericUpDown AvrgLevelBox;
        private System.Windows.Forms.Label TempSourceLabel;
        private System.Windows.Forms.ComboBox TempSourceBox;
        private System.Windows.Forms.Label SaveModeLabel;
        private System.Windows.Forms.ComboBox SaveModeBox;
        private System.Windows.Forms.CheckBox Channel2DisableBox;
        private System.Windows.Forms.Label Tank1Label;
        private System.Windows.Forms.Label Tank2Label;
        private System.Windows.Forms.Label TankVolumeLabel;
        private System.Windows.Forms.NumericUpDown TankVolume1;
        private System.Windows.Forms.NumericUpDown TankVolume2;
        private System.Windows.Forms.Label FuelAlertLabel;
        private System.Windows.Forms.NumericUpDown FuelAlert1;
        private System.Windows.Forms.NumericUpDown FuelAlert2;
        private System.Windows.Forms.Label AddressLabel;
        private System.Windows.Forms.NumericUpDown Address1;
        private System.Windows.Forms.NumericUpDown Address2;
        private System.Windows.Forms.Label KoefAnalLabel;
        private System.Windows.Forms.NumericUpDown KoefAnal1;
        private System.Windows.Forms.NumericUpDown KoefAnal2;
        private System.Windows.Forms.Label KoefFreqLabel;
        private System.Windows.Forms.NumericUpDown KoefFreq1;
        private System.Windows.Forms.NumericUpDown KoefFreq2;
        private System.Windows.Forms.DataGridView CalGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn Input1Column;
        private System.Windows.Forms.DataGridViewTextBoxColumn Fuel1Column;
        private System.Windows.Forms.DataGridViewTextBoxColumn Input2Column;
        private System.Windows.Forms.DataGridViewTextBoxColumn Fuel2Column;
        private System.Windows.Forms.Button ReadSettings;
        private System.Windows.Forms.Button WriteSettings;
        private System.Windows.Forms.Button Defaults;
        private System.Windows.Forms.Button OmnicommImport;
        private System.Windows.Forms.Button SaveFile;
        private System.Windows.Forms.Button OpenFile;
        private System.Windows.Forms.Button Service;
        private System.Windows.Forms.Button Firmware;
        private System.Windows.Forms.ProgressBar FirmwareProgress;
        private System.Windows.Forms.StatusStrip StatusBar;
        private System.Windows.Forms.ToolStripStatusLabel Status;
        private System.Windows.Forms.Timer PollTimer;
        private System.Windows.Forms.Timer FirmwareTimer;
    }
}
