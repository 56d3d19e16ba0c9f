/*
 * Holds one tablet's name, surface extent and pressure range; WinTabCapture sizes its frame and
 * bitmap from Surface, and ToString returns Name.
 */
using System.Drawing;

namespace Library {
public class WinTabDevice {

// Public data //

public string Name;
public Size   Surface;
public int    Pressure;

//********//
// Public //
//********//

// Constructors //

public WinTabDevice( string the_name,
int x_size, int y_size, int p_size
) {
	Name      = the_name;
	Surface   = new Size(x_size, y_size);
	Pressure  = p_size;
}
public WinTabDevice() {
	Name      = string.Empty;
	Surface   = Size.Empty;
	Pressure  = 0;
}

// Methods and properties //

public override string ToString() {
	return Name;
}
}
}
