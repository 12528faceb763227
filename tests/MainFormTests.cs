/*
 * Drives a real MainForm through its own message loop against a local HTTP server started once by
 * the static constructor, which publishes the server's address in the DOWNLOAD_URL environment
 * variable. Run polls every 100 ms for a visible second form and passes it to a per-test callback
 * that answers it. A 60-second deadline ends the loop. The tests share the served, requested, held
 * and release statics, which is why parallel test runs are turned off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DownloadCE6R3.Tests
{
public class MainFormTests
{
	/// <summary>
	/// This name is never put in served, so a request for it gets a 404 unless it is being held.
	/// </summary>
	const string msi = "Windows Embedded CE 6.0 R3.msi";

	// The download server of the tests: it serves these files, answers 404 for the others,
	// and holds the request for the file named by held until release is set.
	static readonly Dictionary<string, byte[]> served = new Dictionary<string, byte[]>();
	/// <summary>
	/// Holds names in arrival order; Serve adds to it from pool threads, so every access locks it.
	/// </summary>
	static readonly List<string> requested = new List<string>();
	/// <summary>
	/// It is a manual-reset event, so once set it lets the waiting request and any later held
	/// request through.
	/// </summary>
	static readonly ManualResetEvent release = new ManualResetEvent(false);
	static string held;

	static MainFormTests()
	{
		served["Help.cab"] = new byte[200000];
		// The fixed seed makes the same bytes every run, which the test compares exactly.
		new Random(1).NextBytes(served["Help.cab"]);
		served["FP.cab"] = new byte[] { 1, 2, 3 };
		// Binding to port 0 lets the OS pick a free port; the listener is stopped so that
		// HttpListener can take that port.
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		string url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
		free.Stop();
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(url);
		listener.Start();
		Thread thread = new Thread(delegate()
		{
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				// Each request goes to the pool, so a held request does not block requests for
				// other files.
				ThreadPool.QueueUserWorkItem(delegate { Serve(context); });
			}
		});
		// As a background thread it does not keep the test process alive after the tests end.
		thread.IsBackground = true;
		thread.Start();
		Environment.SetEnvironmentVariable("DOWNLOAD_URL", url);
	}

	static void Serve(HttpListenerContext context)
	{
		// Drops the leading slash and unescapes the path, so "/FP.cab" becomes "FP.cab" and %20
		// becomes a space.
		string name = Uri.UnescapeDataString(context.Request.Url.AbsolutePath.Substring(1));
		lock (requested)
		{
			requested.Add(name);
		}
		try
		{
			if (name == held)
			{
				release.WaitOne();
			}
			byte[] body;
			if (served.TryGetValue(name, out body))
			{
				context.Response.ContentLength64 = body.Length;
				context.Response.OutputStream.Write(body, 0, body.Length);
			}
			else
			{
				// The 404 response has no body; the client sees a failed request for this file.
				context.Response.StatusCode = 404;
			}
			context.Response.Close();
		}
		catch (Exception)
		{
			// the client went away
		}
	}

	// Runs the form as Program.Main does; each tick of the timer hands tick the shown modal box, or null.
	// Fails, and ends the message loop, if the form is still running after 60 seconds.
	static void Run(MainForm form, Action<Form> tick)
	{
		DateTime deadline = DateTime.Now.AddSeconds(60);
		string late = null;
		System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
		timer.Interval = 100;
		timer.Tick += delegate
		{
			if (DateTime.Now > deadline)
			{
				// The log is captured before the loop ends so the assertion can show how far the
				// form got.
				late = form.Controls["txtLog"].Text;
				timer.Stop();
				Application.ExitThread();
				return;
			}
			Form box = null;
			// If several other forms are visible, the last one listed is passed on.
			foreach (Form open in Application.OpenForms)
			{
				if (open != form && open.Visible)
				{
					box = open;
				}
			}
			tick(box);
		};
		timer.Start();
		Application.Run(form);
		timer.Dispose();
		// The assertion is made after Application.Run returns, not inside the Tick handler.
		Assert.True(late == null, "the form was still running after 60 seconds: " + late);
	}

	static string NewFolder()
	{
		string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		Directory.CreateDirectory(folder);
		return folder;
	}

	static MainForm FormFor(string folder)
	{
		MainForm form = new MainForm();
		// Reads the private folderBrowserDialog field by reflection, so renaming that field breaks
		// these tests.
		FolderBrowserDialog dialog = (FolderBrowserDialog)typeof(MainForm)
			.GetField("folderBrowserDialog", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
			.GetValue(form);
		dialog.SelectedPath = folder;
		return form;
	}

	// Chooses folder in the folder dialog, lets the form work through the list and returns its log.
	static string DownloadAll(string folder)
	{
		lock (requested)
		{
			requested.Clear();
		}
		MainForm form = FormFor(folder);
		string log = null;
		Run(form, delegate(Form box)
		{
			if (box != null)
			{
				// Every box is answered with OK, including the folder dialog and any per-file
				// message.
				box.DialogResult = DialogResult.OK;
			}
			else if (form.Controls["txtLog"].Text.EndsWith("Done!"))
			{
				log = form.Controls["txtLog"].Text;
				form.Close();
			}
		});
		return log;
	}

	[Fact]
	public void CancellingTheFolderDialogClosesTheWindow()
	{
		MainForm form = new MainForm();
		Run(form, delegate(Form box)
		{
			if (box != null)
			{
				// Cancelling the first box, the folder dialog, is expected to close and dispose
				// the form.
				box.DialogResult = DialogResult.Cancel;
			}
		});
		Assert.True(form.IsDisposed);
	}

	[Fact]
	public void DownloadsTheServedFilesIntoTheFolder()
	{
		string folder = NewFolder();
		string log = DownloadAll(folder);
		Assert.Equal(served["Help.cab"], File.ReadAllBytes(Path.Combine(folder, "Help.cab")));
		Assert.Equal(served["FP.cab"], File.ReadAllBytes(Path.Combine(folder, "FP.cab")));
		Assert.Contains("Downloading \"Help.cab\": 100%", log);
	}

	[Fact]
	public void SkipsAFileAlreadyInTheFolder()
	{
		string folder = NewFolder();
		File.WriteAllText(Path.Combine(folder, "Help.cab"), "mine");
		string log = DownloadAll(folder);
		Assert.Equal("mine", File.ReadAllText(Path.Combine(folder, "Help.cab")));
		// A skipped file must not even be requested from the server.
		Assert.DoesNotContain("Help.cab", requested);
		Assert.Contains("File \"Help.cab\" already exists, skipping", log);
	}

	[Fact]
	public void ReportsAFailedDownloadAndGoesOn()
	{
		string folder = NewFolder();
		string log = DownloadAll(folder);
		Assert.Contains("Downloading \"" + msi + "\": Error: ", log);
		Assert.False(File.Exists(Path.Combine(folder, msi)));
		Assert.True(File.Exists(Path.Combine(folder, "Help.cab")));
	}

	[Fact]
	public void AsksBeforeQuittingMidDownload()
	{
		// Holding the msi request keeps a download in progress; the finally block undoes this for
		// later tests.
		held = msi;
		release.Reset();
		try
		{
			string folder = NewFolder();
			MainForm form = FormFor(folder);
			List<DialogResult> answers = new List<DialogResult> { DialogResult.No, DialogResult.Yes };
			bool closing = false;
			bool openAfterNo = false;
			Run(form, delegate(Form box)
			{
				if (box != null && box.Text == "Quit")
				{
					box.DialogResult = answers[0];
					answers.RemoveAt(0);
					// Resetting closing makes the next tick try to close the form again, so the
					// second attempt meets the Yes answer.
					closing = false;
				}
				else if (box != null)
				{
					box.DialogResult = DialogResult.OK;
				}
				else if (!closing && form.Controls["txtLog"].Text.StartsWith("Downloading"))
				{
					// Records whether the form stayed open after the first No.
					openAfterNo = answers.Count == 1 && form.Visible;
					closing = true;
					// Queues Close on the message loop so that it runs after this Tick handler
					// returns.
					form.BeginInvoke(new MethodInvoker(form.Close));
				}
			});
			Assert.Empty(answers);
			Assert.True(openAfterNo);
			Assert.True(form.IsDisposed);
			Assert.False(File.Exists(Path.Combine(folder, msi)));
		}
		finally
		{
			held = null;
			release.Set();
		}
	}
}

}
