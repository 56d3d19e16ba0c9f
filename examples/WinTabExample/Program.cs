using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Library;

namespace Library.Example {

// Lists the tablets, then draws on one below a Clear and a Save button //
public class Program {

[STAThread]
public static int Main(string [] Args) {
	// Tablet index and PNG file, defaulting to 0 and drawing.png.
	int    device = Args.Length > 0 ? int.Parse(Args[0]) : 0;
	string file   = Args.Length > 1 ? Args[1] : "drawing.png";

	// List the tablets //
	WinTabCapture capture = new WinTabCapture();
	foreach (WinTabDevice wd in capture.TheList.List) {
		Console.WriteLine(wd.Name + ": " + wd.Surface.Width + " x " +
			wd.Surface.Height + ", " + wd.Pressure + " pressure levels");
	}

	// The window: two buttons above the drawing //
	Form form = new Form();
	form.Text = "WinTab capture";
	form.ClientSize = new Size(640, 480);
	Button clear = new Button();
	clear.Text = "Clear";
	clear.SetBounds(8, 8, 80, 28);
	clear.Click += delegate { capture.Clear(); };
	clear.Parent = form;
	Button save = new Button();
	save.Text = "Save";
	save.SetBounds(96, 8, 80, 28);
	save.Click += delegate { capture.Write(file, ImageFormat.Png); };
	save.Parent = form;
	form.FormClosed += delegate { capture.Close(); };

	// Open the tablet and draw until the window closes //
	try {
		// Below the buttons, which end at 36, with an 8 pixel margin: 624 = 640 - 16, 428 = 480 -
		// 44 - 8.
		capture.Open(device, form, new Rectangle(8, 44, 624, 428),
			0.5f, 3, Color.Navy, Color.White);
	} catch (Exception e) {
		Console.WriteLine(e.Message);
		// An open failure ends the program before the window is shown.
		return 1;
	}
	Application.Run(form);
	return 0;
}
}
}
