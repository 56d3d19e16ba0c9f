using System.Drawing;
using System.Drawing.Imaging;

namespace Library {

public class Picture {

//********//
// Public //
//********//

// Save a copy of the image, so that an image still tied to //
// a file or stream, even to the file replaced, can be saved //
public static void SafeSave(Image TheImage, string FName, ImageFormat FForm) {
	// A Bitmap loaded from a file keeps it locked; this copy does not.
	Bitmap copy = new Bitmap(TheImage);
	copy.Save(FName, FForm);
	copy.Dispose();
}
}
}
