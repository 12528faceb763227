/*
 * Starts the application by running MainForm on a message loop with visual styles enabled.
 */
using System;
using System.Windows.Forms;

namespace DownloadCE6R3
{
static class Program
{
	[STAThread]
	static void Main()
	{
		Application.EnableVisualStyles();
		Application.Run(new MainForm());
	}
}

}
