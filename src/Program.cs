using System;
using System.Drawing;
using System.Windows.Forms;

namespace LightboxDesktopClicker
{
    // Shows one numbered marker per screen point given on the command line and keeps them up
    // until the process is stopped.
    internal static class Program
    {
        [STAThread]
        internal static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: LightboxDesktopClicker.exe SIZE X,Y [X,Y ...]");
                return 1;
            }
            int markerSize = int.Parse(args[0]);
            for (int i = 1; i < args.Length; i++)
            {
                string[] point = args[i].Split(',');
                new MarkerForm(i, new Point(int.Parse(point[0]), int.Parse(point[1])), markerSize,
                    Color.Red, Color.Black).Show();
            }
            Application.Run();
            return 0;
        }
    }
}
