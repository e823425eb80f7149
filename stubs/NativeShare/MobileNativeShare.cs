// Stand-in for the native share plugin (a device service): records each share request and
// returns the name of the screenshot file it would have saved.
using System.Collections.Generic;

public static class MobileNativeShare
{
	public static readonly List<(int x, int y, int width, int height, string fileName, string message, string url)> Shares =
		new List<(int, int, int, int, string, string, string)>();

	public static string ShareScreenshot(int x, int y, int width, int height, string fileName, string message, string url)
	{
		Shares.Add((x, y, width, height, fileName, message, url));
		return fileName + ".png";
	}
}
