/*
 * Implements an alarm-clock panel. A one-second WinForms timer refreshes a 12-hour clock label and
 * compares the current hour and minute with a stored 24-hour alarm time, starting playback through
 * the Player when they match. Settings are read in a fixed order from alarm.dat before the
 * controls are built, because InitializeComponent needs the mp3 path, and saveSettings writes the
 * same five lines back. setAlarm turns text like "07:45 pm" into the stored alarm fields, and
 * snooze reuses it to push that time forward. The radio buttons, checkbox and text boxes feed
 * shared fields that the tick handler and playsound read, and the player's position events drive
 * the progress bar.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Kinjite
{
    public class Alarm : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.Label clock;
        private System.Windows.Forms.Button snooze;
        private System.Windows.Forms.RadioButton s_beep;
        private System.Windows.Forms.RadioButton s_zombie;
        private System.Windows.Forms.RadioButton s_mp3;
        private System.Windows.Forms.Button test;
        private System.Windows.Forms.Label alarmtime;
        private System.Windows.Forms.Label set_label;
        private System.Windows.Forms.TextBox set_alarm;
        private System.Windows.Forms.CheckBox alarmOn;
        private System.Windows.Forms.Button selectmp3;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.Label mp3label;
        private System.Windows.Forms.Label snooze_lab;
        private System.Windows.Forms.Label min_lab;
        private System.Windows.Forms.Label slabel;
        private System.Windows.Forms.Button play;
        private System.Windows.Forms.Button stop;
        private System.Windows.Forms.ProgressBar ProgBar;
        private System.Windows.Forms.Button set_button;
        private System.Windows.Forms.TextBox snooze_time;
        
        /// <summary>
        /// Used only for its dataPath, which is prefixed to the bundled sound files and to the file
        /// saveSettings writes.
        /// </summary>
        private Notepad notepad;
        /// <summary>
        /// Closed before each new sound opens, and on stop and snooze; its PositionChanged events
        /// feed the progress bar.
        /// </summary>
        private Player mplayer;

        private bool AlarmIsOn;
        /// <summary>
        /// Alarm hour in 24-hour form, 0 to 23, compared directly with DateTime.Now.Hour; amin
        /// holds the minute.
        /// </summary>
        private int ahour;
        private int amin;
        private string aAmOrPm;
        /// <summary>
        /// 1 is beep, 2 is the zombie sound and 3 is the chosen mp3 file, matching the cases in
        /// playsound.
        /// </summary>
        private byte soundtype;
        /// <summary>
        /// Last alarm text that setAlarm accepted; rejected input in the box is replaced by it.
        /// </summary>
        private string alarmtemp;
        private int snoozeAdd;
        private string mp3Path;
        private FileInfo mp3Directory;
        private string atime;
        /// <summary>
        /// Absolute minute count at the previous tick; it starts at 0, so the first tick is never
        /// treated as a repeat.
        /// </summary>
        private long lastMinute;

        public Alarm()
        {
            // Must run before InitializeComponent, which builds a FileInfo from mp3Path for the
            // file dialog's starting folder.
            loadSettings();
            InitializeComponent();
            notepad = new Notepad();
            mplayer = new Player();
            mplayer.PositionChanged +=new PositionEventHandler(Position_Tick);

            Paint += new PaintEventHandler(Alarm_Paint);

            // Any stored value other than 1 or 2 selects the mp3 option.
            if (soundtype == 1)
                s_beep.Checked = true;
            
            else if (soundtype == 2)
                s_zombie.Checked = true;
            
            else
                s_mp3.Checked = true;
            
            if (AlarmIsOn == true)
                alarmOn.Checked = true;
            else
                alarmOn.Checked = false;
            set_alarm.Text = atime;
            mp3label.Text = mp3Path;
            // Recorded before setAlarm so that rejected saved text puts the box back to this same
            // text.
            alarmtemp = set_alarm.Text;
            snooze_time.Text = snoozeAdd.ToString();
            // Parses the loaded text into ahour, amin and aAmOrPm, which the timer compares
            // against.
            setAlarm(false);
           
          
        }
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

		
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Depends on mp3Path already being loaded, because mp3Directory is built from it to give
        /// the file dialog its initial folder. The one-second timer is enabled here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Alarm));
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.clock = new System.Windows.Forms.Label();
            this.snooze = new System.Windows.Forms.Button();
            this.s_beep = new System.Windows.Forms.RadioButton();
            this.s_zombie = new System.Windows.Forms.RadioButton();
            this.s_mp3 = new System.Windows.Forms.RadioButton();
            this.test = new System.Windows.Forms.Button();
            this.alarmtime = new System.Windows.Forms.Label();
            this.set_alarm = new System.Windows.Forms.TextBox();
            this.set_label = new System.Windows.Forms.Label();
            this.alarmOn = new System.Windows.Forms.CheckBox();
            this.selectmp3 = new System.Windows.Forms.Button();
            this.mp3label = new System.Windows.Forms.Label();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.snooze_lab = new System.Windows.Forms.Label();
            this.min_lab = new System.Windows.Forms.Label();
            this.slabel = new System.Windows.Forms.Label();
            this.play = new System.Windows.Forms.Button();
            this.stop = new System.Windows.Forms.Button();
            this.ProgBar = new System.Windows.Forms.ProgressBar();
            this.set_button = new System.Windows.Forms.Button();
            this.snooze_time = new System.Windows.Forms.TextBox();
            mp3Directory = new FileInfo(mp3Path);
            this.SuspendLayout();
            // 
            // timer
            // 
            this.timer.Enabled = true;
            this.timer.Interval = 1000;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // clock
            // 
            this.clock.BackColor = System.Drawing.Color.Black;
            this.clock.Font = new System.Drawing.Font("Microsoft Sans Serif", 72F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.clock.ForeColor = System.Drawing.Color.Lime;
            this.clock.Location = new System.Drawing.Point(76, -3);
            this.clock.Name = "clock";
            this.clock.Size = new System.Drawing.Size(456, 128);
            this.clock.TabIndex = 0;
            // 
            // snooze
            // 
            this.snooze.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.snooze.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.snooze.Font = new System.Drawing.Font("Microsoft Sans Serif", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.snooze.ForeColor = System.Drawing.Color.Lime;
            this.snooze.Location = new System.Drawing.Point(99, 110);
            this.snooze.Name = "snooze";
            this.snooze.Size = new System.Drawing.Size(344, 40);
            this.snooze.TabIndex = 1;
            this.snooze.Text = "Snooze";
            this.snooze.UseVisualStyleBackColor = false;
            this.snooze.Click += new System.EventHandler(this.snooze_Click);
            // 
            // s_beep
            // 
            this.s_beep.Checked = true;
            this.s_beep.ForeColor = System.Drawing.Color.Lime;
            this.s_beep.Location = new System.Drawing.Point(16, 174);
            this.s_beep.Name = "s_beep";
            this.s_beep.Size = new System.Drawing.Size(56, 24);
            this.s_beep.TabIndex = 2;
            this.s_beep.TabStop = true;
            this.s_beep.Text = "Beep";
            this.s_beep.CheckedChanged += new System.EventHandler(this.s_beep_CheckedChanged);
            // 
            // s_zombie
            // 
            this.s_zombie.ForeColor = System.Drawing.Color.Lime;
            this.s_zombie.Location = new System.Drawing.Point(16, 198);
            this.s_zombie.Name = "s_zombie";
            this.s_zombie.Size = new System.Drawing.Size(104, 24);
            this.s_zombie.TabIndex = 3;
            this.s_zombie.Text = "Zombie Scream";
            this.s_zombie.CheckedChanged += new System.EventHandler(this.s_zombie_CheckedChanged);
            // 
            // s_mp3
            // 
            this.s_mp3.ForeColor = System.Drawing.Color.Lime;
            this.s_mp3.Location = new System.Drawing.Point(16, 222);
            this.s_mp3.Name = "s_mp3";
            this.s_mp3.Size = new System.Drawing.Size(72, 24);
            this.s_mp3.TabIndex = 4;
            this.s_mp3.Text = "mp3 File";
            this.s_mp3.CheckedChanged += new System.EventHandler(this.s_mp3_CheckedChanged);
            // 
            // test
            // 
            this.test.BackColor = System.Drawing.SystemColors.Control;
            this.test.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.test.Location = new System.Drawing.Point(16, 286);
            this.test.Name = "test";
            this.test.Size = new System.Drawing.Size(104, 23);
            this.test.TabIndex = 5;
            this.test.Text = "Test Alarm Sound";
            this.test.Click += new System.EventHandler(this.test_Click);
            // 
            // alarmtime
            // 
            this.alarmtime.Font = new System.Drawing.Font("Microsoft Sans Serif", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.alarmtime.ForeColor = System.Drawing.Color.Lime;
            this.alarmtime.Location = new System.Drawing.Point(213, 282);
            this.alarmtime.Name = "alarmtime";
            this.alarmtime.Size = new System.Drawing.Size(128, 32);
            this.alarmtime.TabIndex = 6;
            // 
            // set_alarm
            // 
            this.set_alarm.BackColor = System.Drawing.Color.Black;
            this.set_alarm.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.set_alarm.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.set_alarm.Location = new System.Drawing.Point(422, 190);
            this.set_alarm.Name = "set_alarm";
            this.set_alarm.Size = new System.Drawing.Size(100, 23);
            this.set_alarm.TabIndex = 10;
            this.set_alarm.Leave += new System.EventHandler(this.set_alarm_Leave);
            this.set_alarm.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.set_alarm_KeyPress);
            // 
            // set_label
            // 
            this.set_label.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.set_label.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.set_label.Location = new System.Drawing.Point(438, 174);
            this.set_label.Name = "set_label";
            this.set_label.Size = new System.Drawing.Size(80, 16);
            this.set_label.TabIndex = 7;
            this.set_label.Text = "Alarm Time";
            // 
            // alarmOn
            // 
            this.alarmOn.Checked = true;
            this.alarmOn.CheckState = System.Windows.Forms.CheckState.Checked;
            this.alarmOn.ForeColor = System.Drawing.Color.Lime;
            this.alarmOn.Location = new System.Drawing.Point(422, 246);
            this.alarmOn.Name = "alarmOn";
            this.alarmOn.Size = new System.Drawing.Size(104, 24);
            this.alarmOn.TabIndex = 11;
            this.alarmOn.Text = "Alarm On";
            this.alarmOn.CheckedChanged += new System.EventHandler(this.alarmOn_CheckedChanged);
			this.alarmOn.CheckStateChanged += new System.EventHandler(this.AlarmOn_CheckStateChanged);
            
            // 
            // selectmp3
            // 
            this.selectmp3.BackColor = System.Drawing.SystemColors.Control;
            this.selectmp3.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.selectmp3.Location = new System.Drawing.Point(16, 254);
            this.selectmp3.Name = "selectmp3";
            this.selectmp3.Size = new System.Drawing.Size(75, 23);
            this.selectmp3.TabIndex = 12;
            this.selectmp3.Text = "Select mp3";
            this.selectmp3.Click += new System.EventHandler(this.selectmp3_Click);
            // 
            // mp3label
            // 
            this.mp3label.ForeColor = System.Drawing.Color.Lime;
            this.mp3label.Location = new System.Drawing.Point(96, 251);
            this.mp3label.Name = "mp3label";
            this.mp3label.Size = new System.Drawing.Size(310, 32);
            this.mp3label.TabIndex = 13;
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.Filter = "All Supported Types|*.mp3;*.mp2;*.mp1;*.aac;*.wav;*.wma|MPEG Audio Files (*.mp3,*." +
                "mp2,*.mp1,*.aac)|*.mp3;*.mp2;*.mp1;*.aac|Windows Media Files (*.wav,*.wma)|(*wav" +
                ";*.wma)|All files (*.*)|*.*";
            this.openFileDialog1.InitialDirectory = mp3Directory.DirectoryName;
            // 
            // snooze_lab
            // 
            this.snooze_lab.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.snooze_lab.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.snooze_lab.Location = new System.Drawing.Point(449, 108);
            this.snooze_lab.Name = "snooze_lab";
            this.snooze_lab.Size = new System.Drawing.Size(88, 16);
            this.snooze_lab.TabIndex = 14;
            this.snooze_lab.Text = "Snooze Time";
            // 
            // min_lab
            // 
            this.min_lab.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.min_lab.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.min_lab.Location = new System.Drawing.Point(476, 132);
            this.min_lab.Name = "min_lab";
            this.min_lab.Size = new System.Drawing.Size(64, 18);
            this.min_lab.TabIndex = 16;
            this.min_lab.Text = "Minutes";
            // 
            // slabel
            // 
            this.slabel.AutoSize = true;
            this.slabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.slabel.ForeColor = System.Drawing.Color.Lime;
            this.slabel.Location = new System.Drawing.Point(307, 284);
            this.slabel.Name = "slabel";
            this.slabel.Size = new System.Drawing.Size(0, 25);
            this.slabel.TabIndex = 18;
            // 
            // play
            // 
            this.play.BackColor = System.Drawing.SystemColors.Control;
            this.play.Image = ((System.Drawing.Image)(resources.GetObject("play.Image")));
            this.play.Location = new System.Drawing.Point(35, 328);
            this.play.Name = "play";
            this.play.Size = new System.Drawing.Size(58, 52);
            this.play.TabIndex = 19;
            this.play.UseVisualStyleBackColor = false;
            this.play.Click += new System.EventHandler(this.play_Click);
            // 
            // stop
            // 
            this.stop.BackColor = System.Drawing.SystemColors.Control;
            this.stop.Image = ((System.Drawing.Image)(resources.GetObject("stop.Image")));
            this.stop.ImageAlign = System.Drawing.ContentAlignment.BottomRight;
            this.stop.Location = new System.Drawing.Point(441, 328);
            this.stop.Name = "stop";
            this.stop.Size = new System.Drawing.Size(58, 52);
            this.stop.TabIndex = 21;
            this.stop.UseVisualStyleBackColor = false;
            this.stop.Click += new System.EventHandler(this.stop_Click);
            // 
            // ProgBar
            // 
            this.ProgBar.ForeColor = System.Drawing.Color.Lime;
            this.ProgBar.Location = new System.Drawing.Point(99, 343);
            this.ProgBar.Name = "ProgBar";
            this.ProgBar.Size = new System.Drawing.Size(336, 23);
            this.ProgBar.TabIndex = 22;
            // 
            // set_button
            // 
            this.set_button.BackColor = System.Drawing.SystemColors.Control;
            this.set_button.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.set_button.Location = new System.Drawing.Point(422, 219);
            this.set_button.Name = "set_button";
            this.set_button.Size = new System.Drawing.Size(75, 23);
            this.set_button.TabIndex = 23;
            this.set_button.Text = "Set Alarm";
            this.set_button.UseVisualStyleBackColor = true;
            this.set_button.Click += new System.EventHandler(this.set_button_Click);
            // 
            // snooze_time
            // 
            this.snooze_time.BackColor = System.Drawing.Color.Black;
            this.snooze_time.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.snooze_time.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.snooze_time.Location = new System.Drawing.Point(452, 128);
            this.snooze_time.Name = "snooze_time";
            this.snooze_time.Size = new System.Drawing.Size(24, 23);
            this.snooze_time.TabIndex = 15;
            this.snooze_time.Leave += new System.EventHandler(this.snooze_time_Leave);
            this.snooze_time.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.snooze_time_KeyPress);
            // 
            // Alarm
            // 
            this.BackColor = System.Drawing.Color.Black;
            this.Controls.Add(this.set_button);
            this.Controls.Add(this.ProgBar);
           
            this.Controls.Add(this.stop);
            this.Controls.Add(this.play);
            this.Controls.Add(this.slabel);
            this.Controls.Add(this.min_lab);
            this.Controls.Add(this.snooze_time);
            this.Controls.Add(this.snooze_lab);
            this.Controls.Add(this.mp3label);
            this.Controls.Add(this.selectmp3);
            this.Controls.Add(this.alarmOn);
            this.Controls.Add(this.set_alarm);
            this.Controls.Add(this.set_label);
            this.Controls.Add(this.alarmtime);
            this.Controls.Add(this.test);
            this.Controls.Add(this.s_mp3);
            this.Controls.Add(this.s_zombie);
            this.Controls.Add(this.s_beep);
            this.Controls.Add(this.snooze);
            this.Controls.Add(this.clock);
            this.Name = "Alarm";
            this.Size = new System.Drawing.Size(535, 396);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Draws gray rules at y=165 and y=320 across the full width, separating the clock,
        /// settings and playback rows; the timer's Invalidate repaints them every second.
        /// </summary>
        void Alarm_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.DrawLine(Pens.Gray, new Point(0, 165), new Point(Width, 165));
            e.Graphics.DrawLine(Pens.Gray, new Point(0, 320), new Point(Width, 320));
        }

		/// <summary>
		/// Relies on playsound having set Maximum to the track's Duration; a ProgressBar throws
		/// ArgumentOutOfRangeException for a value outside Minimum to Maximum.
		/// </summary>
		private void Position_Tick(object sender, PositionChangedEventArgs e)
		{
            // Update progress bar
            ProgBar.Value = e.newPosition;
		}

        /// <summary>
        /// Reads five lines in a fixed order from alarm.dat in the working directory: alarm text,
        /// mp3 path, sound type, on flag and snooze minutes. A missing file or an unparsable line
        /// throws, and nothing here catches it.
        /// </summary>
        private void loadSettings()
        {
            StreamReader file = new StreamReader("alarm.dat");

            atime = file.ReadLine();
            mp3Path = file.ReadLine();
            soundtype = byte.Parse(file.ReadLine());
            AlarmIsOn = Boolean.Parse(file.ReadLine());
            snoozeAdd = int.Parse(file.ReadLine());
            

            file.Close();

        }

        /// <summary>
        /// Writes the same five lines in the order loadSettings reads them, storing the box text
        /// rather than a snoozed time. Needs notepad, so it works only after the constructor has
        /// run.
        /// </summary>
        public void saveSettings()
        {
            StreamWriter file = new StreamWriter(notepad.dataPath + "alarm.dat"); 
            file.WriteLine(set_alarm.Text);
            file.WriteLine(mp3Path);
            file.WriteLine(soundtype);
            file.WriteLine(AlarmIsOn);
            file.WriteLine(snoozeAdd);
            file.Close();

        }

        /// <summary>
        /// Hour 0 becomes 12 and minutes get a leading zero, so 00:05 gives "12:05 am" and 13:07
        /// gives "1:07 pm".
        /// </summary>
        public String GetTime()
        {
            int h, m;
            h = DateTime.Now.Hour % 12 == 0 ? 12 : DateTime.Now.Hour % 12;
            m = DateTime.Now.Minute;

            return (h.ToString() + ":" + (m < 10 ? "0" + m.ToString() : m.ToString())
            + (DateTime.Now.Hour < 12 ? " am" : " pm"));
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // Limits the body to this control's own one-second timer.
            if (sender == timer)
            {
                clock.Text = GetTime();
                Invalidate();
                // Absolute minute number, so it still changes across midnight and across days.
                long minute = DateTime.Now.Ticks / TimeSpan.TicksPerMinute;

                if (AlarmIsOn)
                {
                    // ahour is kept in 24-hour form, so it matches Now.Hour without conversion.
                    if (ahour == DateTime.Now.Hour)
                    {
                        if (amin == DateTime.Now.Minute)
                        {
                            // The alarm fires on the first tick in its minute, even one that steps
                            // over second 0, so a matching minute triggers it once.
                            if (minute != lastMinute)
                                playsound(soundtype);
                        }
                    }

                }
                // Updated on every tick, whether or not the alarm is on.
                lastMinute = minute;
            }

        }

        /// <summary>
        /// Parses set_alarm as hh:mm followed by am or pm, with or without a space and in any case,
        /// into a 24-hour ahour, amin and aAmOrPm; with fromSnooze it instead adds snoozeAdd to the
        /// stored time. For example "07:45 PM" gives hour 7, minutes 45 and pm, so ahour becomes 19
        /// and the label reads "7:45pm". An hour above 12, minutes of 60 or more, a bad suffix or
        /// text that is too short restores the previous values.
        /// </summary>
        private void setAlarm(bool fromSnooze)
        {
            // Set to 1 by any range or suffix check; the fields are still written, then rolled
            // back below.
            int redo = 0;
            // The last accepted time, which rejected text puts back.
            int oldHour = ahour, oldMin = amin;
            string oldAmOrPm = aAmOrPm;

            try
            {
                char[] atemp = set_alarm.Text.ToLower().ToCharArray();
                char[] atemp2 = new char[2];

                int i = 0;
                try
                {
                    if (!fromSnooze)
                    {
                        // Copies the hour digits into the two-slot buffer; a third digit before
                        // ':' overruns it and lands in the IndexOutOfRangeException handler.
                        while (atemp[i] != ':')
                        {
                            atemp2[i] = atemp[i];
                            i++;
                        }
                        ahour = int.Parse(atemp2[0].ToString() + atemp2[1].ToString());
                        if (ahour > 12 ) redo = 1;
                        
                        // i points at ':' here, so ++i moves to the first minute digit and the
                        // suffix begins at i+2.
                        atemp2[0] = atemp[++i];
                        atemp2[1] = atemp[i + 1];
                        amin = int.Parse(atemp2[0].ToString() + atemp2[1].ToString());
                        if (amin >= 60) redo = 1;
                        
                        if ((atemp[i + 2] == ' ') && (atemp[i + 3] == 'a') && (atemp[i + 4] == 'm'))
                            aAmOrPm = "am";
                        else if ((atemp[i + 2] == ' ') && (atemp[i + 3] == 'p') && (atemp[i + 4] == 'm'))
                            aAmOrPm = "pm";
                        else if ((atemp[i + 2] == 'a') && (atemp[i + 3] == 'm'))
                            aAmOrPm = "am";
                        else if ((atemp[i + 2] == 'p') && (atemp[i + 3] == 'm'))
                            aAmOrPm = "pm";
                        else
                            redo = 1;
                       

                        // Converts to 24-hour form: 12 pm stays 12, 1 pm to 11 pm become 13 to 23,
                        // and 12 am becomes 0.
                        if ((aAmOrPm == "pm") && (ahour != 12))
                            ahour += 12;
                        if ((aAmOrPm == "am") && (ahour == 12))
                            ahour = 0;

                    }
                    if (fromSnooze)
                    {
                        // Snooze counts from the stored alarm time, not from now, and carries
                        // whole hours. For example, 23:50 plus 15 gives 0:05 am.
                        amin += snoozeAdd;
                        while (amin >= 60)
                        {
                                ahour++;
                                amin -= 60;
                                if (ahour >= 24)
                                {
                                    ahour -= 24;
                                    aAmOrPm = "am";
                                }
                                if ((ahour >= 12) && (ahour < 24))
                                {
                                    aAmOrPm = "pm";
                                    
                                }
                      
                        }
                     
                    }
                    if (redo == 0)
                    {
                        int hour = ahour;
                        if (hour % 12 == 0) 
                           hour = 12;
                        else
                            hour %= 12;
                        // Shown in 12-hour form with no space before am or pm.
                        alarmtime.Text = hour.ToString() + ":" + (amin < 10 ? "0" + amin.ToString() : amin.ToString()) + aAmOrPm;
                        alarmtemp = set_alarm.Text;

                        atime = hour.ToString() + ":" + (amin < 10 ? "0" + amin.ToString() : amin.ToString()) + aAmOrPm;
                        fromSnooze = false;

                        
                    }
                    else
                    {
                        // On rejected input, this puts back the last accepted time and text.
                        ahour = oldHour;
                        amin = oldMin;
                        aAmOrPm = oldAmOrPm;
                        set_alarm.Text = alarmtemp;
                        fromSnooze = false;

                    }


                }
                catch (IndexOutOfRangeException ex)
                {
                    // Reached when the text ends before the suffix or the hour has more than two
                    // digits.
                    Console.WriteLine(ex);

                    ahour = oldHour;
                    amin = oldMin;
                    aAmOrPm = oldAmOrPm;
                    set_alarm.Text = alarmtemp;
                }
            }
            catch (FormatException ex)
            {
                // Non-digit characters in the hour or minute land here.
                Console.WriteLine(ex);

                ahour = oldHour;
                amin = oldMin;
                aAmOrPm = oldAmOrPm;
                set_alarm.Text = alarmtemp;
            }
        
        }
        private void set_alarm_Leave(object sender, EventArgs e)
        {
            setAlarm(false);
        }

        private void set_alarm_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                setAlarm(false);

            }
        }

        /// <summary>
        /// Shows the alarm label only while the alarm is on; turning it off does not stop a sound
        /// already playing.
        /// </summary>
        private void alarmOn_CheckedChanged(object sender, EventArgs e)
        {
            if (alarmOn.Checked)
            {
                AlarmIsOn = true;
                alarmtime.Visible = true; 
            }
            else
            {
                AlarmIsOn = false;
                alarmtime.Visible = false; 
            }

        }

        /// <summary>
        /// Sets the same flag as alarmOn_CheckedChanged, from the check-state event.
        /// </summary>
        private void AlarmOn_CheckStateChanged(object sender, EventArgs e)
        {
            if (alarmOn.Checked)
            {
                AlarmIsOn = true;
            }
            else
            {
                AlarmIsOn = false;
            }


        }

        /// <summary>
        /// These radio handlers set soundtype, which is read when the alarm fires and on Test and
        /// Play.
        /// </summary>
        private void s_beep_CheckedChanged(object sender, EventArgs e)
        {
            soundtype = 1;
        }

        private void s_zombie_CheckedChanged(object sender, EventArgs e)
        {
            soundtype = 2;
        }

        private void s_mp3_CheckedChanged(object sender, EventArgs e)
        {
            soundtype = 3;

        }



        /// <summary>
        /// Closes any current sound, opens the file for the given type, plays it, then sizes the
        /// progress bar to the track length. A soundtype outside 1 to 3 opens nothing before Play
        /// is called. Only Win32Exception is caught and logged.
        /// </summary>
        private void playsound(int soundtype)
        {
            try
            {
                mplayer.Close();

                switch (soundtype)
                {
                    case 1:
                        mplayer.Open(notepad.dataPath + "beep.wav");
                        break;
                    case 2:
                        mplayer.Open(notepad.dataPath + "zombie.mp3");
                        break;
                    case 3:
                        mplayer.Open(mp3Path);
                        break;
                }
                mplayer.Play(true);

                // Set progress bar
                ProgBar.Minimum = 0;
                ProgBar.Maximum = mplayer.Duration();
            }
            catch (Win32Exception ex)
            {
                Console.WriteLine(ex);
            }

       }

        /// <summary>
        /// Cancelling the dialog leaves both the label and mp3Path unchanged.
        /// </summary>
        private void selectmp3_Click(object sender, EventArgs e)
        {

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {

               mp3label.Text = openFileDialog1.FileName;
               mp3Path = mp3label.Text;
               
            }


        }

        private void test_Click(object sender, EventArgs e)
        {
            playsound(soundtype);

        }

        /// <summary>
        /// Moves the stored alarm forward by snoozeAdd minutes from the alarm time, not from now,
        /// then stops the sound; the alarm text box keeps the original text.
        /// </summary>
        private void snooze_Click(object sender, EventArgs e)
        {
         
                setAlarm(true);

                try
                {
                    mplayer.Close();
                }
                catch (InvalidOperationException ex)
                {
                    Console.WriteLine(ex);

                }
  
        }

        /// <summary>
        /// Non-numeric text leaves snoozeAdd at its previous value and does not reset the box.
        /// </summary>
        private void snooze_time_Leave(object sender, EventArgs e)
        {
            int minutes;
            if (int.TryParse(snooze_time.Text, out minutes))
                snoozeAdd = minutes;
        }

        /// <summary>
        /// Enter commits the value the same way as leaving the box.
        /// </summary>
        private void snooze_time_KeyPress(object sender, KeyPressEventArgs e)
        {
            int minutes;
            if (e.KeyChar == '\r' && int.TryParse(snooze_time.Text, out minutes))
                snoozeAdd = minutes;
        }

        private void play_Click(object sender, EventArgs e)
        {
            playsound(soundtype);
        }

        /// <summary>
        /// Stops playback without changing the alarm, so it rings again only when the stored time
        /// next matches.
        /// </summary>
        private void stop_Click(object sender, EventArgs e)
        {
            mplayer.Close();

        }

        /// <summary>
        /// Same effect as pressing Enter in the alarm box or leaving it.
        /// </summary>
        private void set_button_Click(object sender, EventArgs e)
        {
            setAlarm(false);
        }


    }

   

}
