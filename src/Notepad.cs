/*
 * Provides a tabbed text editor in which each tab holds one RichTextBox, and each tab's text is
 * kept in its own file beside note.dat. The constructor reads the tab count, fixes dataPath,
 * builds the tabs and then loads their text, in that order because each step uses the result of
 * the one before. Adding or closing a tab saves all text, discards every page, rebuilds the pages
 * from the new count and reloads them. This means the files, not the boxes, carry text across a
 * rebuild. One context menu of edit items is moved to whichever tab's box is selected.
 */
using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Kinjite
{
	/// <summary>
	/// Tab i (zero-based) is stored in dataPath + "notetabs" + i + ".rtf". The tab count is the first
	/// line of note.dat.
	/// </summary>
	public class Notepad : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.TabPage[] notetabs;
		private System.Windows.Forms.RichTextBox[] notes;

		private System.Windows.Forms.ContextMenu textMenu;
		/// <summary>
		/// Tab count read from note.dat. The arrays and the file names are sized and indexed by it,
		/// and saveSettings resets it from the tab control.
		/// </summary>
		private int numTabs;
		/// <summary>
		/// Directory of note.dat with a trailing backslash, so file names can be appended directly.
		/// </summary>
		public string dataPath;
		private System.Windows.Forms.TabControl notetabControl;
		private System.Windows.Forms.ContextMenu noteMenu;
		private System.Windows.Forms.MenuItem m_newtab;
		private System.Windows.Forms.MenuItem m_closetab;
		private System.Windows.Forms.MenuItem m_copy;
		private System.Windows.Forms.MenuItem m_paste;
		private System.Windows.Forms.MenuItem m_del;
		private System.Windows.Forms.MenuItem m_cut;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Notepad()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			
			// Opens note.dat relative to the current directory; a missing file or a first line
			// that is not a whole number throws, so the control cannot be built without it.
			loadSettings();

			// Resolved once against the current directory, so later loads and saves use this fixed
			// directory.
			dataPath = Path.GetDirectoryName(Path.GetFullPath("note.dat")) + "\\";
			
			setTabs();

			loadNotes();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.notetabControl = new System.Windows.Forms.TabControl();
			this.noteMenu = new System.Windows.Forms.ContextMenu();
			this.m_newtab = new System.Windows.Forms.MenuItem();
			this.m_closetab = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// notetabControl
			// 
			this.notetabControl.Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
			this.notetabControl.ContextMenu = this.noteMenu;
			this.notetabControl.ItemSize = new System.Drawing.Size(49, 21);
			this.notetabControl.Location = new System.Drawing.Point(0, 0);
			this.notetabControl.Name = "notetabControl";
			this.notetabControl.SelectedIndex = 0;
			this.notetabControl.Size = new System.Drawing.Size(480, 328);
			this.notetabControl.TabIndex = 0;
			this.notetabControl.SelectedIndexChanged += new System.EventHandler(this.notetabControl_SelectedIndexChanged);
			// 
			// noteMenu
			// 
			this.noteMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.m_newtab,
																					 this.m_closetab});
			// 
			// m_newtab
			// 
			this.m_newtab.Index = 0;
			this.m_newtab.Text = "New Tab";
			this.m_newtab.Click += new System.EventHandler(this.m_newtab_Click);
			// 
			// m_closetab
			// 
			this.m_closetab.Index = 1;
			this.m_closetab.Text = "Close Tab";
			this.m_closetab.Click += new System.EventHandler(this.m_closetab_Click);
			// 
			// Notepad
			// 
			this.Controls.Add(this.notetabControl);
			this.Name = "Notepad";
			this.Size = new System.Drawing.Size(480, 328);
			this.Resize += new System.EventHandler(this.Notepad_Resize);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Rebuilds every page and text box from numTabs, so the old boxes and their text are lost.
		/// Callers clear the tab control and dispose its old pages first, and reload text afterwards.
		/// numTabs must be at least 1, because notes is indexed by the selected index at the end.
		/// </summary>
		private void setTabs()
		{
			this.notetabs = new TabPage[numTabs];
			this.notes = new RichTextBox[numTabs];
			
			this.textMenu = new System.Windows.Forms.ContextMenu();
			this.m_copy = new System.Windows.Forms.MenuItem();
			this.m_paste = new System.Windows.Forms.MenuItem();
			this.m_del = new System.Windows.Forms.MenuItem();
			this.m_cut = new System.Windows.Forms.MenuItem();

			for(int i = 0; i < numTabs; i++)
			{
				notetabs[i] = new System.Windows.Forms.TabPage();
				notes[i] = new System.Windows.Forms.RichTextBox();
				// A fresh menu is made on each pass, so after the loop textMenu holds the one from
				// the last pass, and that one receives the edit items below.
				textMenu = new System.Windows.Forms.ContextMenu();

				this.notetabs[i].Controls.Add(this.notes[i]);
				this.notetabs[i].Location = new System.Drawing.Point(4, 25);
				this.notetabs[i].Name = "notetabs" + (i + 1);
				this.notetabs[i].Size = new System.Drawing.Size(472, 299);
				this.notetabs[i].TabIndex = 0;
				this.notetabs[i].Text = "Notes " + (i + 1);

				this.notetabs[i].SuspendLayout();
				this.notetabs[i].ResumeLayout(false);

				this.notes[i].Location = new System.Drawing.Point(0, 0);
				this.notes[i].Name = "notes" + (i + 1);
				// For the default 480 by 328 control, each box is 418 by 248 and the tab control
				// 424 by 278.
				this.notes[i].Width = this.Width - 62;
				this.notes[i].Height = this.Height - 80;
				this.notes[i].TabIndex = 0;
				this.notes[i].Font = new System.Drawing.Font("Times New Roman", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
				this.notes[i].ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
			
				this.notetabControl.Controls.Add(this.notetabs[i]);

				this.notetabControl.Width = notes[i].Width + 6;
				this.notetabControl.Height = notes[i].Height + 30;
			}

			// Only the selected box gets the edit menu at first;
			// notetabControl_SelectedIndexChanged moves it when another tab is picked.
			this.notes[notetabControl.SelectedIndex].ContextMenu = this.textMenu;

			// 
			// textMenu
			// 
			this.textMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.m_cut,
																					 this.m_copy,
																					 this.m_paste,
																					 this.m_del});
			// 
			// m_cut
			// 
			this.m_cut.Index = 0;
			this.m_cut.Text = "Cut";
			// These items are new on every rebuild, so each gets its handler once.
			this.m_cut.Click += new System.EventHandler(this.m_cut_Click);
			// 
			// m_copy
			// 
			this.m_copy.Index = 1;
			this.m_copy.Text = "Copy";
			this.m_copy.Click += new System.EventHandler(this.m_copy_Click);
			// 
			// m_paste
			// 
			this.m_paste.Index = 2;
			this.m_paste.Text = "Paste";
			this.m_paste.Click += new System.EventHandler(this.m_paste_Click);
			// 
			// m_del
			// 
			this.m_del.Index = 3;
			this.m_del.Text = "Delete";
			this.m_del.Click += new System.EventHandler(this.m_del_Click);
		}

		/// <summary>
		/// Applies the same size rules as setTabs to every box whenever the control is resized, for
		/// example by the form's Resize handler.
		/// </summary>
		private void Notepad_Resize(object sender, System.EventArgs e)
		{
			for( int i = 0; i < numTabs; i++ )
			{
				notes[i].Width = this.Width - 62;
				notes[i].Height = this.Height - 80;

				this.notetabControl.Width = notes[i].Width + 6;
				this.notetabControl.Height = notes[i].Height +30;
			}
		}

		/// <summary>
		/// A tab without a file keeps an empty box. Each file is read whole into Text, so its
		/// content appears as plain text.
		/// </summary>
		private void loadNotes()
		{
			for(int i = 0; i < numTabs; i++)
			{
				if(File.Exists(dataPath + "notetabs" + i + ".rtf"))
				{
				StreamReader textIn = new StreamReader(dataPath + "notetabs" + i + ".rtf");
				string instring = textIn.ReadToEnd();
				notes[i].Text = instring;
				textIn.Close();
				}
			}
		}

		public void saveNotes()
		{
			for(int i = 0; i < numTabs; i++)
			{
				// Each file is overwritten with the plain Text of the box at its index; files at
				// indexes of numTabs or above are left as they are.
				StreamWriter textOut = new StreamWriter(dataPath + "notetabs" + i + ".rtf");
				textOut.Write(notes[i].Text);
				textOut.Close();
			}
		}

		private void loadSettings()
		{
			StreamReader settingsIn = new StreamReader("note.dat");
			numTabs = int.Parse(settingsIn.ReadLine());
			settingsIn.Close();
		}

		public void saveSettings()
		{
			// Notes are saved first. The count is then taken from the tab control rather than the
			// field and written to note.dat in dataPath.
			saveNotes();
			StreamWriter settingsOut = new StreamWriter(dataPath + "note.dat");
			numTabs = this.notetabControl.TabCount;
			settingsOut.WriteLine(numTabs.ToString());
			settingsOut.Close();
		}

		public void addTab()
		{
			// Text is saved before the rebuild because setTabs replaces every box; loadNotes then
			// restores it. The new last tab shows the file for its index if one exists.
			saveNotes();
			numTabs++;
			// The pages are copied out before Clear so they can still be disposed afterwards.
			System.Collections.ArrayList oldTabs = new System.Collections.ArrayList(this.notetabControl.TabPages);
			this.notetabControl.Controls.Clear();
			foreach(TabPage page in oldTabs)
				page.Dispose();
			setTabs();
			loadNotes();
			this.notetabControl.SelectedIndex = this.numTabs -1;
		}

		public void delTab()
		{
			// Kept because the rebuild resets the selection; with only one tab nothing happens.
			int selected = this.notetabControl.SelectedIndex;
			
			if(numTabs > 1)
			{
				// The last file is removed because one fewer file is written below, and the shift
				// drops the selected box. For example, with three tabs and tab 1 selected,
				// notetabs2.rtf is deleted and box 2 moves to slot 1. saveNotes then writes boxes
				// 0 and 1 to files 0 and 1, so the old tab 2 text now sits in file 1.
				File.Delete(dataPath + "notetabs" + (numTabs - 1) + ".rtf");

				for(int i = 0; i < numTabs-1; i++)
				{
					if(i >= this.notetabControl.SelectedIndex)
					{
						notetabs[i] = notetabs[i+1];
						notes[i] = notes[i+1];
					}
					
				}
				
				numTabs--;
				saveNotes();
				System.Collections.ArrayList oldTabs = new System.Collections.ArrayList(this.notetabControl.TabPages);
				this.notetabControl.Controls.Clear();
				foreach(TabPage page in oldTabs)
					page.Dispose();
				setTabs();
				loadNotes();
				// Selects the tab left of the closed one, or the first tab when the first was
				// closed.
				if(selected > 0)
				{
					this.notetabControl.SelectedIndex = selected-1;
				}else
				{	
					this.notetabControl.SelectedIndex = 0;
				}
			}		
		}

		private void m_newtab_Click(object sender, System.EventArgs e)
		{
			addTab();
		}

		
		private void m_closetab_Click(object sender, System.EventArgs e)
		{
			delTab();
		}

		public void m_copy_Click(object sender, System.EventArgs e)
		{
			// Each edit action targets the selected tab's box; they are public so the main form's
			// Edit menu can call them.
			notes[notetabControl.SelectedIndex].Copy();
		}

		public void m_paste_Click(object sender, System.EventArgs e)
		{
			notes[notetabControl.SelectedIndex].Paste();
		}

		public void m_del_Click(object sender, System.EventArgs e)
		{
			// Delete replaces the selection with an empty string and does not put it on the
			// clipboard.
			notes[notetabControl.SelectedIndex].SelectedRtf = "";
		}

		public void m_cut_Click(object sender, System.EventArgs e)
		{
			notes[notetabControl.SelectedIndex].Cut();
		}

		private void notetabControl_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			Console.WriteLine(notetabControl.SelectedIndex);
			Console.WriteLine(notes.Length);
			// The index can be -1 when no tab is selected, and the guard keeps that value from
			// indexing notes.
			if(notetabControl.SelectedIndex >= 0)
				notes[notetabControl.SelectedIndex].ContextMenu = this.textMenu;
		}
	}
}
