using System;
using System.Windows.Forms;
using DownloadCE6R3;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DownloadCE6R3.Tests
{
public class MainFormTests
{
	// Runs the form as Program.Main does; each tick of the timer hands the open modal box, if any, to answer.
	// Fails, and ends the message loop, if the form is still running after 30 seconds.
	static void Run(MainForm form, Func<Form, bool> answer)
	{
		DateTime deadline = DateTime.Now.AddSeconds(30);
		bool late = false;
		Timer timer = new Timer();
		timer.Interval = 100;
		timer.Tick += delegate
		{
			if (DateTime.Now > deadline)
			{
				late = true;
				timer.Stop();
				Application.ExitThread();
				return;
			}
			foreach (Form open in Application.OpenForms)
			{
				if (open != form && answer(open))
				{
					return;
				}
			}
		};
		timer.Start();
		Application.Run(form);
		timer.Dispose();
		Assert.False(late, "the form was still running after 30 seconds");
	}

	[Fact]
	public void CancellingTheFolderDialogClosesTheWindow()
	{
		MainForm form = new MainForm();
		Run(form, delegate(Form box)
		{
			box.DialogResult = DialogResult.Cancel;
			return true;
		});
		Assert.True(form.IsDisposed);
	}
}

}
