namespace BeldevelMusic2Lyrics
{
	partial class MainForm
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label label_Begin;
		private System.Windows.Forms.DateTimePicker dateTimePicker_Begin;
		private System.Windows.Forms.Label label_End;
		private System.Windows.Forms.DateTimePicker dateTimePicker_End;
		private System.Windows.Forms.Label label_StationId;
		private DorteRa.Controls.FormTextBox formTextBox_StationId;
		private System.Windows.Forms.Button button_Station;
		private System.Windows.Forms.Label label_OutputPath;
		private DorteRa.Controls.FileNameTextBox fileNameTextBox_OutputPath;
		private System.Windows.Forms.Button button_OutputPath;
		private System.Windows.Forms.Button button_Save;
		private System.Windows.Forms.TextBox textBox_Lyrics;

		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null)){
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.label_Begin = new System.Windows.Forms.Label();
			this.dateTimePicker_Begin = new System.Windows.Forms.DateTimePicker();
			this.label_End = new System.Windows.Forms.Label();
			this.dateTimePicker_End = new System.Windows.Forms.DateTimePicker();
			this.label_StationId = new System.Windows.Forms.Label();
			this.formTextBox_StationId = new DorteRa.Controls.FormTextBox();
			this.button_Station = new System.Windows.Forms.Button();
			this.label_OutputPath = new System.Windows.Forms.Label();
			this.fileNameTextBox_OutputPath = new DorteRa.Controls.FileNameTextBox();
			this.button_OutputPath = new System.Windows.Forms.Button();
			this.button_Save = new System.Windows.Forms.Button();
			this.textBox_Lyrics = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// label_Begin
			// 
			this.label_Begin.AutoSize = true;
			this.label_Begin.Location = new System.Drawing.Point(12, 15);
			this.label_Begin.Name = "label_Begin";
			this.label_Begin.Text = "開始時刻";
			// 
			// dateTimePicker_Begin
			// 
			this.dateTimePicker_Begin.CustomFormat = "yyyy/MM/dd HH:mm:ss";
			this.dateTimePicker_Begin.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dateTimePicker_Begin.Location = new System.Drawing.Point(80, 12);
			this.dateTimePicker_Begin.Name = "dateTimePicker_Begin";
			this.dateTimePicker_Begin.Size = new System.Drawing.Size(160, 19);
			this.dateTimePicker_Begin.TabIndex = 0;
			// 
			// label_End
			// 
			this.label_End.AutoSize = true;
			this.label_End.Location = new System.Drawing.Point(12, 40);
			this.label_End.Name = "label_End";
			this.label_End.Text = "終了時刻";
			// 
			// dateTimePicker_End
			// 
			this.dateTimePicker_End.CustomFormat = "yyyy/MM/dd HH:mm:ss";
			this.dateTimePicker_End.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dateTimePicker_End.Location = new System.Drawing.Point(80, 37);
			this.dateTimePicker_End.Name = "dateTimePicker_End";
			this.dateTimePicker_End.Size = new System.Drawing.Size(160, 19);
			this.dateTimePicker_End.TabIndex = 1;
			// 
			// label_StationId
			// 
			this.label_StationId.AutoSize = true;
			this.label_StationId.Location = new System.Drawing.Point(12, 65);
			this.label_StationId.Name = "label_StationId";
			this.label_StationId.Text = "取得局ID";
			// 
			// formTextBox_StationId
			// 
			this.formTextBox_StationId.Location = new System.Drawing.Point(80, 62);
			this.formTextBox_StationId.Name = "formTextBox_StationId";
			this.formTextBox_StationId.Size = new System.Drawing.Size(160, 19);
			this.formTextBox_StationId.TabIndex = 2;
			// 
			// button_Station
			// 
			this.button_Station.Location = new System.Drawing.Point(246, 60);
			this.button_Station.Name = "button_Station";
			this.button_Station.Size = new System.Drawing.Size(30, 23);
			this.button_Station.TabIndex = 3;
			this.button_Station.Text = "...";
			this.button_Station.Click += new System.EventHandler(this.button_Station_Click);
			// 
			// label_OutputPath
			// 
			this.label_OutputPath.AutoSize = true;
			this.label_OutputPath.Location = new System.Drawing.Point(12, 90);
			this.label_OutputPath.Name = "label_OutputPath";
			this.label_OutputPath.Text = "出力先";
			// 
			// fileNameTextBox_OutputPath
			// 
			this.fileNameTextBox_OutputPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.fileNameTextBox_OutputPath.Location = new System.Drawing.Point(80, 87);
			this.fileNameTextBox_OutputPath.Name = "fileNameTextBox_OutputPath";
			this.fileNameTextBox_OutputPath.Size = new System.Drawing.Size(300, 19);
			this.fileNameTextBox_OutputPath.TabIndex = 4;
			this.fileNameTextBox_OutputPath.TextInputMode = DorteRa.Controls.FileNameTextBox.InputMode.Path;
			// 
			// button_OutputPath
			// 
			this.button_OutputPath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.button_OutputPath.Location = new System.Drawing.Point(386, 85);
			this.button_OutputPath.Name = "button_OutputPath";
			this.button_OutputPath.Size = new System.Drawing.Size(30, 23);
			this.button_OutputPath.TabIndex = 5;
			this.button_OutputPath.Text = "...";
			this.button_OutputPath.Click += new System.EventHandler(this.button_OutputPath_Click);
			// 
			// button_Save
			// 
			this.button_Save.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.button_Save.Location = new System.Drawing.Point(341, 114);
			this.button_Save.Name = "button_Save";
			this.button_Save.Size = new System.Drawing.Size(75, 23);
			this.button_Save.TabIndex = 6;
			this.button_Save.Text = "出力";
			this.button_Save.Click += new System.EventHandler(this.button_Save_Click);
			// 
			// textBox_Lyrics
			// 
			this.textBox_Lyrics.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.textBox_Lyrics.Location = new System.Drawing.Point(12, 143);
			this.textBox_Lyrics.Multiline = true;
			this.textBox_Lyrics.Name = "textBox_Lyrics";
			this.textBox_Lyrics.ReadOnly = true;
			this.textBox_Lyrics.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBox_Lyrics.Size = new System.Drawing.Size(404, 200);
			this.textBox_Lyrics.TabIndex = 7;
			this.textBox_Lyrics.WordWrap = false;
			// 
			// MainForm
			// 
			this.AcceptButton = this.button_Save;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(428, 355);
			this.Controls.Add(this.label_Begin);
			this.Controls.Add(this.dateTimePicker_Begin);
			this.Controls.Add(this.label_End);
			this.Controls.Add(this.dateTimePicker_End);
			this.Controls.Add(this.label_StationId);
			this.Controls.Add(this.formTextBox_StationId);
			this.Controls.Add(this.button_Station);
			this.Controls.Add(this.label_OutputPath);
			this.Controls.Add(this.fileNameTextBox_OutputPath);
			this.Controls.Add(this.button_OutputPath);
			this.Controls.Add(this.button_Save);
			this.Controls.Add(this.textBox_Lyrics);
			this.Name = "MainForm";
			this.Text = "BeldevelMusic2Lyrics";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
