/*
 * Shows a dimmed, borderless, topmost overlay over the whole virtual screen, lets the user drag a
 * rectangle, and saves that screen region as a PNG to the first argument or "snap.png". The mouse
 * handlers share _start, _down and _sel: press records the start, move rebuilds the rectangle and
 * repaints, release captures and closes. Main turns the result into the process exit code.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

internal static class Program {
    [STAThread]
    static void Main(string[] args) {
        Application.EnableVisualStyles();
        var f = new SnipForm(args.Length > 0 ? args[0] : "snap.png");
        Application.Run(f);
        // Exit code 0 only when OnUp saved an image; Escape, right-click or a drag under 4 pixels
        // gives 2.
        Environment.Exit(f.Captured ? 0 : 2);
    }
}

/// <summary>Full-screen dim overlay; drag a rect, release to save it (Escape/right-click cancels).</summary>
sealed class SnipForm : Form {
    public bool Captured;
    readonly string _out;
    Point _start;
    // Set on the first press: (0,0), the overlay's top-left pixel, is a real start point.
    bool _down;
    Rectangle _sel;

    public SnipForm(string outPath) {
        _out = outPath;
        Bounds = SystemInformation.VirtualScreen;
        FormBorderStyle = FormBorderStyle.None;
        // Manual, or the system's default place wins over the Bounds set above.
        StartPosition = FormStartPosition.Manual;
        TopMost = true; BackColor = Color.Black; Opacity = 0.25;
        Cursor = Cursors.Cross; ShowInTaskbar = false; DoubleBuffered = true;
        KeyPreview = true;
        MouseDown += OnDown; MouseMove += OnMove; MouseUp += OnUp;
        KeyDown += (s, e) => { if (e.KeyCode == Keys.Escape) Close(); };
        Paint += OnPaint;
    }
    void OnDown(object s, MouseEventArgs e) {
        if (e.Button == MouseButtons.Right) { Close(); return; }
        _start = e.Location; _sel = new Rectangle(e.Location, Size.Empty); _down = true;
    }
    void OnMove(object s, MouseEventArgs e) {
        if (!_down) return;
        // Min/Max keep width and height positive when dragging up or left: start (100,80) and
        // mouse (40,120) give left 40, top 80, size 60x40.
        _sel = Rectangle.FromLTRB(Math.Min(_start.X, e.X), Math.Min(_start.Y, e.Y),
                                  Math.Max(_start.X, e.X), Math.Max(_start.Y, e.Y));
        Invalidate();
    }
    void OnUp(object s, MouseEventArgs e) {
        // A click without movement leaves _sel at 0x0, so it cancels here.
        if (_sel.Width < 4 || _sel.Height < 4) { Close(); return; }
        // Hide the dim overlay first so the crop is clean.
        Opacity = 0; Refresh();
        using (var bmp = new Bitmap(_sel.Width, _sel.Height)) {
            using (var g = Graphics.FromImage(bmp))
                g.CopyFromScreen(_sel.Left + Left, _sel.Top + Top, 0, 0, _sel.Size);
            bmp.Save(_out, ImageFormat.Png);
        }
        Captured = true; Close();
    }
    void OnPaint(object s, PaintEventArgs e) {
        if (_sel.IsEmpty) return;
        using (var pen = new Pen(Color.FromArgb(139, 92, 246), 2f))
        using (var fill = new SolidBrush(Color.FromArgb(40, 139, 92, 246))) {
            e.Graphics.DrawRectangle(pen, _sel);
            e.Graphics.FillRectangle(fill, _sel);
        }
    }
}
