namespace SeldeRo
{
    partial class OmnicommImportForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OmnicommImportForm));
            this.ImportToFirstTank = new System.Windows.Forms.CheckBox();
            this.ImportToSecondTank = new System.Windows.Forms.CheckBox();
            this.FileFullPath = new System.Windows.Forms.TextBox();
            this.SelectFileButton = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.ImportAccuracy = new System.Windows.Forms.Label();
            this.CalTablesCount = new System.Windows.Forms.Label();
            this.CalRowsCount = new System.Windows.Forms.Label();
            this.StartImport = new System.Windows.Forms.Button();
            this.CloseBtn = new System.Windows.Forms.Button();
            this.AutoTankVolume = new System.Windows.Forms.CheckBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ImportToFirstTank
            // 
            this.ImportToFirstTank.AutoSize = true;
            this.ImportToFirstTank.Checked = true;
            this.ImportToFirstTank.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ImportToFirstTank.Location = new System.Drawing.Point(13, 43);
            this.ImportToFirstTank.Name = "ImportToFirstTank";
            this.ImportToFirstTank.Size = new System.Drawing.Size(136, 17);
            this.ImportToFirstTank.TabIndex = 0;
            this.ImportToFirstTank.Text = "Импорт в первый бак";
            this.ImportToFirstTank.UseVisualStyleBackColor = true;
            // 
            // ImportToSecondTank
            // 
            this.ImportToSecondTank.AutoSize = true;
            this.ImportToSecondTank.Checked = true;
            this.ImportToSecondTank.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ImportToSecondTank.Location = new System.Drawing.Point(12, 66);
            this.ImportToSecondTank.Name = "ImportToSecondTank";
            this.ImportToSecondTank.Size = new System.Drawing.Size(139, 17);
            this.ImportToSecondTank.TabIndex = 1;
            this.ImportToSecondTank.Text = "Импорт во второй бак";
            this.ImportToSecondTank.UseVisualStyleBackColor = true;
            // 
            // FileFullPath
            // 
            this.FileFullPath.Location = new System.Drawing.Point(13, 13);
            this.FileFullPath.Name = "FileFullPath";
            this.FileFullPath.ReadOnly = true;
            this.FileFullPath.Size = new System.Drawing.Size(296, 20);
            this.FileFullPath.TabIndex = 2;
            // 
            // SelectFileButton
            // 
            this.SelectFileButton.Location = new System.Drawing.Point(315, 12);
            this.SelectFileButton.Name = "SelectFileButton";
            this.SelectFileButton.Size = new System.Drawing.Size(75, 22);
            this.SelectFileButton.TabIndex = 3;
            this.SelectFileButton.Text = "Выбрать";
            this.SelectFileButton.UseVisualStyleBackColor = true;
            this.SelectFileButton.Click += new System.EventHandler(this.SelectFileButton_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.ImportAccuracy);
            this.panel1.Controls.Add(this.CalTablesCount);
            this.panel1.Controls.Add(this.CalRowsCount);
            this.panel1.Location = new System.Drawing.Point(170, 39);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(220, 73);
            this.panel1.TabIndex = 4;
            // 
            // ImportAccuracy
            // 
            this.ImportAccuracy.AutoSize = true;
            this.ImportAccuracy.Location = new System.Drawing.Point(3, 50);
            this.ImportAccuracy.Name = "ImportAccuracy";
            this.ImportAccuracy.Size = new System.Drawing.Size(0, 13);
            this.ImportAccuracy.TabIndex = 2;
            // 
            // CalTablesCount
            // 
            this.CalTablesCount.AutoSize = true;
            this.CalTablesCount.Location = new System.Drawing.Point(3, 6);
            this.CalTablesCount.Name = "CalTablesCount";
            this.CalTablesCount.Size = new System.Drawing.Size(0, 13);
            this.CalTablesCount.TabIndex = 1;
            // 
            // CalRowsCount
            // 
            this.CalRowsCount.AutoSize = true;
            this.CalRowsCount.Location = new System.Drawing.Point(3, 28);
            this.CalRowsCount.Name = "CalRowsCount";
            this.CalRowsCount.Size = new System.Drawing.Size(0, 13);
            this.CalRowsCount.TabIndex = 0;
            // 
            // StartImport
            // 
            this.StartImport.BackColor = System.Drawing.Color.Lime;
            this.StartImport.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.StartImport.Location = new System.Drawing.Point(176, 118);
            this.StartImport.Name = "StartImport";
            this.StartImport.Size = new System.Drawing.Size(104, 31);
            this.StartImport.TabIndex = 5;
            this.StartImport.Text = "Выполнить";
            this.StartImport.UseVisualStyleBackColor = false;
            this.StartImport.Click += new System.EventHandler(this.StartImport_Click);
            // 
            // CloseBtn
            // 
            this.CloseBtn.BackColor = System.Drawing.Color.Lime;
            this.CloseBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.CloseBtn.Location = new System.Drawing.Point(286, 118);
            this.CloseBtn.Name = "Close";
            this.CloseBtn.Size = new System.Drawing.Size(104, 31);
            this.CloseBtn.TabIndex = 6;
            this.CloseBtn.Text = "Закрыть";
            this.CloseBtn.UseVisualStyleBackColor = false;
            this.CloseBtn.Click += new System.EventHandler(this.Close_Click);
            // 
            // AutoTankVolume
            // 
            this.AutoTankVolume.AutoSize = true;
            this.AutoTankVolume.Checked = true;
            this.AutoTankVolume.CheckState = System.Windows.Forms.CheckState.Checked;
            this.AutoTankVolume.Location = new System.Drawing.Point(12, 89);
            this.AutoTankVolume.Name = "AutoTankVolume";
            this.AutoTankVolume.Size = new System.Drawing.Size(153, 17);
            this.AutoTankVolume.TabIndex = 1;
            this.AutoTankVolume.Text = "Авторасчет объема бака";
            this.AutoTankVolume.UseVisualStyleBackColor = true;
            // 
            // OmnicommImportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(404, 162);
            this.Controls.Add(this.CloseBtn);
            this.Controls.Add(this.StartImport);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.SelectFileButton);
            this.Controls.Add(this.FileFullPath);
            this.Controls.Add(this.AutoTankVolume);
            this.Controls.Add(this.ImportToSecondTank);
            this.Controls.Add(this.ImportToFirstTank);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "OmnicommImportForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Импорт из Omnicomm LLS Monitor";
            this.Load += new System.EventHandler(this.OmnicommImportForm_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.CheckBox ImportToFirstTank;
        private System.Windows.Forms.CheckBox ImportToSecondTank;
        private System.Windows.Forms.TextBox FileFullPath;
        private System.Windows.Forms.Button SelectFileButton;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label ImportAccuracy;
        private System.Windows.Forms.Label CalTablesCount;
        private System.Windows.Forms.Label CalRowsCount;
        private System.Windows.Forms.Button StartImport;
        private System.Windows.Forms.Button CloseBtn;
        private System.Windows.Forms.CheckBox AutoTankVolume;
    }
}
