/*
 * Tests the note-taking and alarm program by driving its main form through menus, buttons, private
 * handlers and the files it reads and writes. Each test gets its own temporary folder holding
 * note.dat, notetabsN.rtf and alarm.dat. StartWith writes those files, makes the folder the
 * working directory and creates the form, which loads from them. Helpers reach controls by name
 * and menu items and fields by reflection, and Pump runs the message loop so the form's timers can
 * tick. Tests run one at a time because they change the working directory and use the clipboard,
 * and both are shared by the whole process.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using MainForm = Kinjite.Kinjite;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the main form in a new working folder, as Main does, and drives it through
/// its menus, controls and the files it writes.
/// </summary>
public class JobTests : IDisposable
{
	/// <summary>
	/// xUnit builds a new instance for each test, so each test gets a fresh folder. The "N" format
	/// gives 32 hex digits with no hyphens, so no two tests share files.
	/// </summary>
	private readonly string dir = Path.Combine(Path.GetTempPath(), "kinjite-" + Guid.NewGuid().ToString("N"));
	/// <summary>
	/// Saved so Dispose can restore it, since StartWith moves the process into the test folder.
	/// </summary>
	private readonly string oldDir = Directory.GetCurrentDirectory();
	/// <summary>
	/// Null until StartWith runs; several tests dispose it and start another.
	/// </summary>
	private MainForm form;

	public JobTests()
	{
		// The sound files come from the test output folder, because alarm.dat names them by
		// relative path.
		Directory.CreateDirectory(dir);
		foreach (string sound in new[] { "beep.wav", "zombie.mp3" })
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, sound), Path.Combine(dir, sound));
	}

	public void Dispose()
	{
		// Some tests have already disposed the form, through exit or by hand, so it is disposed
		// only if still alive.
		if (form != null && !form.IsDisposed)
			form.Dispose();
		// The working directory is moved back first so the folder is not in use when it is
		// deleted.
		Directory.SetCurrentDirectory(oldDir);
		Directory.Delete(dir, true);
	}

	/// <summary>
	/// note.dat holds only the tab count and a newline. The tab files are numbered from 0, while
	/// the text boxes are named from notes1, so notetabs0.rtf fills notes1.
	/// </summary>
	private MainForm StartWith(string alarmDat, params string[] notes)
	{
		File.WriteAllText(Path.Combine(dir, "note.dat"), notes.Length + "\n");
		for (int i = 0; i < notes.Length; i++)
			File.WriteAllText(Path.Combine(dir, "notetabs" + i + ".rtf"), notes[i]);
		File.WriteAllText(Path.Combine(dir, "alarm.dat"), alarmDat);
		// The directory must change before the form is built, because the form finds its files
		// relative to it.
		Directory.SetCurrentDirectory(dir);
		form = new MainForm();
		form.Show();
		// Lets the messages queued by Show be handled before the test looks at the controls.
		Application.DoEvents();
		return form;
	}

	private MainForm Start(params string[] notes)
	{
		// The fields are the alarm time text, sound file, sound choice number, on flag and snooze
		// minutes, in the order the save test later reads back.
		return StartWith("7:00 am\nzombie.mp3\n1\nFalse\n5\n", notes);
	}

	private T Find<T>(string name) where T : Control
	{
		// Searches nested controls too; a wrong name fails the test with an index error.
		return (T)form.Controls.Find(name, true)[0];
	}

	private object Field(object owner, string name)
	{
		return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
	}

	/// <summary>
	/// Menu items are not controls, so Controls.Find cannot reach them and the private field is
	/// read instead.
	/// </summary>
	private void Click(string menuItem)
	{
		((MenuItem)Field(form, menuItem)).PerformClick();
	}

	private string ReadFile(string name)
	{
		return File.ReadAllText(Path.Combine(dir, name));
	}

	[Fact]
	public void StartShowsTheNotepadWithStoredTabsAndTheStoredAlarm()
	{
		// The label drops the space: "7:05 pm" shows as "7:05pm".
		StartWith("7:05 pm\nzombie.mp3\n1\nTrue\n5\n", "first", "second");

		TabControl tabs = Find<TabControl>("notetabControl");
		Assert.Equal(2, tabs.TabCount);
		Assert.Equal("first", Find<RichTextBox>("notes1").Text);
		Assert.Equal("second", Find<RichTextBox>("notes2").Text);
		Assert.True(Find<Control>("Notepad").Visible);
		Assert.Equal("7:05pm", Find<Label>("alarmtime").Text);
	}

	private void Raise(object owner, string handler, EventArgs e)
	{
		// Calls a private handler with a null sender, for events with no public trigger such as
		// Enter in a text box or Leave.
		owner.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, new object[] { null, e });
	}

	private void Pump(int milliseconds)
	{
		DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
		// Timer ticks arrive only through the message loop. Sleep(1) keeps the loop from spinning
		// at full speed.
		while (DateTime.Now < end)
		{
			Application.DoEvents();
			Thread.Sleep(1);
		}
	}

	private string SetAlarm(string text)
	{
		Find<TextBox>("set_alarm").Text = text;
		Find<Button>("set_button").PerformClick();
		return Find<Label>("alarmtime").Text;
	}

	[Fact]
	public void SaveWritesEveryTabToItsFile()
	{
		Start("a", "b");
		Find<RichTextBox>("notes1").Text = "changed";
		Find<RichTextBox>("notes2").Text = "too";
		Click("m_f_save");

		Assert.Equal("changed", ReadFile("notetabs0.rtf"));
		Assert.Equal("too", ReadFile("notetabs1.rtf"));
	}

	[Fact]
	public void NewTabFromTheMenuAndTheTabStripAddsASelectedTab()
	{
		Start("a", "b");
		TabControl tabs = Find<TabControl>("notetabControl");
		Find<RichTextBox>("notes2").Text = "typed";
		// The new tab is named from the new count, "Notes 3", and selected. Text typed into the
		// other tabs is kept.
		Click("m_t_newtab");

		Assert.Equal(3, tabs.TabCount);
		Assert.Equal("Notes 3", tabs.TabPages[2].Text);
		Assert.Equal(2, tabs.SelectedIndex);
		Assert.Equal("a", Find<RichTextBox>("notes1").Text);
		Assert.Equal("typed", Find<RichTextBox>("notes2").Text);

		// On the tab strip menu, item 0 adds a tab and item 1 closes one.
		tabs.ContextMenu.MenuItems[0].PerformClick();
		Assert.Equal(4, tabs.TabCount);
		Assert.Equal(3, tabs.SelectedIndex);
	}

	[Fact]
	public void CloseTabShiftsTheLaterFilesDown()
	{
		Start("a", "b", "c");
		TabControl tabs = Find<TabControl>("notetabControl");
		tabs.SelectedIndex = 1;
		// Closing the middle of three tabs moves "c" to notetabs1.rtf and notes2, removes
		// notetabs2.rtf and selects the first tab.
		Click("m_t_closetab");

		Assert.Equal(2, tabs.TabCount);
		Assert.Equal(0, tabs.SelectedIndex);
		Assert.Equal("c", Find<RichTextBox>("notes2").Text);
		Assert.Equal("c", ReadFile("notetabs1.rtf"));
		Assert.False(File.Exists(Path.Combine(dir, "notetabs2.rtf")));
	}

	[Fact]
	public void CloseTabOnTheTabStripKeepsTheLastTab()
	{
		Start("a", "b");
		TabControl tabs = Find<TabControl>("notetabControl");
		tabs.ContextMenu.MenuItems[1].PerformClick();
		Assert.Equal(1, tabs.TabCount);
		Assert.Equal("b", Find<RichTextBox>("notes1").Text);

		// Closing the only remaining tab does nothing.
		tabs.ContextMenu.MenuItems[1].PerformClick();
		Assert.Equal(1, tabs.TabCount);
	}

	[Fact]
	public void EditActsOnTheSelectedTab()
	{
		Start("a", "hello world");
		Find<TabControl>("notetabControl").SelectedIndex = 1;
		RichTextBox box = Find<RichTextBox>("notes2");
		// Selecting (0, 5) picks "hello" and (5, 6) picks " world". Copy then delete leaves
		// "hello" both in the box and on the clipboard.
		box.Select(0, 5);
		Click("m_e_copy");
		box.Select(5, 6);
		Click("m_e_del");
		Assert.Equal("hello", box.Text);
		Assert.Equal("hello", Clipboard.GetText());

		box.Select(0, 5);
		Click("m_e_cut");
		Assert.Equal("", box.Text);
		// Item 2 of the text box's own menu pastes.
		box.ContextMenu.MenuItems[2].PerformClick();
		Assert.Equal("hello", box.Text);
		Assert.Equal("a", Find<RichTextBox>("notes1").Text);
	}

	[Fact]
	public void PanelButtonsShowOnePanelAndResizeFollowsTheWindow()
	{
		Start("a");
		Control notepad = Find<Control>("Notepad"), alarm = Find<Control>("Alarm");
		Find<Button>("alarm_b").PerformClick();
		Assert.True(alarm.Visible);
		Assert.False(notepad.Visible);
		Find<Button>("notepad_b").PerformClick();
		Assert.True(notepad.Visible);
		Assert.False(alarm.Visible);

		form.Size = new System.Drawing.Size(700, 500);
		Application.DoEvents();
		Assert.Equal(form.Size, notepad.Size);
		Assert.Equal(form.Size, alarm.Size);
		// The text box is 62 pixels narrower than the window.
		Assert.Equal(700 - 62, Find<RichTextBox>("notes1").Width);
	}

	[Fact]
	public void ClockShowsTheTimeInTwelveHourForm()
	{
		Start("a");
		// A wait just over a second gives the clock at least one tick. Two times are accepted in
		// case the minute turned during the wait.
		Pump(1100);
		string shown = Find<Label>("clock").Text;
		Assert.Contains(shown, new[] { DateTime.Now.AddSeconds(-2), DateTime.Now }
			.Select(t => t.ToString("h:mm tt", CultureInfo.InvariantCulture).ToLower()));
	}

	[Fact]
	public void SetAlarmTakesTheTimeAndRejectedTextPutsBackTheLast()
	{
		Start("a");
		Assert.Equal("7:05pm", SetAlarm("7:05 pm"));

		TextBox box = Find<TextBox>("set_alarm");
		box.Text = "705 pm";
		// Enter on text without a colon rejects it and puts back the last accepted text, spaced as
		// typed.
		Raise(form.Controls.Find("Alarm", true)[0], "set_alarm_KeyPress", new KeyPressEventArgs('\r'));
		Assert.Equal("7:05 pm", box.Text);
	}

	[Fact]
	public void AlarmTimeParseTakesTheAmPmForms()
	{
		Start("a");
		Control alarm = Find<Control>("Alarm");
		Assert.Equal("7:05pm", SetAlarm("7:05pm"));
		// The hour is stored on a 24-hour clock: 7 pm is 19, 12:30 am is 0 and 12:30 pm is 12.
		Assert.Equal(19, Field(alarm, "ahour"));
		Assert.Equal("7:05pm", SetAlarm("07:05 PM"));
		Assert.Equal("12:30am", SetAlarm("12:30 am"));
		Assert.Equal(0, Field(alarm, "ahour"));
		Assert.Equal("12:30pm", SetAlarm("12:30pm"));
		Assert.Equal(12, Field(alarm, "ahour"));
	}

	[Fact]
	public void AlarmTimeParseRejectsEachKindOfBadText()
	{
		Start("a");
		Control alarm = Find<Control>("Alarm");
		SetAlarm("6:15 am");
		// In order: no colon, hour 13, minute 60, no am or pm, an unknown suffix and a non-digit
		// minute. Each leaves 6:15 am in place.
		foreach (string bad in new[] { "615 am", "13:15 am", "9:60 am", "9:20", "9:20 xm", "9:2x am" })
		{
			Assert.Equal("6:15am", SetAlarm(bad));
			Assert.Equal("6:15 am", Find<TextBox>("set_alarm").Text);
			Assert.Equal(6, Field(alarm, "ahour"));
			Assert.Equal(15, Field(alarm, "amin"));
		}
	}

	[Fact]
	public void AlarmOnShowsTheAlarmTimeOnlyWhileOn()
	{
		Start("a");
		Find<Button>("alarm_b").PerformClick();
		CheckBox on = Find<CheckBox>("alarmOn");
		Label time = Find<Label>("alarmtime");
		Control alarm = Find<Control>("Alarm");
		Assert.False(on.Checked);
		// The alarm starts off because the default alarm.dat says False, and the time label is
		// hidden while it is off.
		Assert.False(time.Visible);

		on.Checked = true;
		Assert.True(time.Visible);
		Assert.True((bool)Field(alarm, "AlarmIsOn"));
		on.Checked = false;
		Assert.False(time.Visible);
		Assert.False((bool)Field(alarm, "AlarmIsOn"));
	}

	[Fact]
	public void SoundChoicePicksTheFileThatIsPlayed()
	{
		File.Copy(Path.Combine(dir, "beep.wav"), Path.Combine(dir, "chosen.wav"));
		// The sound path is absolute here, and the label shows it as stored.
		StartWith("7:00 am\n" + Path.Combine(dir, "chosen.wav") + "\n2\nFalse\n5\n", "a");
		Find<Button>("alarm_b").PerformClick();
		ProgressBar bar = Find<ProgressBar>("ProgBar");
		Button test = Find<Button>("test");
		Assert.Equal(Path.Combine(dir, "chosen.wav"), Find<Label>("mp3label").Text);

		test.PerformClick();
		Assert.InRange(bar.Maximum, 1000, 1100);
		Find<RadioButton>("s_beep").Checked = true;
		test.PerformClick();
		Assert.Equal(750, bar.Maximum);
		File.Delete(Path.Combine(dir, "beep.wav"));
		Find<RadioButton>("s_mp3").Checked = true;
		test.PerformClick();
		Assert.Equal(750, bar.Maximum);
	}

	[Fact]
	public void PlayFillsTheBarAndStopEndsIt()
	{
		Start("a");
		Find<Button>("alarm_b").PerformClick();
		ProgressBar bar = Find<ProgressBar>("ProgBar");
		Find<Button>("play").PerformClick();
		Assert.Equal(750, bar.Maximum);
		Pump(300);
		// After 300 ms the bar has moved but not passed its maximum. Once stopped it no longer
		// moves.
		Assert.InRange(bar.Value, 1, 750);

		Find<Button>("stop").PerformClick();
		int stopped = bar.Value;
		Pump(300);
		Assert.Equal(stopped, bar.Value);
	}

	[Fact]
	public void ASoundThatCannotBeOpenedLeavesTheProgramRunning()
	{
		// Choice 3 with a missing file leaves the bar at a maximum of 100, and the form stays up.
		StartWith("7:00 am\nmissing.mp3\n3\nFalse\n5\n", "a");
		Find<Button>("alarm_b").PerformClick();
		Find<Button>("test").PerformClick();
		Pump(100);
		Assert.Equal(100, Find<ProgressBar>("ProgBar").Maximum);
		Assert.True(form.Visible);
	}

	[Fact]
	public void AlarmStartsTheSoundAtItsMinute()
	{
		// The first tick in the alarm minute starts it even when it comes after second 0.
		while (DateTime.Now.Second == 0 || DateTime.Now.Second > 57)
			Thread.Sleep(100);
		// Setting the current minute means the alarm should start on the first timer tick. The
		// wait above keeps the minute from turning during the 1100 ms pump.
		StartWith(DateTime.Now.ToString("h:mm tt", CultureInfo.InvariantCulture) + "\nzombie.mp3\n1\nTrue\n5\n", "a");
		Pump(1100);
		Assert.Equal(750, Find<ProgressBar>("ProgBar").Maximum);
		form.Dispose();

		DateTime now = DateTime.Now;
		// If the time is 10:15:30, the next minute is 10:16:30 and the alarm is set to "10:16 AM".
		// If the second is 58 or 59, it skips one more minute so the form is ready first.
		DateTime next = now.AddMinutes(now.Second < 58 ? 1 : 2);
		StartWith(next.ToString("h:mm tt", CultureInfo.InvariantCulture) + "\nzombie.mp3\n1\nTrue\n5\n", "a");
		ProgressBar bar = Find<ProgressBar>("ProgBar");
		// The deadline is three seconds into the alarm minute, for example 10:16:03.
		DateTime deadline = next.AddSeconds(3 - next.Second);
		while (bar.Maximum != 750 && DateTime.Now < deadline)
			Pump(50);
		Assert.Equal(750, bar.Maximum);
	}

	[Fact]
	public void SnoozeMovesTheAlarmPastMidnightAndStopsTheSound()
	{
		// 11:50 pm plus 15 snooze minutes wraps to 12:05 am with hour 0. Snooze also stops the
		// playing sound.
		StartWith("11:50 pm\nzombie.mp3\n1\nTrue\n15\n", "a");
		Find<Button>("alarm_b").PerformClick();
		ProgressBar bar = Find<ProgressBar>("ProgBar");
		Find<Button>("play").PerformClick();
		Find<Button>("snooze").PerformClick();
		Assert.Equal("12:05am", Find<Label>("alarmtime").Text);
		Assert.Equal(0, Field(Find<Control>("Alarm"), "ahour"));
		int stopped = bar.Value;
		Pump(200);
		Assert.Equal(stopped, bar.Value);
	}

	[Fact]
	public void SnoozeCarriesTheHourAndKeepsMinutesOnBadText()
	{
		StartWith("11:50 am\nzombie.mp3\n1\nTrue\n5\n", "a");
		Control alarm = Find<Control>("Alarm");
		TextBox minutes = Find<TextBox>("snooze_time");
		minutes.Text = "10";
		// After 10 is accepted, "soon" is rejected on Enter and on Leave, so the snooze stays 10.
		// 11:50 am then carries to 12:00 pm, and 7:55 goes to 8:05.
		Raise(alarm, "snooze_time_Leave", EventArgs.Empty);
		minutes.Text = "soon";
		Raise(alarm, "snooze_time_KeyPress", new KeyPressEventArgs('\r'));
		Raise(alarm, "snooze_time_Leave", EventArgs.Empty);
		Find<Button>("alarm_b").PerformClick();
		Find<Button>("snooze").PerformClick();
		Assert.Equal("12:00pm", Find<Label>("alarmtime").Text);
		Find<Button>("snooze").PerformClick();
		Assert.Equal("12:10pm", Find<Label>("alarmtime").Text);

		SetAlarm("7:55 am");
		Find<Button>("snooze").PerformClick();
		Assert.Equal("8:05am", Find<Label>("alarmtime").Text);
	}

	[Fact]
	public void ClosingSavesEverythingAndTheNextStartRestoresIt()
	{
		Start("a");
		Click("m_t_newtab");
		Find<RichTextBox>("notes2").Text = "second";
		SetAlarm("6:15 am");
		Find<CheckBox>("alarmOn").Checked = true;
		Find<RadioButton>("s_zombie").Checked = true;
		Find<TextBox>("snooze_time").Text = "9";
		Raise(Find<Control>("Alarm"), "snooze_time_Leave", EventArgs.Empty);
		form.Close();
		form.Dispose();

		// Line ends are normalized because the files may be written with CRLF. Choosing s_zombie
		// stores choice 2.
		Assert.Equal("2\n", ReadFile("note.dat").Replace("\r", ""));
		Assert.Equal("6:15 am\nzombie.mp3\n2\nTrue\n9\n", ReadFile("alarm.dat").Replace("\r", ""));
		// The form is not shown, yet its controls hold the saved state, so loading happens when it
		// is built.
		form = new MainForm();
		Assert.Equal(2, Find<TabControl>("notetabControl").TabCount);
		Assert.Equal("second", Find<RichTextBox>("notes2").Text);
		Assert.Equal("6:15am", Find<Label>("alarmtime").Text);
		Assert.True(Find<RadioButton>("s_zombie").Checked);
		Assert.Equal("9", Find<TextBox>("snooze_time").Text);
	}

	[Fact]
	public void CloseBoxHidesToTheTrayAndTheTrayBringsItBack()
	{
		Start("a");
		Find<RichTextBox>("notes1").Text = "kept";
		// The close box hides the form without disposing it, and saves the notes on the way.
		form.Close();
		Assert.False(form.Visible);
		Assert.False(form.IsDisposed);
		Assert.Equal("kept", ReadFile("notetabs0.rtf"));

		Click("t_show");
		Assert.True(form.Visible);
		Click("t_hide");
		Assert.False(form.Visible);
		// A tray icon click shows the form again in its normal window state.
		Raise(form, "trayicon_Click", EventArgs.Empty);
		Assert.True(form.Visible);
		Assert.Equal(FormWindowState.Normal, form.WindowState);
	}

	[Fact]
	public void ExitSavesAndEndsTheProgram()
	{
		// Exit from the File menu and from the tray menu both save and dispose the form.
		foreach (string exit in new[] { "m_f_exit", "t_exit" })
		{
			File.Delete(Path.Combine(dir, "alarm.dat"));
			Start("text from " + exit);
			Find<RichTextBox>("notes1").Text = exit;
			Click(exit);
			Assert.True(form.IsDisposed);
			Assert.Equal(exit, ReadFile("notetabs0.rtf"));
			Assert.True(File.Exists(Path.Combine(dir, "alarm.dat")));
		}
	}

	[Fact]
	public void AboutOpensAWindowThatItsButtonCloses()
	{
		Start("a");
		Click("m_about");
		// Exactly one About window must be open. Its OK button disposes it and leaves the main
		// form showing.
		Form about = Application.OpenForms.Cast<Form>().Single(f => f is Kinjite.About);
		Assert.True(about.Visible);
		((Button)about.Controls.Find("ok", true)[0]).PerformClick();
		Assert.True(about.IsDisposed);
		Assert.True(form.Visible);
	}
}
