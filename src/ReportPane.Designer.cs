namespace MagicCells
{
    partial class ReportPane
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportPane));
            this.xpPanelGroup = new UIComponents.XPPanelGroup();
            this.xpPanel1 = new UIComponents.XPPanel(388);
            this.purpleGlyphsImageSet = new UIComponents.ImageSet();
            this.buttonSelect = new System.Windows.Forms.Button();
            this.labelLang = new System.Windows.Forms.Label();
            this.linkLabelLang = new System.Windows.Forms.LinkLabel();
            this.labelFormat = new System.Windows.Forms.Label();
            this.linkLabelFormat = new System.Windows.Forms.LinkLabel();
            this.checkBoxLock = new System.Windows.Forms.CheckBox();
            this.labelLocation = new System.Windows.Forms.Label();
            this.labelOlap = new System.Windows.Forms.Label();
            this.labelServer = new System.Windows.Forms.Label();
            this.linkLabelOlap = new System.Windows.Forms.LinkLabel();
            this.linkLabelLocation = new System.Windows.Forms.LinkLabel();
            this.linkLabelServer = new System.Windows.Forms.LinkLabel();
            this.buttonReportBuilder = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.contact = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.xpPanelGroup)).BeginInit();
            this.xpPanelGroup.SuspendLayout();
            this.xpPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // xpPanelGroup
            // 
            this.xpPanelGroup.AutoScroll = true;
            this.xpPanelGroup.AutoSize = true;
            this.xpPanelGroup.BackColor = System.Drawing.Color.Transparent;
            this.xpPanelGroup.Controls.Add(this.xpPanel1);
            this.xpPanelGroup.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xpPanelGroup.Location = new System.Drawing.Point(0, 0);
            this.xpPanelGroup.Name = "xpPanelGroup";
            this.xpPanelGroup.PanelGradient = ((UIComponents.GradientColor)(resources.GetObject("xpPanelGroup.PanelGradient")));
            this.xpPanelGroup.Size = new System.Drawing.Size(187, 413);
            this.xpPanelGroup.TabIndex = 0;
            // 
            // xpPanel1
            // 
            this.xpPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.xpPanel1.BackColor = System.Drawing.Color.Transparent;
            this.xpPanel1.Caption = "Instellingen";
            this.xpPanel1.CaptionCornerType = UIComponents.CornerType.Top;
            this.xpPanel1.CaptionGradient.End = System.Drawing.Color.FromArgb(200, 213, 247);
            this.xpPanel1.CaptionGradient.Start = System.Drawing.Color.White;
            this.xpPanel1.CaptionGradientMode = System.Drawing.Drawing2D.LinearGradientMode.BackwardDiagonal;
            this.xpPanel1.CaptionUnderline = System.Drawing.Color.FromArgb(255, 255, 255);
            this.xpPanel1.CollapsedGlyphs.Highlight = 1;
            this.xpPanel1.CollapsedGlyphs.ImageSet = this.purpleGlyphsImageSet;
            this.xpPanel1.CollapsedGlyphs.Normal = 0;
            this.xpPanel1.CollapsedGlyphs.Pressed = 1;
            this.xpPanel1.Controls.Add(this.contact);
            this.xpPanel1.Controls.Add(this.label1);
            this.xpPanel1.Controls.Add(this.buttonSelect);
            this.xpPanel1.Controls.Add(this.labelLang);
            this.xpPanel1.Controls.Add(this.linkLabelLang);
            this.xpPanel1.Controls.Add(this.labelFormat);
            this.xpPanel1.Controls.Add(this.linkLabelFormat);
            this.xpPanel1.Controls.Add(this.checkBoxLock);
            this.xpPanel1.Controls.Add(this.labelLocation);
            this.xpPanel1.Controls.Add(this.labelOlap);
            this.xpPanel1.Controls.Add(this.labelServer);
            this.xpPanel1.Controls.Add(this.linkLabelOlap);
            this.xpPanel1.Controls.Add(this.linkLabelLocation);
            this.xpPanel1.Controls.Add(this.linkLabelServer);
            this.xpPanel1.Controls.Add(this.buttonReportBuilder);
            this.xpPanel1.CurveRadius = 1;
            this.xpPanel1.ExpandedGlyphs.Highlight = 3;
            this.xpPanel1.ExpandedGlyphs.ImageSet = this.purpleGlyphsImageSet;
            this.xpPanel1.ExpandedGlyphs.Normal = 2;
            this.xpPanel1.ExpandedGlyphs.Pressed = 3;
            this.xpPanel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.xpPanel1.ForeColor = System.Drawing.SystemColors.WindowText;
            this.xpPanel1.HorzAlignment = System.Drawing.StringAlignment.Near;
            this.xpPanel1.ImageItems.ImageSet = null;
            this.xpPanel1.Location = new System.Drawing.Point(8, 8);
            this.xpPanel1.Name = "xpPanel1";
            this.xpPanel1.PanelGradient.End = System.Drawing.Color.FromArgb(214, 223, 247);
            this.xpPanel1.PanelGradient.Start = System.Drawing.Color.FromArgb(214, 223, 247);
            this.xpPanel1.PanelGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.xpPanel1.Size = new System.Drawing.Size(171, 388);
            this.xpPanel1.TabIndex = 0;
            this.xpPanel1.TextColors.Background = System.Drawing.Color.White;
            this.xpPanel1.TextColors.Foreground = System.Drawing.Color.Blue;
            this.xpPanel1.TextHighlightColors.Foreground = System.Drawing.Color.FromArgb(66, 142, 255);
            this.xpPanel1.VertAlignment = System.Drawing.StringAlignment.Center;
            // 
            // purpleGlyphsImageSet
            // 
            this.purpleGlyphsImageSet.Images.AddRange(new System.Drawing.Image[] {
                ((System.Drawing.Image)(resources.GetObject("purpleGlyphsImageSet.Images"))),
                ((System.Drawing.Image)(resources.GetObject("purpleGlyphsImageSet.Images1"))),
                ((System.Drawing.Image)(resources.GetObject("purpleGlyphsImageSet.Images2"))),
                ((System.Drawing.Image)(resources.GetObject("purpleGlyphsImageSet.Images3")))});
            this.purpleGlyphsImageSet.Size = new System.Drawing.Size(21, 21);
            this.purpleGlyphsImageSet.TransparentColor = System.Drawing.Color.Empty;
            // 
            // buttonSelect
            // 
            this.buttonSelect.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.buttonSelect.ForeColor = System.Drawing.Color.Blue;
            this.buttonSelect.Location = new System.Drawing.Point(101, 76);
            this.buttonSelect.Name = "buttonSelect";
            this.buttonSelect.Size = new System.Drawing.Size(25, 23);
            this.buttonSelect.TabIndex = 15;
            this.buttonSelect.Text = "...";
            this.buttonSelect.UseVisualStyleBackColor = true;
            this.buttonSelect.Click += new System.EventHandler(this.buttonSelect_Click);
            // 
            // labelLang
            // 
            this.labelLang.AutoSize = true;
            this.labelLang.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.labelLang.Location = new System.Drawing.Point(9, 247);
            this.labelLang.Name = "labelLang";
            this.labelLang.Size = new System.Drawing.Size(114, 13);
            this.labelLang.TabIndex = 14;
            this.labelLang.Text = "English (United States)";
            // 
            // linkLabelLang
            // 
            this.linkLabelLang.AutoSize = true;
            this.linkLabelLang.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.linkLabelLang.LinkColor = System.Drawing.Color.Blue;
            this.linkLabelLang.Location = new System.Drawing.Point(9, 228);
            this.linkLabelLang.Name = "linkLabelLang";
            this.linkLabelLang.Size = new System.Drawing.Size(63, 15);
            this.linkLabelLang.TabIndex = 13;
            this.linkLabelLang.TabStop = true;
            this.linkLabelLang.Text = "Language";
            this.linkLabelLang.Click += new System.EventHandler(this.linkLabelLang_Click);
            // 
            // labelFormat
            // 
            this.labelFormat.AutoSize = true;
            this.labelFormat.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.labelFormat.Location = new System.Drawing.Point(9, 210);
            this.labelFormat.Name = "labelFormat";
            this.labelFormat.Size = new System.Drawing.Size(78, 13);
            this.labelFormat.TabIndex = 12;
            this.labelFormat.Text = "SimpleAndBlue";
            // 
            // linkLabelFormat
            // 
            this.linkLabelFormat.AutoSize = true;
            this.linkLabelFormat.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.linkLabelFormat.LinkColor = System.Drawing.Color.Blue;
            this.linkLabelFormat.Location = new System.Drawing.Point(9, 191);
            this.linkLabelFormat.Name = "linkLabelFormat";
            this.linkLabelFormat.Size = new System.Drawing.Size(46, 15);
            this.linkLabelFormat.TabIndex = 11;
            this.linkLabelFormat.TabStop = true;
            this.linkLabelFormat.Text = "Format";
            this.linkLabelFormat.Click += new System.EventHandler(this.linkLabelFormat_Click);
            // 
            // checkBoxLock
            // 
            this.checkBoxLock.AutoCheck = false;
            this.checkBoxLock.AutoSize = true;
            this.checkBoxLock.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Underline);
            this.checkBoxLock.ForeColor = System.Drawing.Color.Blue;
            this.checkBoxLock.Location = new System.Drawing.Point(12, 271);
            this.checkBoxLock.Name = "checkBoxLock";
            this.checkBoxLock.Size = new System.Drawing.Size(100, 19);
            this.checkBoxLock.TabIndex = 10;
            this.checkBoxLock.Text = "Vergrendelen";
            this.checkBoxLock.UseVisualStyleBackColor = true;
            this.checkBoxLock.Click += new System.EventHandler(this.checkBoxLock_Click);
            // 
            // labelLocation
            // 
            this.labelLocation.AutoSize = true;
            this.labelLocation.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.labelLocation.Location = new System.Drawing.Point(9, 173);
            this.labelLocation.Name = "labelLocation";
            this.labelLocation.Size = new System.Drawing.Size(0, 13);
            this.labelLocation.TabIndex = 9;
            // 
            // labelOlap
            // 
            this.labelOlap.AutoSize = true;
            this.labelOlap.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.labelOlap.Location = new System.Drawing.Point(9, 136);
            this.labelOlap.Name = "labelOlap";
            this.labelOlap.Size = new System.Drawing.Size(0, 13);
            this.labelOlap.TabIndex = 8;
            // 
            // labelServer
            // 
            this.labelServer.AutoSize = true;
            this.labelServer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.labelServer.Location = new System.Drawing.Point(9, 99);
            this.labelServer.Name = "labelServer";
            this.labelServer.Size = new System.Drawing.Size(0, 13);
            this.labelServer.TabIndex = 7;
            // 
            // linkLabelOlap
            // 
            this.linkLabelOlap.AutoSize = true;
            this.linkLabelOlap.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.linkLabelOlap.LinkColor = System.Drawing.Color.Blue;
            this.linkLabelOlap.Location = new System.Drawing.Point(9, 117);
            this.linkLabelOlap.Name = "linkLabelOlap";
            this.linkLabelOlap.Size = new System.Drawing.Size(92, 15);
            this.linkLabelOlap.TabIndex = 6;
            this.linkLabelOlap.TabStop = true;
            this.linkLabelOlap.Text = "Analysis Project";
            this.linkLabelOlap.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.labelOlap_LinkClicked);
            // 
            // linkLabelLocation
            // 
            this.linkLabelLocation.AutoSize = true;
            this.linkLabelLocation.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.linkLabelLocation.LinkColor = System.Drawing.Color.Blue;
            this.linkLabelLocation.Location = new System.Drawing.Point(9, 154);
            this.linkLabelLocation.Name = "linkLabelLocation";
            this.linkLabelLocation.Size = new System.Drawing.Size(78, 15);
            this.linkLabelLocation.TabIndex = 5;
            this.linkLabelLocation.TabStop = true;
            this.linkLabelLocation.Text = "Report folder";
            this.linkLabelLocation.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.labelLocation_LinkClicked);
            // 
            // linkLabelServer
            // 
            this.linkLabelServer.AutoSize = true;
            this.linkLabelServer.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.linkLabelServer.LinkColor = System.Drawing.Color.Blue;
            this.linkLabelServer.Location = new System.Drawing.Point(9, 80);
            this.linkLabelServer.Name = "linkLabelServer";
            this.linkLabelServer.Size = new System.Drawing.Size(89, 15);
            this.linkLabelServer.TabIndex = 4;
            this.linkLabelServer.TabStop = true;
            this.linkLabelServer.Text = "Analysis Server";
            this.linkLabelServer.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.labelServer_LinkClicked);
            // 
            // buttonReportBuilder
            // 
            this.buttonReportBuilder.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.buttonReportBuilder.ForeColor = System.Drawing.Color.Blue;
            this.buttonReportBuilder.Location = new System.Drawing.Point(12, 44);
            this.buttonReportBuilder.Name = "buttonReportBuilder";
            this.buttonReportBuilder.Size = new System.Drawing.Size(139, 23);
            this.buttonReportBuilder.TabIndex = 2;
            this.buttonReportBuilder.Text = "Rapport Architect";
            this.buttonReportBuilder.UseVisualStyleBackColor = true;
            this.buttonReportBuilder.Click += new System.EventHandler(this.buttonReportBuilder_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.label1.Location = new System.Drawing.Point(12, 332);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(77, 13);
            this.label1.TabIndex = 16;
            this.label1.Text = "Contact && Info:";
            // 
            // contact
            // 
            this.contact.AutoSize = true;
            this.contact.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.contact.Location = new System.Drawing.Point(12, 348);
            this.contact.Name = "contact";
            this.contact.Size = new System.Drawing.Size(138, 13);
            this.contact.TabIndex = 17;
            this.contact.TabStop = true;
            this.contact.Text = "info@reports.example";
            this.contact.Click += new System.EventHandler(this.contact_Click);
            // 
            // ReportPane
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.xpPanelGroup);
            this.Name = "ReportPane";
            this.Size = new System.Drawing.Size(187, 413);
            this.Load += new System.EventHandler(this.ReportPane_Load_1);
            ((System.ComponentModel.ISupportInitialize)(this.xpPanelGroup)).EndInit();
            this.xpPanelGroup.ResumeLayout(false);
            this.xpPanel1.ResumeLayout(false);
            this.xpPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private UIComponents.XPPanel xpPanel1;
        internal UIComponents.XPPanelGroup xpPanelGroup;
        private System.Windows.Forms.Button buttonReportBuilder;
        private System.Windows.Forms.LinkLabel linkLabelOlap;
        private System.Windows.Forms.LinkLabel linkLabelLocation;
        private System.Windows.Forms.LinkLabel linkLabelServer;
        private UIComponents.ImageSet purpleGlyphsImageSet;
        private System.Windows.Forms.Label labelOlap;
        private System.Windows.Forms.Label labelServer;
        private System.Windows.Forms.Label labelLocation;
        public System.Windows.Forms.CheckBox checkBoxLock;
        private System.Windows.Forms.Label labelFormat;
        private System.Windows.Forms.LinkLabel linkLabelFormat;
        private System.Windows.Forms.Label labelLang;
        private System.Windows.Forms.LinkLabel linkLabelLang;
        private System.Windows.Forms.Button buttonSelect;
        private System.Windows.Forms.LinkLabel contact;
        private System.Windows.Forms.Label label1;
    }
}
