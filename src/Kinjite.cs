/*
 * Hosts the main window: a menu, a tray icon and two side buttons that switch between a Notepad
 * and an Alarm control placed at the same spot. Main opens the form only when RunningInstance
 * finds no other process; otherwise it raises that process's window and returns. Closing the
 * window hides it to the tray and saves both controls' settings. Only the Exit items remove the
 * Closing handler before Application.Exit, so the close they start is not cancelled. The Edit and
 * Tabs menu items forward to the Notepad.
 */
using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Reflection;

namespace Kinjite
{
	public class Kinjite : System.Windows.Forms.Form
	{
		/// <summary>
		/// Passed to ShowWindowAsync to restore a minimised or hidden window to its normal size and
		/// place.
		/// </summary>
		private const int SW_SHOWNORMAL = 1;
		[DllImport("User32.dll")] 
		private static extern bool ShowWindowAsync( IntPtr hWnd , int cmdShow ) ;
		[DllImport("User32.dll")] 
		private static extern bool SetForegroundWindow( IntPtr hWnd ) ;
		[DllImport("User32.dll")] 
		private static extern IntPtr FindWindow( string className , string windowName ) ;

		public Kinjite()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			// Both controls fill the area right of the 48-pixel button strip; the notepad starts
			// visible and the alarm stays hidden until its button is pressed.
			notepad = new Notepad();
			notepad.Parent = this;
			notepad.Location = new Point(48,0);
			notepad.Show();

			alarm = new Alarm();
			alarm.Parent = this;
			alarm.Location = new Point(48,0);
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Kinjite));
			this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
			this.m_file = new System.Windows.Forms.MenuItem();
			this.m_f_save = new System.Windows.Forms.MenuItem();
			this.m_f_exit = new System.Windows.Forms.MenuItem();
			this.m_edit = new System.Windows.Forms.MenuItem();
			this.m_e_cut = new System.Windows.Forms.MenuItem();
			this.m_e_copy = new System.Windows.Forms.MenuItem();
			this.m_e_paste = new System.Windows.Forms.MenuItem();
			this.m_e_del = new System.Windows.Forms.MenuItem();
			this.m_tabs = new System.Windows.Forms.MenuItem();
			this.m_t_newtab = new System.Windows.Forms.MenuItem();
			this.m_t_closetab = new System.Windows.Forms.MenuItem();
			this.m_about = new System.Windows.Forms.MenuItem();
			this.trayicon = new System.Windows.Forms.NotifyIcon(this.components);
			this.traymenu = new System.Windows.Forms.ContextMenu();
			this.t_show = new System.Windows.Forms.MenuItem();
			this.t_hide = new System.Windows.Forms.MenuItem();
			this.t_exit = new System.Windows.Forms.MenuItem();
			this.notepad_b = new System.Windows.Forms.Button();
			this.alarm_b = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.m_file,
																					  this.m_edit,
																					  this.m_tabs,
																					  this.m_about});
			// 
			// m_file
			// 
			this.m_file.Index = 0;
			this.m_file.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																				   this.m_f_save,
																				   this.m_f_exit});
			this.m_file.Text = "File";
			// 
			// m_f_save
			// 
			this.m_f_save.Index = 0;
			this.m_f_save.Text = "Save";
			this.m_f_save.Click += new System.EventHandler(this.m_f_save_Click);
			// 
			// m_f_exit
			// 
			this.m_f_exit.Index = 1;
			this.m_f_exit.Text = "Exit";
			this.m_f_exit.Click += new System.EventHandler(this.m_f_exit_Click);
			// 
			// m_edit
			// 
			this.m_edit.Index = 1;
			this.m_edit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.m_e_cut,
																					   this.m_e_copy,
																					   this.m_e_paste,
																					   this.m_e_del});
			this.m_edit.Text = "Edit";
			// 
			// m_e_cut
			// 
			this.m_e_cut.Index = 0;
			this.m_e_cut.Text = "Cut";
			this.m_e_cut.Click += new System.EventHandler(this.m_e_cut_Click);
			// 
			// m_e_copy
			// 
			this.m_e_copy.Index = 1;
			this.m_e_copy.Text = "Copy";
			this.m_e_copy.Click += new System.EventHandler(this.m_e_copy_Click);
			// 
			// m_e_paste
			// 
			this.m_e_paste.Index = 2;
			this.m_e_paste.Text = "Paste";
			this.m_e_paste.Click += new System.EventHandler(this.m_e_paste_Click);
			// 
			// m_e_del
			// 
			this.m_e_del.Index = 3;
			this.m_e_del.Text = "Delete";
			this.m_e_del.Click += new System.EventHandler(this.m_e_del_Click);
			// 
			// m_tabs
			// 
			this.m_tabs.Index = 2;
			this.m_tabs.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.m_t_newtab,
																					  this.m_t_closetab});
			this.m_tabs.Text = "Tabs";
			// 
			// m_t_newtab
			// 
			this.m_t_newtab.Index = 0;
			this.m_t_newtab.Text = "New Tab";
			this.m_t_newtab.Click += new System.EventHandler(this.m_t_newtab_Click);
			// 
			// m_t_closetab
			// 
			this.m_t_closetab.Index = 1;
			this.m_t_closetab.Text = "Close Tab";
			this.m_t_closetab.Click += new System.EventHandler(this.m_t_closetab_Click);
			// 
			// m_about
			// 
			this.m_about.Index = 3;
			this.m_about.Text = "About";
			this.m_about.Click += new System.EventHandler(this.m_about_Click);
			// 
			// trayicon
			// 
			this.trayicon.ContextMenu = this.traymenu;
			this.trayicon.Icon = ((System.Drawing.Icon)(resources.GetObject("trayicon.Icon")));
			this.trayicon.Text = "Kinjite";
			this.trayicon.Visible = true;
			this.trayicon.Click += new System.EventHandler(this.trayicon_Click);
			// 
			// traymenu
			// 
			this.traymenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.t_show,
																					 this.t_hide,
																					 this.t_exit});
			// 
			// t_show
			// 
			this.t_show.Index = 0;
			this.t_show.Text = "Show";
			this.t_show.Click += new System.EventHandler(this.t_show_Click);
			// 
			// t_hide
			// 
			this.t_hide.Index = 1;
			this.t_hide.Text = "Hide";
			this.t_hide.Click += new System.EventHandler(this.t_hide_Click);
			// 
			// t_exit
			// 
			this.t_exit.Index = 2;
			this.t_exit.Text = "Exit";
			this.t_exit.Click += new System.EventHandler(this.t_exit_Click);
			// 
			// notepad_b
			// 
			this.notepad_b.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.notepad_b.Image = ((System.Drawing.Image)(resources.GetObject("notepad_b.Image")));
			this.notepad_b.Location = new System.Drawing.Point(4, 40);
			this.notepad_b.Name = "notepad_b";
			this.notepad_b.Size = new System.Drawing.Size(40, 40);
			this.notepad_b.TabIndex = 1;
			this.notepad_b.Click += new System.EventHandler(this.notepad_b_Click);
			// 
			// alarm_b
			// 
			this.alarm_b.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.alarm_b.Image = ((System.Drawing.Image)(resources.GetObject("alarm_b.Image")));
			this.alarm_b.Location = new System.Drawing.Point(4, 102);
			this.alarm_b.Name = "alarm_b";
			this.alarm_b.Size = new System.Drawing.Size(40, 40);
			this.alarm_b.TabIndex = 3;
			this.alarm_b.Click += new System.EventHandler(this.alarm_b_Click);
			// 
			// Kinjite
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(600, 385);
			this.Controls.Add(this.alarm_b);
			this.Controls.Add(this.notepad_b);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.Name = "Kinjite";
			this.Text = "Kinjite";
			this.Resize += new System.EventHandler(this.Kinjite_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Kinjite_Closing);
			this.ResumeLayout(false);

		}
		#endregion

		


		private Notepad notepad;

		private Alarm alarm;

		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem m_file;
		private System.Windows.Forms.MenuItem m_f_save;
		private System.Windows.Forms.MenuItem m_f_exit;
		private System.Windows.Forms.MenuItem m_about;
		private System.Windows.Forms.NotifyIcon trayicon;
		private System.Windows.Forms.ContextMenu traymenu;
		private System.Windows.Forms.MenuItem t_exit;
		private System.Windows.Forms.Button notepad_b;
		private System.Windows.Forms.Button alarm_b;
		private System.Windows.Forms.MenuItem m_tabs;
		private System.Windows.Forms.MenuItem m_t_newtab;
		private System.Windows.Forms.MenuItem m_t_closetab;
		private System.Windows.Forms.MenuItem t_show;
		private System.Windows.Forms.MenuItem t_hide;
		private System.Windows.Forms.MenuItem m_edit;
		private System.Windows.Forms.MenuItem m_e_cut;
		private System.Windows.Forms.MenuItem m_e_copy;
		private System.Windows.Forms.MenuItem m_e_paste;
		private System.Windows.Forms.MenuItem m_e_del;
		private System.ComponentModel.IContainer components;

		[STAThread]
		static void Main() 
		{
			// A non-null process means another copy is running; this one then only raises that
			// copy's window and returns, so it ends without a form.
			Process instance = RunningInstance() ;

			if ( instance == null )
				Application.Run(new Kinjite());
			else
				HandleRunningInstance( instance ) ;
		}

		/// <summary>
		/// Scans processes that share this process's name and skips this one by Id. The first other
		/// process for which the path test holds is returned. Null, which includes the case where
		/// the name matches only this process, means no other instance.
		/// </summary>
		public static Process RunningInstance()
		{
			Process currentProcess = Process.GetCurrentProcess() ;
			Process[] processes = Process.GetProcessesByName( currentProcess.ProcessName ) ;

			foreach ( Process process in processes )
				if ( process.Id != currentProcess.Id )
					if ( Assembly.GetExecutingAssembly().Location.Replace( "/" , "\\" ) == currentProcess.MainModule.FileName )
						return process ;

			return null ;
		}

		/// <summary>
		/// Restores and raises the other instance's main window. A window hidden to the tray has no
		/// MainWindowHandle, so it is found by its title. Main then returns without opening a form,
		/// so this process ends.
		/// </summary>
		public static void HandleRunningInstance( Process instance )
		{
			IntPtr handle = instance.MainWindowHandle != IntPtr.Zero ? instance.MainWindowHandle : FindWindow( null , "Kinjite" ) ;
			ShowWindowAsync( handle , SW_SHOWNORMAL ) ;
			SetForegroundWindow( handle ) ;
		}





		/// <summary>
		/// Both child controls take the whole form size, not the client size; Notepad's own Resize
		/// handler then fits its text boxes to that.
		/// </summary>
		private void Kinjite_Resize(object sender, System.EventArgs e)
		{
			notepad.Size = this.Size;
			alarm.Size = this.Size;
		}

		/// <summary>
		/// Closing is cancelled so the window only minimises and hides to the tray, except when
		/// Windows shuts down. Each hide saves the notes, the tab count and the alarm settings. The
		/// Exit menu items do the same saves themselves before calling Application.Exit.
		/// </summary>
		private void Kinjite_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The handler is declared with the base CancelEventArgs, so the type test guards the
			// cast before the close reason is read.
			e.Cancel = true;
			if (e is FormClosingEventArgs && ((FormClosingEventArgs)e).CloseReason == CloseReason.WindowsShutDown)
				e.Cancel = false;
			this.WindowState = FormWindowState.Minimized;
			Hide();
			notepad.saveSettings();
			alarm.saveSettings();
		}

		private void t_exit_Click(object sender, System.EventArgs e)
		{
			notepad.saveSettings();
			alarm.saveSettings();
			// Removing the handler lets the close started by Application.Exit go through instead
			// of being cancelled. A new delegate removes the old one because delegates with the
			// same target and method compare equal.
			this.Closing -= new System.ComponentModel.CancelEventHandler(this.Kinjite_Closing);
			Application.Exit();
		}

		/// <summary>
		/// Show brings back a form hidden by Kinjite_Closing, and setting Normal undoes the
		/// minimise done there.
		/// </summary>
		private void trayicon_Click(object sender, System.EventArgs e)
		{
			base.Show();
			this.WindowState = FormWindowState.Normal;
		}

		private void t_show_Click(object sender, System.EventArgs e)
		{
			base.Show();
			this.Activate();
		}

		private void t_hide_Click(object sender, System.EventArgs e)
		{
			Hide();
		}

		/// <summary>
		/// Showing the notepad also shows the Tabs menu and the Save item, whose handlers act on
		/// the notepad.
		/// </summary>
		private void notepad_b_Click(object sender, System.EventArgs e)
		{
			notepad.Show();
			alarm.Hide();
			m_tabs.Visible = true;
			m_f_save.Visible = true;
		}

		private void alarm_b_Click(object sender, System.EventArgs e)
		{
			notepad.Hide();
			alarm.Show();	
		}

		private void m_f_save_Click(object sender, System.EventArgs e)
		{
			notepad.saveNotes();
		}

		private void m_f_exit_Click(object sender, System.EventArgs e)
		{
			notepad.saveSettings();
			alarm.saveSettings();
			// Same order as the tray Exit: save both controls, drop the Closing handler, then
			// exit.
			this.Closing -= new System.ComponentModel.CancelEventHandler(this.Kinjite_Closing);
			Application.Exit();
		}

		private void m_t_newtab_Click(object sender, System.EventArgs e)
		{
			notepad.addTab();
		}

		private void m_t_closetab_Click(object sender, System.EventArgs e)
		{
			notepad.delTab();
		}

		private void m_about_Click(object sender, System.EventArgs e)
		{
			About about = new About();
			about.Show();
		}

		/// <summary>
		/// The Edit items reuse the notepad's handlers, so they act on the text box of the selected
		/// tab.
		/// </summary>
		private void m_e_copy_Click(object sender, System.EventArgs e)
		{
			notepad.m_copy_Click(sender,e);
		}

		private void m_e_paste_Click(object sender, System.EventArgs e)
		{
			notepad.m_paste_Click(sender,e);
		}

		private void m_e_cut_Click(object sender, System.EventArgs e)
		{
			notepad.m_cut_Click(sender,e);
		}

		private void m_e_del_Click(object sender, System.EventArgs e)
		{
			notepad.m_del_Click(sender,e);
		}
	
	}
}
