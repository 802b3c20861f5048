/*
 * Runs MarkerForm and Program.Main inside the test process, checking where markers land, what they
 * paint and how their window handles messages. The start test runs a real message loop that a
 * timer ends, so it must leave Application.OpenForms empty for the other tests. The other tests
 * build forms directly and read non-public members by reflection.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace LightboxDesktopClicker
{
    // One class, so its tests run one after another: they share Application.OpenForms.
    public class MarkerFormTests
    {
        /// <summary>
        /// Selects non-public instance members, which covers the private number field and the
        /// protected WndProc and CreateParams.
        /// </summary>
        private const BindingFlags Hidden = BindingFlags.Instance | BindingFlags.NonPublic;

        [Fact]
        public void StartShowsOneCentredMarkerPerPoint()
        {
            // Fewer than two arguments prints the usage line and returns 1 before any form or
            // message loop exists.
            Assert.Equal(1, Program.Main(new string[0]));
            MarkerForm[] shown = null;
            // Main blocks in Application.Run, so this timer, ticking half a second in, snapshots
            // the open markers, closes them and ends the loop so Main can return 0.
            Timer timer = new Timer { Interval = 500 };
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                shown = Application.OpenForms.OfType<MarkerForm>().ToArray();
                Array.ForEach(shown, form => form.Close());
                Application.ExitThread();
            };
            timer.Start();
            Assert.Equal(0, Program.Main(new[] { "100", "150,150", "400,300" }));
            // Each form is offset by half its size: 150,150 with size 100 gives 100,100, and
            // 400,300 gives 350,250.
            Assert.Equal(new[] { new Point(100, 100), new Point(350, 250) }, shown.Select(form => form.Location));
            FieldInfo number = typeof(MarkerForm).GetField("number", Hidden);
            // Markers are numbered by argument position, starting at 1.
            Assert.Equal(new object[] { 1, 2 }, shown.Select(form => number.GetValue(form)));
        }

        [Fact]
        public void DrawsMarkerAndNumberInTheirColours()
        {
            // Every coordinate of the 100 by 100 bitmap, scanned once for each number.
            Point[] pixels = Enumerable.Range(0, 100 * 100).Select(i => new Point(i % 100, i / 100)).ToArray();
            foreach (int number in new[] { 7, 42, 888 })
            {
                using (MarkerForm form = new MarkerForm(number, Point.Empty, 100, Color.Blue, Color.Green))
                using (Bitmap bitmap = new Bitmap(100, 100))
                {
                    form.DrawToBitmap(bitmap, new Rectangle(0, 0, 100, 100));
                    Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(50, 6).ToArgb());
                    // A corner pixel outside the marker must be magenta.
                    Assert.Equal(Color.Magenta.ToArgb(), bitmap.GetPixel(2, 2).ToArgb());
                    Point[] numberPixels = pixels.Where(p => bitmap.GetPixel(p.X, p.Y).ToArgb() == Color.Green.ToArgb()).ToArray();
                    Assert.NotEmpty(numberPixels);
                    // The label box is 30..70; a number too big for it is clipped at its edge.
                    Assert.All(numberPixels, p => Assert.True(p.X > 30 && p.X < 69 && p.Y > 30 && p.Y < 69));
                    // The disc runs into the inner ring, whose outer edge is 24.8 from the centre: nothing see-through between.
                    Assert.DoesNotContain(pixels, p => Math.Pow(p.X - 50, 2) + Math.Pow(p.Y - 50, 2) < 24 * 24
                        && bitmap.GetPixel(p.X, p.Y).ToArgb() == Color.Magenta.ToArgb());
                }
            }
        }

        [Fact]
        public void CentresOnItsPointWhenBuiltAndShown()
        {
            using (MarkerForm form = new MarkerForm(1, new Point(300, 200), 100, Color.Red, Color.Black))
            {
                Assert.Equal(new Point(250, 150), form.Location);
                form.Size = new Size(60, 60);
                form.Show();
                Application.DoEvents();
                // Showing re-centres on the same point using the current size: 300 minus 30 and
                // 200 minus 30.
                Assert.Equal(new Point(270, 170), form.Location);
            }
        }

        [Fact]
        public void HitTestingPassesThroughAndOtherMessagesReachTheForm()
        {
            using (MarkerForm form = new MarkerForm(1, Point.Empty, 50, Color.Red, Color.Black))
            {
                MethodInfo wndProc = typeof(MarkerForm).GetMethod("WndProc", Hidden);
                object[] hitTest = { Message.Create(form.Handle, 0x0084, IntPtr.Zero, IntPtr.Zero) };
                // WndProc takes its Message by reference, so Invoke writes the changed struct back
                // into the array, which is why the result is read from hitTest[0].
                wndProc.Invoke(form, hitTest);
                // A result of -1 marks the point as transparent to hit-testing.
                Assert.Equal(new IntPtr(-1), ((Message)hitTest[0]).Result);
                bool closing = false;
                form.FormClosing += (sender, e) => closing = true;
                wndProc.Invoke(form, new object[] { Message.Create(form.Handle, 0x0010, IntPtr.Zero, IntPtr.Zero) }); // WM_CLOSE
                Assert.True(closing);
                CreateParams create = (CreateParams)typeof(MarkerForm).GetProperty("CreateParams", Hidden).GetValue(form);
                // Every bit of this mask must be set in the extended style; other bits may vary.
                Assert.Equal(0x080800A8, create.ExStyle & 0x080800A8);
            }
        }
    }
}
