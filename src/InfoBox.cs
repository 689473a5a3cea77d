/*
 * A borderless, always-on-top form that is hidden from the taskbar and shows drop and submission
 * counters. It expands while the mouse is over it and collapses to a thin strip when the mouse
 * leaves. Each counter exists only as the text of a label. The int properties write
 * value.ToString() into their label and parse it back, and they marshal to the UI thread through
 * Invoke when called from another thread. Mouse entry on the form, the panel or most labels sets
 * IsBig, and its setter calls Repaint. Repaint is the one place that applies the height and panel
 * visibility. Entry raises MouseActive, and leaving near the edge raises MouseInactive.
 */
namespace TagBar.GUI {
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	public class InfoBox : System.Windows.Forms.Form {


		//Delegates
		private delegate string GetLabelValueDelegate(Label label);
		private delegate void SetLabelValueDelegate(Label label, string text);

	
		private System.ComponentModel.Container components = null;

		#region GUI

		private System.Windows.Forms.Panel panelMain;

		private System.Windows.Forms.Label labelDropedUrls;
		private System.Windows.Forms.Label labelDropedFiles;
		private System.Windows.Forms.Label labelDouble;
		private System.Windows.Forms.Label labelFailed;
		private System.Windows.Forms.Label labelSubmitted;
		private System.Windows.Forms.Label labelReadAudioTags;
		private System.Windows.Forms.Label labelDoubleValue;
		private System.Windows.Forms.Label labelFailedValue;
		private System.Windows.Forms.Label labelSubmittedValue;
		private System.Windows.Forms.Label labelReadAudioTagsValue;
		private System.Windows.Forms.Label labelDropedUrlsValue;
		private System.Windows.Forms.Label labelDropedFilesValue;
		private System.Windows.Forms.Label labelSubmissions;
		private System.Windows.Forms.Label labelDropedValue;
		private System.Windows.Forms.Label labelDrops;
		private System.Windows.Forms.Label labelSubmissionsValue;
		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanelDrops;
		private System.Windows.Forms.PictureBox pictureBoxDropsActive;
		private System.Windows.Forms.Label labelActiveValue;
		private System.Windows.Forms.Label labelActive;

		#endregion GUI


		#region Member variables

		//MouseEvents
		public event EventHandler MouseActive;
		public event EventHandler MouseInactive;
		      
		//Size
		private bool isBig;
		/// <summary>
		/// Height of the collapsed strip; heightBig is the expanded height. Both are applied only
		/// through Repaint.
		/// </summary>
		private int heightSmall = 5;
		private int heightBig = 100;
 
		#endregion Member variables

		#region Constructors

		/// <summary>
		/// Zeroing every counter replaces the designer's sample label texts such as "424". The
		/// counter getters then parse "0" until callers set real values.
		/// </summary>
		public InfoBox() {
			InitializeComponent();
		
			Droped = 0;
			DropedFiles = 0;
			DropedURLs = 0;
			ReadAudioTags = 0;
			Submissions = 0;
			Submitted = 0;
			Failed = 0;
			DoubleSubmission = 0;
			ActiveSubmissions = 0;
			
		}

		#endregion Constructors


		#region GUI Methodes

		/// <summary>
		/// Only reapplies the size state through Repaint; it does not call the base
		/// Control.Refresh.
		/// </summary>
		public void Refresh() {
			Repaint();
		}

		#region Thread Save

		/// <summary>
		/// When called off the UI thread, the method re-invokes itself through Invoke, which blocks
		/// until the UI thread runs it. That second call takes the else branch and sets the text
		/// directly.
		/// </summary>
		private void SetLabelValue(Label label, string text) {
			if(label.InvokeRequired == true) {
				label.Invoke(new SetLabelValueDelegate(SetLabelValue), new object[] {label, text});
			} else {
				label.Text = text;
			}
		}

		/// <summary>
		/// Same marshalling as SetLabelValue; Invoke returns the inner call's result as an object,
		/// which is cast back to string.
		/// </summary>
		private string GetLabelValue(Label label) {
			if(label.InvokeRequired == true) {
				return (string) label.Invoke(new GetLabelValueDelegate(GetLabelValue), new object[] {label});
			} else {
				return label.Text;
			}
		}

		#endregion Thread Save

		private void Repaint() {
			// Collapsed: with the defaults the form becomes 5 pixels high and the panel is hidden,
			// so no counters show.
			if(IsBig == false) {
				this.Height = HeightSmall;
				panelMain.Visible = false;
			} else {
				this.Height = HeightBig;
				panelMain.Visible = true;
			}
		}
	
		#endregion Gui Methodes

		#region Member Variables

		public bool HandleDropVisible {
			set { pictureBoxDropsActive.Visible = value; }
			get { return pictureBoxDropsActive.Visible; }
		}

		public int HeightBig {
			set { heightBig = value; }
			get { return heightBig; }
		}

		public int HeightSmall {
			set { heightSmall = value; }
			get { return heightSmall; }
		}

		/// <summary>
		/// The setter repaints even when the value does not change.
		/// </summary>
		public bool IsBig {
			set {
				isBig = value;		
				Repaint();
			}
			get { return isBig; }
		}

		#region ThreadSafe Members

		public int ActiveSubmissions {
			// Each get and set is its own marshalled call. Label text that is not an integer makes
			// int.Parse throw.
			get { return int.Parse(GetLabelValue(labelActiveValue)); }
			set {  SetLabelValue(labelActiveValue, value.ToString()); }
		}

		public int Droped {
			get { return int.Parse(GetLabelValue(labelDropedValue)); }	
			set {  SetLabelValue(labelDropedValue, value.ToString()); }	
		}

		public int DropedFiles {
			get { return int.Parse(GetLabelValue(labelDropedFilesValue)); }	
			set {  SetLabelValue(labelDropedFilesValue, value.ToString()); }	
		}

		public int DropedURLs {
			get { return int.Parse(GetLabelValue(labelDropedUrlsValue)); }		
			set {  SetLabelValue(labelDropedUrlsValue, value.ToString()); }
		}
	      
		public int ReadAudioTags {
			get { return int.Parse(GetLabelValue(labelReadAudioTagsValue)); }		
			set {  SetLabelValue(labelReadAudioTagsValue, value.ToString()); }
		}

		public int Submissions {
			get { return int.Parse(GetLabelValue(labelSubmissionsValue)); }		
			set {  SetLabelValue(labelSubmissionsValue, value.ToString()); }
		}

		public int Submitted {
			get { return int.Parse(GetLabelValue(labelSubmittedValue)); }		
			set {  SetLabelValue(labelSubmittedValue, value.ToString()); }
		}

		public int Failed {
			get { return int.Parse(GetLabelValue(labelFailedValue)); }		
			set {  SetLabelValue(labelFailedValue, value.ToString()); }
		}

		public int DoubleSubmission {
			get { return int.Parse(GetLabelValue(labelDoubleValue)); }		
			set {  SetLabelValue(labelDoubleValue, value.ToString()); }
		}

		#endregion ThreadSafe Members

		#endregion Member Variables

		#region Events

		#region MouseEvents

		private void infoBox_MouseEnter(object sender, System.EventArgs e) {
			// Guarded by isBig because MouseEnter and the panel's MouseHover both land here from
			// several controls. MouseActive is raised only on the change from small to big.
			if(isBig == false) {
				IsBig = true;
				panelMain.BorderStyle = BorderStyle.FixedSingle;

				if(MouseActive != null) {
					this.MouseActive(this, e);
				}
			}
		}

		/// <summary>
		/// MouseLeave also fires when the cursor moves from one child control to another inside the
		/// box. The edge test therefore collapses the box only when the screen cursor is within 1
		/// pixel of the form's Bounds or outside them. Example: with Bounds.X 100 and Width 203,
		/// the box collapses when X is at most 101 or at least 302.
		/// </summary>
		private void infoBox_MouseLeave(object sender, System.EventArgs e) {
			Point mousePos;
			mousePos = Control.MousePosition;
			if(isBig == true) {
				if((mousePos.X <= this.Bounds.X + 1 || mousePos.X >= this.Bounds.X + this.Bounds.Width - 1)
					|| (mousePos.Y <= this.Bounds.Y + 1 || mousePos.Y >= this.Bounds.Y + this.Bounds.Height - 1)) {
					IsBig = false;
					panelMain.BorderStyle = BorderStyle.None;

					if(MouseInactive != null) {
						this.MouseInactive(this, e);
					}
				}
			}
		}

		#endregion MouseEvents

		#endregion Events

		#region GUI

		/// <summary>
		/// components is never assigned here, so the child controls are released by base.Dispose.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.panelMain = new System.Windows.Forms.Panel();
			this.labelActiveValue = new System.Windows.Forms.Label();
			this.flowLayoutPanelDrops = new System.Windows.Forms.FlowLayoutPanel();
			this.labelDrops = new System.Windows.Forms.Label();
			this.labelDropedValue = new System.Windows.Forms.Label();
			this.pictureBoxDropsActive = new System.Windows.Forms.PictureBox();
			this.labelActive = new System.Windows.Forms.Label();
			this.labelSubmissionsValue = new System.Windows.Forms.Label();
			this.labelSubmissions = new System.Windows.Forms.Label();
			this.labelDoubleValue = new System.Windows.Forms.Label();
			this.labelFailedValue = new System.Windows.Forms.Label();
			this.labelSubmittedValue = new System.Windows.Forms.Label();
			this.labelReadAudioTagsValue = new System.Windows.Forms.Label();
			this.labelDropedUrlsValue = new System.Windows.Forms.Label();
			this.labelDropedFilesValue = new System.Windows.Forms.Label();
			this.labelDouble = new System.Windows.Forms.Label();
			this.labelFailed = new System.Windows.Forms.Label();
			this.labelSubmitted = new System.Windows.Forms.Label();
			this.labelReadAudioTags = new System.Windows.Forms.Label();
			this.labelDropedUrls = new System.Windows.Forms.Label();
			this.labelDropedFiles = new System.Windows.Forms.Label();
			this.panelMain.SuspendLayout();
			this.flowLayoutPanelDrops.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxDropsActive)).BeginInit();
			this.SuspendLayout();
			// 
			// panelMain
			// 
			this.panelMain.BackColor = System.Drawing.Color.Transparent;
			this.panelMain.Controls.Add(this.labelActiveValue);
			this.panelMain.Controls.Add(this.flowLayoutPanelDrops);
			this.panelMain.Controls.Add(this.labelActive);
			this.panelMain.Controls.Add(this.labelSubmissionsValue);
			this.panelMain.Controls.Add(this.labelSubmissions);
			this.panelMain.Controls.Add(this.labelDoubleValue);
			this.panelMain.Controls.Add(this.labelFailedValue);
			this.panelMain.Controls.Add(this.labelSubmittedValue);
			this.panelMain.Controls.Add(this.labelReadAudioTagsValue);
			this.panelMain.Controls.Add(this.labelDropedUrlsValue);
			this.panelMain.Controls.Add(this.labelDropedFilesValue);
			this.panelMain.Controls.Add(this.labelDouble);
			this.panelMain.Controls.Add(this.labelFailed);
			this.panelMain.Controls.Add(this.labelSubmitted);
			this.panelMain.Controls.Add(this.labelReadAudioTags);
			this.panelMain.Controls.Add(this.labelDropedUrls);
			this.panelMain.Controls.Add(this.labelDropedFiles);
			this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelMain.Location = new System.Drawing.Point(0, 0);
			this.panelMain.Margin = new System.Windows.Forms.Padding(0);
			this.panelMain.Name = "panelMain";
			this.panelMain.Padding = new System.Windows.Forms.Padding(3);
			this.panelMain.Size = new System.Drawing.Size(203, 88);
			this.panelMain.TabIndex = 0;
			this.panelMain.MouseLeave += new System.EventHandler(this.infoBox_MouseLeave);
			this.panelMain.MouseHover += new System.EventHandler(this.infoBox_MouseEnter);
			this.panelMain.MouseEnter += new System.EventHandler(this.infoBox_MouseEnter);
			// 
			// labelActiveValue
			// 
			this.labelActiveValue.AutoSize = true;
			this.labelActiveValue.Location = new System.Drawing.Point(166, 67);
			this.labelActiveValue.Name = "labelActiveValue";
			this.labelActiveValue.Size = new System.Drawing.Size(19, 13);
			this.labelActiveValue.TabIndex = 13;
			this.labelActiveValue.Text = "10";
			// 
			// flowLayoutPanelDrops
			// 
			this.flowLayoutPanelDrops.AutoSize = true;
			this.flowLayoutPanelDrops.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.flowLayoutPanelDrops.Controls.Add(this.labelDrops);
			this.flowLayoutPanelDrops.Controls.Add(this.labelDropedValue);
			this.flowLayoutPanelDrops.Controls.Add(this.pictureBoxDropsActive);
			this.flowLayoutPanelDrops.Location = new System.Drawing.Point(18, 3);
			this.flowLayoutPanelDrops.Margin = new System.Windows.Forms.Padding(0);
			this.flowLayoutPanelDrops.Name = "flowLayoutPanelDrops";
			this.flowLayoutPanelDrops.Size = new System.Drawing.Size(103, 15);
			this.flowLayoutPanelDrops.TabIndex = 17;
			// 
			// labelDrops
			// 
			this.labelDrops.AutoSize = true;
			this.labelDrops.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelDrops.Location = new System.Drawing.Point(0, 0);
			this.labelDrops.Margin = new System.Windows.Forms.Padding(0);
			this.labelDrops.Name = "labelDrops";
			this.labelDrops.Size = new System.Drawing.Size(57, 15);
			this.labelDrops.TabIndex = 14;
			this.labelDrops.Text = "Dropps:";
			this.labelDrops.MouseLeave += new System.EventHandler(this.infoBox_MouseLeave);
			this.labelDrops.MouseEnter += new System.EventHandler(this.infoBox_MouseEnter);
			// 
			// labelDropedValue
			// 
			this.labelDropedValue.AutoSize = true;
			this.labelDropedValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelDropedValue.Location = new System.Drawing.Point(57, 0);
			this.labelDropedValue.Margin = new System.Windows.Forms.Padding(0);
			this.labelDropedValue.Name = "labelDropedValue";
			this.labelDropedValue.Size = new System.Drawing.Size(31, 15);
			this.labelDropedValue.TabIndex = 15;
			this.labelDropedValue.Text = "424";
			this.labelDropedValue.MouseLeave += new System.EventHandler(this.infoBox_MouseLeave);
			this.labelDropedValue.MouseEnter += new System.EventHandler(this.infoBox_MouseEnter);
			// 
			// pictureBoxDropsActive
			// 
			this.pictureBoxDropsActive.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
			this.pictureBoxDropsActive.ErrorImage = null;
			this.pictureBoxDropsActive.Image = TagBar.Properties.Resources.wait;
			this.pictureBoxDropsActive.Location = new System.Drawing.Point(88, 0);
			this.pictureBoxDropsActive.Margin = new System.Windows.Forms.Padding(0);
			this.pictureBoxDropsActive.Name = "pictureBoxDropsActive";
			this.pictureBoxDropsActive.Size = new System.Drawing.Size(15, 15);
			this.pictureBoxDropsActive.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.pictureBoxDropsActive.TabIndex = 16;
			this.pictureBoxDropsActive.TabStop = false;
			this.pictureBoxDropsActive.Visible = false;
			// 
			// labelActive
			// 
			this.labelActive.AutoSize = true;
			this.labelActive.Location = new System.Drawing.Point(128, 67);
			this.labelActive.Name = "labelActive";
			this.labelActive.Size = new System.Drawing.Size(40, 13);
			this.labelActive.TabIndex = 12;
			this.labelActive.Text = "Active:";
			// 
			// labelSubmissionsValue
			// 
			this.labelSubmissionsValue.AutoSize = true;
			this.labelSubmissionsValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelSubmissionsValue.Location = new System.Drawing.Point(166, 3);
			this.labelSubmissionsValue.Name = "labelSubmissionsValue";
			this.labelSubmissionsValue.Size = new System.Drawing.Size(31, 15);
			this.labelSubmissionsValue.TabIndex = 13;
			this.labelSubmissionsValue.Text = "424";
			this.labelSubmissionsValue.MouseLeave += new System.EventHandler(this.infoBox_MouseLeave);
			this.labelSubmissionsValue.MouseEnter += new System.EventHandler(this.infoBox_MouseEnter);
			// 
			// labelSubmissions
			// 
			this.labelSubmissions.AutoSize = true;
			this.labelSubmissions.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelSubmissions.Location = new System.Drawing.Point(124, 3);
			this.labelSubmissions.Name = "labelSubmissions";
			this.labelSubmissions.Size = new System.Drawing.Size(43, 15);
			this.labelSubmissions.TabIndex = 12;
			this.labelSubmissions.Text = "Subs:";
			this.labelSubmissions.MouseLeave += new System.EventHandler(this.infoBox_MouseLeave);
			this.labelSubmissions.MouseEnter += new System.EventHandler(this.infoBox_MouseEnter);
			// 
			// labelDoubleValue
			// 
			this.labelDoubleValue.AutoSize = true;
			this.labelDoubleValue.Location = new System.Drawing.Point(166, 51);
			this.labelDoubleValue.Name = "labelDoubleValue";
			this.labelDoubleValue.Size = new System.Drawing.Size(19, 13);
			this.labelDoubleValue.TabIndex = 11;
			this.labelDoubleValue.Text = "81";
			this.labelDoubleValue.MouseLeave += new System.EventHandler(this.infoBox_MouseLeave);
			this.labelDoubleValue.MouseEnter += new System.EventHandler(this.infoBox_MouseEnter);
			// 
			// labelFailedValue
			// 
			this.labelFailedValue.AutoSize = true;
			this.labelFailedValue.Location = new System.Drawing.Point(166, 38);
			this.labelFailedValue.Name = "labelFailedValue";
			this.labelFailedValue.Size = new System.Drawing.Size(25, 13);
			this.labelFailedValue.TabIndex = 10;
			this.labelFailedValue.Text = "100";
			this.labelFailedValue.MouseLeave += new System.EventHandler(this.infoBox_MouseLeave);
			this.labelFailedValue.MouseEnter += new System.EventHandler(this.infoBox_MouseEnter);
			// 
			// labelSubmittedValue
			// 
			this.labelSubmittedValue.AutoSize = true;
			this.labelSubmittedValue.Location = new System.Drawing.Point(166, 25);
			this.labelSubmittedValue.Name = "labelSubmittedValue";
			this.labelSubmittedValue.Size = new System.Drawing.Size(25, 13);
			this.labelSubmittedValue.TabIndex = 9;
			this.labelSubmittedValue.Text = "243";
			this.labelSubmittedValue.MouseLeave += new System.EventHandler(this.infoBox_MouseLeave);
			this.labelSubmittedValue.MouseEnter += new System.EventHandler(this.infoBox_MouseEnter);
			// 
			// labelReadAudioTagsValue
			// 
			this.labelReadAudioTagsValue.AutoSize = true;
			this.labelReadAudioTagsValue.Location = new System.Drawing.Point(77, 67);
			this.labelReadAudioTagsValue.Name = "labelReadAudioTagsValue";
			this.labelReadAudioTagsValue.Size = new System.Drawing.Size(25, 13);
			this.labelReadAudioTagsValue.TabIndex = 8;
			this.labelReadAudioTagsValue.Text = "312";
			this.labelReadAudioTagsValue.MouseLeave += new System.EventHandler(this.infoBox_MouseLeave);
			this.labelReadAudioTagsValue.MouseEnter += new System.EventHandler(this.infoBox_MouseEnter);
			// 
			// labelDropedUrlsValue
			// 
			this.labelDropedUrlsValue.AutoSize = true;
			this.labelDropedUrlsValue.Location = new System.Drawing.Point(74, 37);
			this.labelDropedUrlsValue.Name = "labelDropedUrlsValue";
			this.labelDropedUrlsValue.Size = new System.Drawing.Size(13, 13);
			this.labelDropedUrlsValue.TabIndex = 7;
			this.labelDropedUrlsValue.Text = "9";
			this.labelDropedUrlsValue.MouseLeave += new System.EventHandler(this.infoBox_MouseLeave);
			this.labelDropedUrlsValue.MouseEnter += new System.EventHandler(this.infoBox_MouseEnter);
			// 
			// labelDropedFilesValue
			// 
			this.labelDropedFilesValue.AutoSize = true;
			this.labelDropedFilesValue.Location = new System.Drawing.Point(74, 24);
			this.labelDropedFilesValue.Name = "labelDropedFilesValue";
			this.labelDropedFilesValue.Size = new System.Drawing.Size(25, 13);
			this.labelDropedFilesValue.TabIndex = 6;
			this.labelDropedFilesValue.Text = "415";
			this.labelDropedFilesValue.MouseLeave += new System.EventHandler(this.infoBox_MouseLeave);
			this.labelDropedFilesValue.MouseEnter += new System.EventHandler(this.infoBox_MouseEnter);
			// 
			// labelDouble
			// 
			this.labelDouble.AutoSize = true;
			this.labelDouble.Location = new System.Drawing.Point(124, 50);
			this.labelDouble.Name = "labelDouble";
			this.labelDouble.Size = new System.Drawing.Size(44, 13);
			this.labelDouble.TabIndex = 5;
			this.labelDouble.Text = "Double:";
			this.labelDouble.MouseLeave += new System.EventHandler(this.infoBox_MouseLeave);
			this.labelDouble.MouseEnter += new System.EventHandler(this.infoBox_MouseEnter);
			// 
			// labelFailed
			// 
			this.labelFailed.AutoSize = true;
			this.labelFailed.Location = new System.Drawing.Point(130, 37);
			this.labelFailed.Name = "labelFailed";
			this.labelFailed.Size = new System.Drawing.Size(38, 13);
			this.labelFailed.TabIndex = 4;
			this.labelFailed.Text = "Failed:";
			this.labelFailed.MouseLeave += new System.EventHandler(this.infoBox_MouseLeave);
			this.labelFailed.MouseEnter += new System.EventHandler(this.infoBox_MouseEnter);
			// 
			// labelSubmitted
			// 
			this.labelSubmitted.AutoSize = true;
			this.labelSubmitted.Location = new System.Drawing.Point(111, 24);
			this.labelSubmitted.Name = "labelSubmitted";
			this.labelSubmitted.Size = new System.Drawing.Size(57, 13);
			this.labelSubmitted.TabIndex = 3;
			this.labelSubmitted.Text = "Submitted:";
			this.labelSubmitted.MouseLeave += new System.EventHandler(this.infoBox_MouseLeave);
			this.labelSubmitted.MouseEnter += new System.EventHandler(this.infoBox_MouseEnter);
			// 
			// labelReadAudioTags
			// 
			this.labelReadAudioTags.AutoSize = true;
			this.labelReadAudioTags.Location = new System.Drawing.Point(3, 67);
			this.labelReadAudioTags.Name = "labelReadAudioTags";
			this.labelReadAudioTags.Size = new System.Drawing.Size(75, 13);
			this.labelReadAudioTags.TabIndex = 2;
			this.labelReadAudioTags.Text = "Read from file:";
			this.labelReadAudioTags.MouseLeave += new System.EventHandler(this.infoBox_MouseLeave);
			this.labelReadAudioTags.MouseEnter += new System.EventHandler(this.infoBox_MouseEnter);
			// 
			// labelDropedUrls
			// 
			this.labelDropedUrls.AutoSize = true;
			this.labelDropedUrls.Location = new System.Drawing.Point(4, 37);
			this.labelDropedUrls.Name = "labelDropedUrls";
			this.labelDropedUrls.Size = new System.Drawing.Size(72, 13);
			this.labelDropedUrls.TabIndex = 1;
			this.labelDropedUrls.Text = "Dropped Urls:";
			this.labelDropedUrls.MouseLeave += new System.EventHandler(this.infoBox_MouseLeave);
			this.labelDropedUrls.MouseEnter += new System.EventHandler(this.infoBox_MouseEnter);
			// 
			// labelDropedFiles
			// 
			this.labelDropedFiles.AutoSize = true;
			this.labelDropedFiles.Location = new System.Drawing.Point(1, 24);
			this.labelDropedFiles.Name = "labelDropedFiles";
			this.labelDropedFiles.Size = new System.Drawing.Size(75, 13);
			this.labelDropedFiles.TabIndex = 0;
			this.labelDropedFiles.Text = "Dropped Files:";
			this.labelDropedFiles.MouseLeave += new System.EventHandler(this.infoBox_MouseLeave);
			this.labelDropedFiles.MouseEnter += new System.EventHandler(this.infoBox_MouseEnter);
			// 
			// InfoBox
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.CausesValidation = false;
			this.ClientSize = new System.Drawing.Size(203, 88);
			this.Controls.Add(this.panelMain);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "InfoBox";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.TopMost = true;
			this.MouseEnter += new System.EventHandler(this.infoBox_MouseEnter);
			this.MouseLeave += new System.EventHandler(this.infoBox_MouseLeave);
			this.panelMain.ResumeLayout(false);
			this.panelMain.PerformLayout();
			this.flowLayoutPanelDrops.ResumeLayout(false);
			this.flowLayoutPanelDrops.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxDropsActive)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion GUI
	}
}
