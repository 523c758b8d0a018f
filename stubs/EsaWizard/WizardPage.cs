// Stand-in for the EsaWizard control library (an outside assembly, not part of this program):
// a plain replacement offering only what SetupDatabase uses. Not the vendor's code.
using System.Drawing;
using System.Windows.Forms;

namespace EsaWizard.Controls
{
    public enum WizardPageStyle { Standard, Welcome, Finish }

    /// <summary>
    /// A wizard page. It draws its own header inside its top 64 pixels (the designer places the page's controls below
    /// it): Standard = white band with Title, Description and the wizard's HeaderImage on the right;
    /// Welcome/Finish = the wizard's WelcomeImage on the left (164 pixels) with Title and Description beside it.
    /// </summary>
    public class WizardPage : Panel
    {
        public const int HeaderHeight = 64;
        public const int WelcomeImageWidth = 164;

        private string title = string.Empty;
        private string description = string.Empty;
        private WizardPageStyle style = WizardPageStyle.Standard;

        public WizardPage()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
        }

        public string Title { get { return title; } set { title = value ?? string.Empty; Invalidate(); } }
        public string Description { get { return description; } set { description = value ?? string.Empty; Invalidate(); } }
        public WizardPageStyle Style { get { return style; } set { style = value; Invalidate(); } }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            Wizard wizard = Parent as Wizard;
            using (Font titleFont = new Font(Font.FontFamily, style == WizardPageStyle.Standard ? 9f : 12f, FontStyle.Bold))
            {
                if (style == WizardPageStyle.Standard)
                {
                    Rectangle header = new Rectangle(0, 0, Width, HeaderHeight);
                    g.FillRectangle(SystemBrushes.Window, header);
                    ControlPaint.DrawBorder3D(g, 0, HeaderHeight - 2, Width, 2, Border3DStyle.Etched, Border3DSide.Top);
                    int textRight = Width - 8;
                    Image image = wizard != null ? wizard.HeaderImage : null;
                    if (image != null)
                    {
                        int h = System.Math.Min(image.Height, HeaderHeight - 8);
                        int w = image.Height > 0 ? image.Width * h / image.Height : image.Width;
                        g.DrawImage(image, new Rectangle(Width - w - 4, (HeaderHeight - 2 - h) / 2, w, h));
                        textRight = Width - w - 8;
                    }
                    g.DrawString(title, titleFont, SystemBrushes.WindowText, new RectangleF(16, 8, textRight - 16, 18));
                    g.DrawString(description, Font, SystemBrushes.WindowText, new RectangleF(32, 27, textRight - 32, HeaderHeight - 29));
                }
                else
                {
                    Rectangle side = new Rectangle(0, 0, WelcomeImageWidth, Height);
                    g.FillRectangle(SystemBrushes.Window, side);
                    Image image = wizard != null ? wizard.WelcomeImage : null;
                    if (image != null) g.DrawImage(image, side);
                    g.DrawString(title, titleFont, SystemBrushes.ControlText, new RectangleF(WelcomeImageWidth + 16, 16, Width - WelcomeImageWidth - 32, 48));
                    g.DrawString(description, Font, SystemBrushes.ControlText, new RectangleF(WelcomeImageWidth + 16, 72, Width - WelcomeImageWidth - 32, Height - 88));
                }
            }
        }
    }
}
