using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TALRONIX;
using Xunit;

/// <summary>
/// The TALRONIX controls, used as the updater's forms use them.
/// </summary>
public class TalronixTests
{
    private static Control Find(Control parent, string name)
    {
        return parent.Controls.Find(name, true)[0];
    }

    [Fact]
    public void MainFormIsShownAtItsPlaceWithItsTitleBar()
    {
        using (MainForm form = new MainForm { BorderWidth = 400, BorderHeight = 250, XLocation = 120, YLocation = 80, FormTitle = "下载更新", NeedMax = false, SizeAble = false })
        {
            form.Show();
            Application.DoEvents();
            Assert.Equal(new Rectangle(120, 80, 400, 250), form.Bounds);
            Assert.Equal(FormBorderStyle.None, form.FormBorderStyle);
            Control titleBar = Find(form, "panelt");
            Assert.Contains(titleBar.Controls.Cast<Control>(), c => c.Text == "下载更新");
            Assert.False(Find(form, "btnMax").Visible);
            Assert.True(Find(form, "panelm").Bottom <= Find(form, "panelb").Top);
            ((Button)Find(form, "btnClose")).PerformClick();
            Application.DoEvents();
            Assert.False(form.Visible);
        }
    }

    [Fact]
    public void ProgressBarFillsTheShareOfValueAndShowsIt()
    {
        using (ProgressBarEx bar = new ProgressBarEx
        {
            BackColor = Color.Transparent,
            BackgroundColor = Color.FromArgb(201, 201, 201),
            StartColor = Color.FromArgb(0, 211, 40),
            EndColor = Color.FromArgb(0, 211, 40),
            Radius = 5,
            ShowString = true,
            StringColor = Color.Black,
            Size = new Size(200, 24),
            Value = 25
        })
        using (Bitmap bitmap = new Bitmap(200, 24))
        {
            bar.DrawToBitmap(bitmap, new Rectangle(0, 0, 200, 24));
            Color done = bitmap.GetPixel(30, 15);
            Color rest = bitmap.GetPixel(70, 15);
            Assert.True(done.G > 150 && done.R < 100, "done part: " + done);
            Assert.True(rest.R > 150 && rest.R == rest.G, "rest: " + rest);
            Assert.Contains(Enumerable.Range(85, 30).SelectMany(x => Enumerable.Range(4, 16).Select(y => bitmap.GetPixel(x, y))), c => c.R < 80 && c.G < 80);
        }
    }

    [Theory]
    [InlineData(0)]
    [InlineData(5)]
    public void ToolTipDrawsBackgroundBorderAndTextInsideItsBounds(int radius)
    {
        Rectangle bounds = new Rectangle(10, 10, 140, 30);
        using (ToolTipEx tip = new ToolTipEx { BackColor = Color.LightYellow, ForeColor = Color.Blue, BorderColor = Color.Red, Radius = radius })
        using (Bitmap bitmap = new Bitmap(200, 80))
        using (Graphics g = Graphics.FromImage(bitmap))
        using (Button button = new Button())
        {
            g.Clear(Color.Black);
            DrawToolTipEventArgs e = new DrawToolTipEventArgs(g, button, button, bounds, "Hello tooltip text", tip.BackColor, tip.ForeColor, Control.DefaultFont);
            typeof(ToolTip).GetMethod("OnDraw", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tip, new object[] { e });

            Color[] outside = Enumerable.Range(0, 200).SelectMany(x => Enumerable.Range(0, 80).Select(y => new Point(x, y)))
                .Where(p => !bounds.Contains(p)).Select(p => bitmap.GetPixel(p.X, p.Y)).ToArray();
            Assert.All(outside, c => Assert.Equal(Color.Black.ToArgb(), c.ToArgb()));
            Assert.Equal(Color.LightYellow.ToArgb(), bitmap.GetPixel(bounds.Right - 12, bounds.Bottom - 10).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(bounds.Left, bounds.Top + 15).ToArgb());
            Assert.Contains(Enumerable.Range(bounds.Left, 30).SelectMany(x => Enumerable.Range(bounds.Top, 30).Select(y => bitmap.GetPixel(x, y))), c => c.B > 150 && c.R < 100);
            Assert.Contains(Enumerable.Range(bounds.Right - 30, 30).SelectMany(x => Enumerable.Range(bounds.Top, 30).Select(y => bitmap.GetPixel(x, y))), c => c.B > 150 && c.R < 100);
        }
    }

    [Fact]
    public void RoundRectKeepsItsBoundsAndCutsItsCorners()
    {
        using (GraphicsPath path = DrawHelper.DrawRoundRect(10, 20, 100, 50, 10))
        {
            Assert.Equal(new RectangleF(10, 20, 100, 50), path.GetBounds());
            Assert.True(path.IsVisible(60, 45));
            Assert.True(path.IsVisible(11, 45));
            Assert.False(path.IsVisible(11, 21));
            Assert.False(path.IsVisible(109, 69));
        }
    }
}
