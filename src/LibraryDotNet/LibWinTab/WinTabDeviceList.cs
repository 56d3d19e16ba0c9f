/*
 * Enumerates WinTab devices once, at construction: WTInfo gives the device count, then each
 * device's name and X, Y and pressure ranges, each stored as last minus first. Entries keep device
 * order, so a List index is the device number WinTabCapture.Open checks and writes into its
 * context.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;

namespace Library {

public class WinTabDeviceList {

// Public data //

public ArrayList List;

// WinTab API services //

[DllImport("WinTab32.dll")]
static extern Int32 WTInfo(
int     wCategory,
int     nIndex,
byte [] lpOutput
);

//********//
// Public //
//********//

public WinTabDeviceList() {
	List = new ArrayList();

	// Read the number of devices //

	byte [] B = new byte[4];
	WTInfo(
		WinTabConstant.WTI_INTERFACE,
		WinTabConstant.IFC_NDEVICES, B
	);
	// If WTInfo writes nothing, B stays zeroed, count is 0 and the list stays empty.
	int count = BitConverter.ToInt32(B, 0);

	// Read device parameters //

	for (int k = 0; k < count; k++) {

		// Read the device name //

		B = new byte[256];
		WTInfo(
			WinTabConstant.WTI_DEVICES + k,
			WinTabConstant.DVC_NAME, B
		);
		int j;
		// The name ends at the first zero byte; with none, all 256 bytes are decoded.
		for (j = 0; j < 256; j++) {
			if (B[j] == 0) break;
		}
		UTF8Encoding Coder = new UTF8Encoding();
		string the_name = Coder.GetString(B, 0, j);

		// Read X parameters //

		B = new byte[16];
		WTInfo(
			WinTabConstant.WTI_DEVICES + k,
			WinTabConstant.DVC_X, B
		);
		int k_first = BitConverter.ToInt32(B, 0);
		int k_last  = BitConverter.ToInt32(B, 4);
		// A range with first 0 and last 15200 gives an extent of 15200.
		int x_size = k_last - k_first;

		// Read Y parameters //

		WTInfo(
			WinTabConstant.WTI_DEVICES + k,
			WinTabConstant.DVC_Y, B
		);
		k_first = BitConverter.ToInt32(B, 0);
		k_last  = BitConverter.ToInt32(B, 4);
		int y_size = k_last - k_first;

		// Read pressure parameters //

		WTInfo(
			WinTabConstant.WTI_DEVICES + k,
			WinTabConstant.DVC_NPRESSURE, B
		);
		k_first = BitConverter.ToInt32(B, 0);
		k_last  = BitConverter.ToInt32(B, 4);
		int p_size = k_last - k_first;

		// Add the found device //

		List.Add(new WinTabDevice(the_name, x_size, y_size, p_size));
	}
}
}
}
