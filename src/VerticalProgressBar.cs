/*
 * Draws a progress bar as a vertical gauge. A filled column rises from the bottom in proportion to
 * Value over Maximum, under a gray outline that starts below a 16-pixel top band. An optional
 * image sits in that band, and the value is drawn as text.
 */
using System.Windows.Forms;
using System.Drawing;
using System;

public class VerticalProgressBar : System.Windows.Forms.ProgressBar
{
    private Image dutImg;

    public Image DUTImg
    {
        get { return dutImg; }
        set { dutImg = value; }
    }
    protected override CreateParams CreateParams
    {
        get
        {
            CreateParams cp = base.CreateParams;
            // 0x04 is the native vertical progress bar style.
            cp.Style |= 0x04;
            return cp;
        }
    }
    public VerticalProgressBar() : base()
    {
        // UserPaint hands all drawing to OnPaint.
        this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
        this.ResizeRedraw = true;
        this.DoubleBuffered = true;
    }

    protected override void OnResize(EventArgs e)
    {
        Invalidate();
    }
    protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
    {

        Rectangle rec = this.ClientRectangle;


        int topOffset = 16;

        // Scales the area below the top band: height 216, Value 50 and Maximum 100 give 100
        // pixels, while Maximum 0 gives no fill.
        rec.Height = this.Maximum != 0 ? (int)((rec.Height - topOffset) * ((double)this.Value / Maximum)) : 0;
        rec.Width = rec.Width - 2;

        SolidBrush brush = new SolidBrush(Color.FromArgb(250, 221, 239, 135));
        Pen pen = new Pen(Brushes.Gray, 2);
        e.Graphics.FillRectangle(brush, 1, this.ClientRectangle.Height - rec.Height + 1, rec.Width, rec.Height - 2);

        e.Graphics.DrawLine(pen, 1, topOffset, 1, this.ClientRectangle.Height);
        e.Graphics.DrawLine(pen, this.ClientRectangle.Width - 1, topOffset, this.ClientRectangle.Width - 1, this.ClientRectangle.Height);
        e.Graphics.DrawLine(pen, 0, topOffset, this.ClientRectangle.Width, topOffset);

        if (dutImg != null)
            e.Graphics.DrawImage(dutImg, 45, 0, dutImg.Width, dutImg.Height);
            
        e.Graphics.DrawLine(pen, 0, this.ClientRectangle.Height - 1, this.ClientRectangle.Width - 1, this.ClientRectangle.Height - 1);

        Font fnt = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular);

        // The label sits just inside the top of the fill, but drops to 15 pixels above the bottom
        // when the fill is shorter than 15.
        int textY = rec.Height < 15 ? this.ClientRectangle.Height - 15 : this.ClientRectangle.Height - rec.Height + 2;
        e.Graphics.DrawString(this.Value + " л "
                             , fnt
                             , Brushes.Black
                             , 3
                             , textY);

        // Pen, brush and font are created on every paint, so each is released here.
        fnt.Dispose();
        pen.Dispose();
        brush.Dispose();
    }

}
