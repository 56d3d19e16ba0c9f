using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace Library {

/// <summary>
/// Control that captures tablet pen strokes into a bitmap; WT_PACKET messages for its window are
/// handled in WndProc.
/// </summary>
public class WinTabCapture: Control {

	// Device list //
	private WinTabDeviceList the_list;

	// Parameters of the current device //
	private int dx;
	private int dy;
	private int dp;

	// Position of the pen //
	private int px;
	private int py;

	// Colored bitmap of the paper //
	private Bitmap b_paper;

	// Pen size and color //
	private int   p_size;
	private Color c_pen;
	private Color c_paper;

	// Completion status //
	private bool state;

	// WinTab context handle //
	private int h_context;

	// WinTab API services //

	[DllImport("WinTab32.dll")]
	static extern Int32 WTInfo(
		int     wCategory,
		int     nIndex,
		byte [] lpOutput
	);
	[DllImport("WinTab32.dll")]
	static extern Int32 WTOpen(
		Int32   hWnd,
		byte [] lpLogCtx,
		bool    fEnable
	);
	[DllImport("WinTab32.dll")]
	static extern bool WTEnable(
		Int32   hCtx,
		bool    fEnable
	);
	[DllImport("WinTab32.dll")]
	static extern bool WTClose(Int32 hCtx);
	[DllImport("WinTab32.dll")]
	static extern bool WTPacket(
		Int32   hCtx,
		Int32   wSerial,
		byte [] lpPkt
	);

//********//
// Public //
//********//

public WinTabCapture() {
	// Create and read the device list //
	the_list = new WinTabDeviceList();

	// Initialize current device parameters //
	dx = 0;
	dy = 0;
	dp = 0;

	// Configure the control //
	TabStop = false;
	Paint += new PaintEventHandler(Capture_Paint);

	// Initialize all other fields //
	b_paper = null;
	p_size  = 1;
	c_pen   = Color.Black;
	c_paper = Color.White;
	state   = false;
	h_context = 0;
}

// Get device list //
public WinTabDeviceList TheList { get { return the_list; } }

// Get paper image //
public Bitmap TheBitmap { get { return b_paper; } }

// Open a device and start drawing //
public void Open(int Device, Control Parent,
Rectangle Frame, float Scale, int PSize, Color CPen, Color CPaper
) {
	// Release resources of the previous session //
	Close();

	// Validate device index //
	if (Device < 0 || Device > the_list.List.Count - 1) {
		throw new Exception("Library.WinTabCapture.Open - " +
			"Invalid device number"
		);
	}

	// Get device parameters //
	WinTabDevice wd = (WinTabDevice) the_list.List[Device];
	dx = wd.Surface.Width;
	dy = wd.Surface.Height;
	dp = wd.Pressure;

	// Re-fit the rectangle to original resolution //
	float x_frame = (float) Frame.Width / Frame.Height;
	float x_final = (float) dx / dy;
	int w, h;
	if (x_final > x_frame) {
		w = Frame.Width;
		h = (int) (Frame.Width / x_final);
	} else {
		w = (int) (Frame.Height * x_final);
		h = Frame.Height;
	}
	int x = Frame.Left + (Frame.Width - w) / 2;
	int y = Frame.Top  + (Frame.Height - h) / 2;

	// Install the control //
	this.Parent = Parent;
	SetBounds(x, y, w, h);

	// Create bitmap //
	int BW = (int) (dx * Scale);
	int BH = (int) (dy * Scale);
	b_paper = new Bitmap(BW, BH);

	// Initialize all other fields //
	p_size  = PSize;
	c_pen   = CPen;
	c_paper = CPaper;

	// Clear needs b_paper and c_paper, so it must follow their assignment.
	Clear();			// Clear the paper
	Visible = true;		// Show the control
	// Set before WTOpen so that the failure path's Close disposes the bitmap and hides the
	// control.
	state   = true;		// Mark activity

	// -1 means there is no previous point, so the next packet starts a stroke instead of joining
	// one.
	px = -1;			// Pen is out
	py = -1;

	// Open the device context and start processing //

	int k;
	byte [] G;

	// Fill the context description block //
	byte [] B = new byte[172];
	// Start from the default context so every field not overwritten below keeps the driver's
	// value.
	WTInfo(WinTabConstant.WTI_DEFCONTEXT, 0, B);

	// Fill the context name //
	UTF8Encoding Coder = new UTF8Encoding();
	byte [] the_name = Coder.GetBytes("Library.WinTabCapture");
	// The name fills the first 40 bytes, zero padded; bytes past 40 would be dropped.
	for (k = 0; k < 40; k++) {
		if (k < the_name.Length)
			B[k] = the_name[k];
		else
			B[k] = 0;
	}

	// Select messaged to receive //
	int mask = BitConverter.ToInt32(B, 40) | WinTabConstant.CXO_MESSAGES;
	G = BitConverter.GetBytes(mask);
	B[40] = G[0]; B[41] = G[1]; B[42] = G[2]; B[43] = G[3];

	// Select the device //
	G = BitConverter.GetBytes(Device);
	B[56] = G[0]; B[57] = G[1]; B[58] = G[2]; B[59] = G[3];

	// Set the pentablet reporting mode //
	mask = WinTabConstant.PK_BUTTONS |
		WinTabConstant.PK_X | WinTabConstant.PK_Y |
		WinTabConstant.PK_NORMAL_PRESSURE;
	G = BitConverter.GetBytes(mask);
	B[64] = G[0]; B[65] = G[1]; B[66] = G[2]; B[67] = G[3];

	// Select what data to pass to app thru the mapping function //
	// Native x-y from PACKET //
	mask = WinTabConstant.PK_BUTTONS;
	G = BitConverter.GetBytes(mask);
	B[68] = G[0]; B[69] = G[1]; B[70] = G[2]; B[71] = G[3];
	B[72] = B[64];
	B[73] = B[65];
	B[74] = B[66];
	B[75] = B[67];
	// DisplayX-Y = raw X-Y from Packet //
	B[80] = B[76];
	B[81] = B[77];
	B[82] = B[78];
	B[83] = B[79];

	// The destination origin is in (0, 0) //
	G = BitConverter.GetBytes(0);
	B[108] = G[0]; B[109] = G[1]; B[110] = G[2]; B[111] = G[3];
	G = BitConverter.GetBytes(0);
	B[112] = G[0]; B[113] = G[1]; B[114] = G[2]; B[115] = G[3];

	// Size of destination in the real units //
	G = BitConverter.GetBytes(dx);
	B[120] = G[0]; B[121] = G[1]; B[122] = G[2]; B[123] = G[3];
	G = BitConverter.GetBytes(dy);
	B[124] = G[0]; B[125] = G[1]; B[126] = G[2]; B[127] = G[3];

	// Open the context and start accepting messages //
	h_context = WTOpen(Handle.ToInt32(), B, true);
	if (h_context == 0) {
		Close();
		throw new Exception("Library.WinTabCapture.Open - " +
			"Cannot open device."
		);
	}
}

// Clear the drawing //
public void Clear() {
	Graphics X = Graphics.FromImage(b_paper);
	X.FillRectangle(new SolidBrush(c_paper), 0, 0,
		b_paper.Width, b_paper.Height);
	X.Dispose();
	// Update repaints at once instead of waiting for the message loop.
	Invalidate();
	Update();
}

// Write the drawing to a file //
public void Write(string FName, ImageFormat FForm) {
	Picture.SafeSave(b_paper, FName, FForm);
}

// Stop drawing and release resources //
public void Close() {
	// Each part is released only if still held, so Close can run repeatedly, and Open calls it
	// first.
	if (h_context != 0) {
		WTEnable(h_context, false);
		WTClose(h_context);
		h_context = 0;
	}
	if (state) {
		state   = false;
		Visible = false;
		b_paper.Dispose();
		b_paper = null;
	}
}
//-----------//
// Protected //
//-----------//

protected override void WndProc(ref Message m) {
	if (m.Msg == WinTabConstant.WT_PACKET) {

		// WinTab packet received //

		byte [] B = new byte[16];
		// LParam carries the context handle and WParam the packet serial.
		if (WTPacket(m.LParam.ToInt32(), m.WParam.ToInt32(), B)) {

			// Decode the packet //
			int buttons = BitConverter.ToInt32(B, 0);
			// The high word holds the button event compared with TBN_UP and TBN_DOWN.
			buttons >>= 16;
			int x = BitConverter.ToInt32(B, 4);
			int y = BitConverter.ToInt32(B, 8);
			int p = BitConverter.ToInt32(B, 12);

			// Convert x, y coordinates in their new context //
			int t_x = x * b_paper.Width / dx;
			int t_y = y * b_paper.Height / dy;

			// A press only sets the start point; zero pressure moves it without drawing.
			if (buttons != WinTabConstant.TBN_DOWN) {

				// Draw a line to the destination point //
				if (px != -1 || py != -1) {
					if (p != 0) {
						Graphics G = Graphics.FromImage(b_paper);
						G.SmoothingMode = 
							SmoothingMode.AntiAlias;
						// Subtracting from Height flips the vertical axis of the tablet
						// coordinates.
						G.DrawLine(
							new Pen(c_pen, p_size),
							px, b_paper.Height-py,
							t_x, b_paper.Height-t_y
						);
						G.Dispose();
						Invalidate();
					}
				}
			}
			// Release ends the stroke so the next press does not join it.
			if (buttons == WinTabConstant.TBN_UP) {
				px = -1;
				py = -1;
			} else {
				px = t_x;
				py = t_y;
			}
		}
	} else {
		base.WndProc(ref m);
	}
}
/// <summary>
/// Left empty because Paint covers the whole client area with the bitmap, so erasing first would
/// only flicker.
/// </summary>
protected override void OnPaintBackground(PaintEventArgs pevent) {
}

//--------//
// Events //
//--------//

void Capture_Paint(object sender, PaintEventArgs e) {
	if (b_paper != null) {
		e.Graphics.DrawImage(b_paper, 0, 0, Width, Height);
	}
}
}// WinTabCapture class
}// Library namespace
