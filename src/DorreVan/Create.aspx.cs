/*
 * Renders an 80 by 20 pixel bitmap showing a short random code, sends it as the page response and
 * stores the same code in session state. Page_Load paints a random gradient, speckle dots and two
 * curves, then asks GenerateText for four characters, saves them in Session and draws each
 * character rotated and sheared in its own slot. The session key, font name, content type and
 * character set all come from GetResourceString by numeric id. A static constructor runs the
 * license check before the type is first used.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography;
using System.Web.UI;

namespace DorreVan
{
    [LicenseProvider(typeof(global::Licensing3.StaffLicenseProvider))]
    public class Create : Page
    {
        static Create()
        {
            // Runs once per application domain; if validation fails, LicenseManager.Validate
            // throws, and the failed type initializer leaves the page class unusable.
            LicenseManager.Validate(typeof(Create));
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Bitmap image = new Bitmap(80, 20);
            Graphics graphics = Graphics.FromImage(image);
            Rectangle bounds = new Rectangle(0, 0, image.Width, image.Height);
            Random random = new Random();
            LinearGradientBrush background = new LinearGradientBrush(bounds,
                Color.FromArgb(random.Next(150, 256), 255, 255),
                Color.FromArgb(255, random.Next(150, 256), 255),
                (float)random.Next(91));
            graphics.FillRectangle(background, bounds);
            background.Dispose();

            // Draws one speck per ten pixels, so 80 * 20 / 10 = 160 tiny rectangles, each at a
            // random position with its own pale random colour.
            for (int dot = 0; dot < image.Width * image.Height / 10; dot++)
            {
                Pen dotPen = new Pen(Color.FromArgb(random.Next(150, 256), random.Next(150, 256), 255), 0f);
                int x = random.Next(0, image.Width);
                int y = random.Next(0, image.Height);
                graphics.DrawRectangle(dotPen, x, y, 1, 1);
                dotPen.Dispose();
            }

            // Each of the two gray Bézier curves runs from the left edge to the right edge,
            // starting and ending at random heights.
            for (int line = 0; line < 2; line++)
            {
                Pen linePen = new Pen(Color.Gray, 1f);
                Point start = new Point(0, random.Next(image.Height));
                Point control1 = new Point(random.Next(image.Width), random.Next(image.Height));
                Point control2 = new Point(random.Next(image.Width), random.Next(image.Height));
                Point end = new Point(image.Width, random.Next(image.Height));
                graphics.DrawBezier(linePen, start, control1, control2, end);
                linePen.Dispose();
            }

            string code = GenerateText(4);
            // The code is stored before drawing, so the session holds exactly the string rendered
            // below.
            Session[GetResourceString(4348)] = code;

            for (int index = 0; index < code.Length; index++)
            {
                string character = code.Substring(index, 1);
                Font font = new Font(GetResourceString(4372), (float)random.Next(12, 20));
                LinearGradientBrush textBrush = new LinearGradientBrush(bounds,
                    Color.FromArgb(random.Next(0, 256), 0, 0),
                    Color.FromArgb(0, 0, random.Next(0, 256)),
                    (float)random.Next(91));
                // Splits the width into equal slots and centres each character in its own slot;
                // with four characters each slot is 20 pixels wide, so index 1 centres at 20 * 1.5
                // = 30.
                float centerX = (float)image.Width / (float)code.Length * (index + 0.5f);
                float centerY = image.Height / 2f;
                SizeF size = graphics.MeasureString(character, font);
                Matrix transform = new Matrix();
                // Random.Next excludes its upper bound, so angles run from -15 to 14 degrees and
                // the shear factor from -0.30 to 0.27.
                transform.RotateAt(random.Next(-15, 15), new PointF(centerX, centerY));
                transform.Shear(random.Next(-10, 10) * 0.03f, 0f);
                // Assigning a new matrix replaces the previous character's transform instead of
                // compounding it.
                graphics.Transform = transform;
                graphics.DrawString(character, font, textBrush, new PointF(centerX - size.Width / 2f, centerY - size.Height / 2f));
                font.Dispose();
                textBrush.Dispose();
                transform.Dispose();
            }

            // Disposing the Graphics object first ensures all drawing is finished on the bitmap
            // before it is saved.
            graphics.Dispose();
            MemoryStream stream = new MemoryStream();
            image.Save(stream, ImageFormat.Bmp);
            image.Dispose();
            Response.ContentType = GetResourceString(4388);
            Response.BinaryWrite(stream.ToArray());
        }

        private static string GenerateText(int length)
        {
            string text = "";
            string characters = GetResourceString(4410);
            using (RNGCryptoServiceProvider generator = new RNGCryptoServiceProvider())
            {
                byte[] buffer = new byte[4];
                for (int i = 0; i < length; i++)
                {
                    generator.GetBytes(buffer);
                    // Modulo maps a random 32-bit value onto an index into the character set; with
                    // a 10-character set, a value of 1234567 gives position 7. An empty set makes
                    // the modulo divide by zero and throw.
                    int position = (int)(BitConverter.ToUInt32(buffer, 0) % (uint)characters.Length);
                    text = text + characters.Substring(position, 1);
                }
            }
            return text;
        }

        private static string GetResourceString(int id)
        {
            return (string)global::ResourceStrings.StringTable.GetString(id);
        }
    }
}
