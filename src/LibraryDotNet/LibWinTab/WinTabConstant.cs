/*
 * Holds the WinTab values that WinTabDeviceList and WinTabCapture pass to WinTab32 calls or test
 * against incoming messages and packets.
 */
namespace Library {
public class WinTabConstant {

public static int WTI_INTERFACE		= 1;
public static int IFC_NDEVICES		= 4;
public static int WTI_DEVICES		= 100;
public static int DVC_NAME			= 1;
public static int DVC_X				= 12;
public static int DVC_Y				= 13;
public static int DVC_NPRESSURE		= 15;
public static int WTI_DEFCONTEXT	= 3;
public static int CXO_MESSAGES		= 0x0004;
public static int PK_BUTTONS	 	= 0x0040;
public static int PK_X				= 0x0080;
public static int PK_Y				= 0x0100;
public static int PK_NORMAL_PRESSURE= 0x0400;
/// <summary>
/// Compared with the high 16 bits of a packet's button field; UP makes WinTabCapture forget the
/// last pen point.
/// </summary>
public static int TBN_UP			= 1;
public static int TBN_DOWN			= 2;
public static int WT_PACKET			= 0x7FF0;
}
}
