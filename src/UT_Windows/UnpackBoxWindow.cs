namespace UT_Windows
{
	// The unpack-box window named by UnpackBoxModule's attribute.
	public class UnpackBoxWindow
	{
	}
}
