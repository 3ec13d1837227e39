using System;
using System.IO;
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
	private readonly string dir = Path.Combine(Path.GetTempPath(), "kinjite-" + Guid.NewGuid().ToString("N"));
	private readonly string oldDir = Directory.GetCurrentDirectory();
	private MainForm form;

	public JobTests()
	{
		Directory.CreateDirectory(dir);
		foreach (string sound in new[] { "beep.wav", "zombie.mp3" })
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, sound), Path.Combine(dir, sound));
	}

	public void Dispose()
	{
		if (form != null && !form.IsDisposed)
			form.Dispose();
		Directory.SetCurrentDirectory(oldDir);
		Directory.Delete(dir, true);
	}

	private MainForm Start(string alarmDat, params string[] notes)
	{
		File.WriteAllText(Path.Combine(dir, "note.dat"), notes.Length + "\n");
		for (int i = 0; i < notes.Length; i++)
			File.WriteAllText(Path.Combine(dir, "notetabs" + i + ".rtf"), notes[i]);
		File.WriteAllText(Path.Combine(dir, "alarm.dat"), alarmDat);
		Directory.SetCurrentDirectory(dir);
		form = new MainForm();
		form.Show();
		Application.DoEvents();
		return form;
	}

	private MainForm Start(params string[] notes)
	{
		return Start("7:00 am\nzombie.mp3\n1\nFalse\n5\n", notes);
	}

	private T Find<T>(string name) where T : Control
	{
		return (T)form.Controls.Find(name, true)[0];
	}

	private object Field(object owner, string name)
	{
		return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
	}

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
		Start("7:05 pm\nzombie.mp3\n1\nTrue\n5\n", "first", "second");

		TabControl tabs = Find<TabControl>("notetabControl");
		Assert.Equal(2, tabs.TabCount);
		Assert.Equal("first", Find<RichTextBox>("notes1").Text);
		Assert.Equal("second", Find<RichTextBox>("notes2").Text);
		Assert.True(Find<Control>("Notepad").Visible);
		Assert.Equal("7:05pm", Find<Label>("alarmtime").Text);
	}
}
