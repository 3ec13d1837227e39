using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;

namespace Kinjite
{
	/// <summary>
	/// Shows the program's name and version, with a button that closes the window.
	/// </summary>
	public class About : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label name_lab;
		private System.Windows.Forms.Label version_lab;
		private System.Windows.Forms.Button ok;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public About()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			version_lab.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.name_lab = new System.Windows.Forms.Label();
			this.version_lab = new System.Windows.Forms.Label();
			this.ok = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// name_lab
			// 
			this.name_lab.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.name_lab.Location = new System.Drawing.Point(16, 16);
			this.name_lab.Name = "name_lab";
			this.name_lab.Size = new System.Drawing.Size(208, 28);
			this.name_lab.TabIndex = 0;
			this.name_lab.Text = "Kinjite";
			// 
			// version_lab
			// 
			this.version_lab.Location = new System.Drawing.Point(16, 48);
			this.version_lab.Name = "version_lab";
			this.version_lab.Size = new System.Drawing.Size(208, 20);
			this.version_lab.TabIndex = 1;
			// 
			// ok
			// 
			this.ok.Location = new System.Drawing.Point(80, 80);
			this.ok.Name = "ok";
			this.ok.Size = new System.Drawing.Size(75, 23);
			this.ok.TabIndex = 2;
			this.ok.Text = "OK";
			this.ok.Click += new System.EventHandler(this.ok_Click);
			// 
			// About
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(240, 116);
			this.Controls.Add(this.ok);
			this.Controls.Add(this.version_lab);
			this.Controls.Add(this.name_lab);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "About";
			this.Text = "About Kinjite";
			this.ResumeLayout(false);

		}
		#endregion

		private void ok_Click(object sender, System.EventArgs e)
		{
			Close();
		}
	}
}
