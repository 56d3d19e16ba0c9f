using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Library;
using Xunit;

namespace Library.Tests {

public class WinTabCaptureTests: IDisposable {

	// Two tablets, and a stroke: a line with pressure along y = 10, //
	// a move without pressure, a move with pressure after the pen up //
	// and a last line with pressure along x = 10 //
	const string STROKE =
		"tablet 100 100 255 Square Pad\n" +
		"tablet 200 100 1023 Wide Tablet\n" +
		"pen 2 10 10 0\npen 0 90 10 200\npen 0 90 50 0\n" +
		"pen 1 90 50 0\npen 0 10 50 200\npen 0 10 90 200\n";

	private Form   form      = new Form();
	private string stub_file = Path.GetTempFileName();

	public void Dispose() {
		form.Dispose();
		// Does not throw when ListsTheTablets has already deleted the file.
		File.Delete(stub_file);
	}

	// Point the stand-in at the tablets and the stroke //
	private WinTabCapture NewCapture() {
		File.WriteAllText(stub_file, STROKE);
		// Set before the capture is built, since building it lists the tablets.
		Environment.SetEnvironmentVariable("WINTAB_STUB", stub_file);
		form.Show();
		return new WinTabCapture();
	}

	// Open a tablet at scale 1 and pump messages until the last line is drawn //
	private void Draw(WinTabCapture Capture, int Device) {
		Capture.Open(Device, form, new Rectangle(0, 0, 200, 100), 1, 3, Color.Red, Color.White);
		DateTime end = DateTime.Now.AddSeconds(10);
		// Row 30 is on the last line (tablet x = 10, y = 70), so it turns red only after every
		// event; the ten seconds keep a failure from hanging.
		while (!IsPen(Capture.TheBitmap, 10, 30) && DateTime.Now < end) {
			Application.DoEvents();
		}
	}

	private static bool IsPen(Bitmap B, int X, int Y) {
		// Compare ARGB values, since Color equality also compares names.
		return B.GetPixel(X, Y).ToArgb() == Color.Red.ToArgb();
	}

	private static bool AllPaper(Bitmap B) {
		for (int x = 0; x < B.Width; x++) {
			for (int y = 0; y < B.Height; y++) {
				if (B.GetPixel(x, y).ToArgb() != Color.White.ToArgb()) return false;
			}
		}
		return true;
	}

	[Fact]
	public void ListsTheTablets() {
		ArrayList list = NewCapture().TheList.List;
		Assert.Equal(2, list.Count);
		Assert.Equal("Square Pad", list[0].ToString());
		WinTabDevice wide = (WinTabDevice) list[1];
		Assert.Equal("Wide Tablet", wide.Name);
		Assert.Equal(new Size(200, 100), wide.Surface);
		Assert.Equal(1023, wide.Pressure);

		// No file: no tablets //
		File.Delete(stub_file);
		// The variable still names the deleted file.
		Assert.Empty(new WinTabDeviceList().List);
	}

	[Fact]
	public void OpensFittedToTheFrame() {
		// A wide tablet in a square frame: full width, centred height //
		WinTabCapture capture = NewCapture();
		capture.Open(1, form, new Rectangle(10, 20, 100, 100), 2, 3, Color.Red, Color.White);
		// Width 200 fits into 100, so height 100 becomes 50, centred at 20 + 25 = 45; the bitmap
		// is the tablet surface times the scale, 400 x 200.
		Assert.Equal(new Rectangle(10, 45, 100, 50), capture.Bounds);
		Assert.Equal(new Size(400, 200), capture.TheBitmap.Size);
		Assert.True(AllPaper(capture.TheBitmap));

		// A square tablet in a wide frame: full height, centred width //
		capture = NewCapture();
		capture.Open(0, form, new Rectangle(0, 0, 300, 100), 1, 3, Color.Red, Color.White);
		Assert.Equal(new Rectangle(100, 0, 100, 100), capture.Bounds);

		Exception e = Assert.Throws<Exception>(() =>
			capture.Open(2, form, new Rectangle(0, 0, 300, 100), 1, 3, Color.Red, Color.White)
		);
		Assert.Contains("Invalid device number", e.Message);
	}

	[Fact]
	public void DrawsWhileThereIsPressure() {
		WinTabCapture capture = NewCapture();
		Draw(capture, 0);
		// Rows run opposite to tablet y: the line along y = 10 is row 90.
		Assert.True(IsPen(capture.TheBitmap, 50, 90));		// line with pressure
		Assert.False(IsPen(capture.TheBitmap, 90, 70));		// move without pressure
		Assert.False(IsPen(capture.TheBitmap, 50, 50));		// move after the pen up

		// The control shows the paper //
		Bitmap shown = new Bitmap(100, 100);
		// The square tablet fits the 200 x 100 frame at 100 x 100, so the control shows the bitmap
		// pixel for pixel.
		capture.DrawToBitmap(shown, new Rectangle(0, 0, 100, 100));
		Assert.True(IsPen(shown, 50, 90));
	}

	[Fact]
	public void ClearsTheDrawing() {
		WinTabCapture capture = NewCapture();
		Draw(capture, 0);
		capture.Clear();
		Assert.True(AllPaper(capture.TheBitmap));
	}

	[Fact]
	public void WritesTheDrawing() {
		WinTabCapture capture = NewCapture();
		Draw(capture, 0);
		string file = Path.GetTempFileName();
		capture.Write(file, ImageFormat.Png);
		using (Bitmap written = new Bitmap(file)) {
			Assert.Equal(ImageFormat.Png, written.RawFormat);
			Assert.True(IsPen(written, 50, 90));
		}
		File.Delete(file);
	}

	[Fact]
	public void Closes() {
		WinTabCapture capture = NewCapture();
		Draw(capture, 0);
		capture.Close();
		Assert.Null(capture.TheBitmap);
		Assert.False(capture.Visible);
	}

	[Fact]
	public void OpensAgainOnAnotherTablet() {
		WinTabCapture capture = NewCapture();
		Draw(capture, 0);
		Draw(capture, 1);
		Assert.Equal(new Size(200, 100), capture.TheBitmap.Size);
		Assert.True(IsPen(capture.TheBitmap, 50, 90));
	}
}
}
