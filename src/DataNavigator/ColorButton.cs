/*
 * Draws a custom push button with a fill, an outline, text and an optional image on the left, in
 * one of two colour sets chosen by whether the mouse is pressed. Paint requests go through
 * OnPaint, which renders DrawButton into an off-screen bitmap sized to the control and then copies
 * that bitmap to the screen. Mouse down and up instead switch the state and draw straight onto a
 * Graphics from CreateGraphics. Most property setters store the value and call Invalidate so the
 * next paint picks it up. The two down-colour setters do not invalidate, so new down colours
 * appear at the next press.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace DataNavigator
{
    class ColorButton : Control
    {
        /// <summary>
        /// Selects the outline that DrawButton fills and strokes. The default is Rectangle.
        /// </summary>
        public enum Shape
        {
            Ellipse,
            Rectangle
        }

        /// <summary>
        /// Up draws with BackColor and ForeColor. Down draws with the down colours and turns on the
        /// optional one-pixel text and image shifts.
        /// </summary>
        private enum State
        {
            Up,
            Down
        }
        // default colors
        Color m_BackDownColor = Color.Black;
        Color m_ForeDownColor = Color.Gray;
        Color m_BackColor = Color.Gray;
        Color m_ForeColor = Color.Black;

        State m_State = State.Up;
        Shape m_Shape = Shape.Rectangle;

        /// <summary>
        /// Pixels from the left edge to the image. When an image is set, the text starts after the
        /// image width plus this margin plus m_TextGraphicSpace.
        /// </summary>
        int m_ImageLeftMargin = 3;
        int m_TextGraphicSpace = 3;
        bool m_ImageShift = false;
        bool m_TextShift = false;
        bool m_Transparent = false;

        /// <summary>
        /// Created at the start of each DrawButton call and disposed at its end, so they hold live
        /// objects only during a draw.
        /// </summary>
        Pen pen;
        SolidBrush brush;
        SolidBrush textBrush;
        /// <summary>
        /// Off-screen buffer and its Graphics, reused across paints until the control size changes;
        /// CreateMemoryBitmap keeps the two in step.
        /// </summary>
        Image m_bmp;

        Bitmap m_Image = null;
        Graphics m_graphics;

        public bool TextShift
        {
            get
            {
                return m_TextShift;
            }
            set
            {
                m_TextShift = value;
                Invalidate();
            }
        }

        public bool ImageShift
        {
            get
            {
                return m_ImageShift;
            }
            set
            {
                m_ImageShift = value;
                Invalidate();
            }
        }

        public bool ImageTransparency
        {
            get
            {
                return m_Transparent;
            }
            set
            {
                m_Transparent = value;
                Invalidate();
            }
        }

        public int TextGraphicSpace
        {
            get
            {
                return m_TextGraphicSpace;
            }
            set
            {
                m_TextGraphicSpace = value;
                Invalidate();
            }
        }

        public int ImageMargin
        {
            get
            {
                return m_ImageLeftMargin;
            }
            set
            {
                m_ImageLeftMargin = value;
                Invalidate();
            }
        }

        public Bitmap Image
        {
            get
            {
                return m_Image;
            }
            set
            {
                m_Image = value;
                Invalidate();
            }
        }

        public Shape ButtonShape
        {
            get
            {
                return m_Shape;
            }
            set
            {
                m_Shape = value;
                Invalidate();
            }
        }

        /// <summary>
        /// The value is kept in a private field as well as on the base control, so DrawButton reads
        /// m_BackColor while the base control still sees the change.
        /// </summary>
        public override Color BackColor
        {
            get
            {
                return m_BackColor;
            }
            set
            {
                m_BackColor = value;
                base.BackColor = value;
                Invalidate();
            }
        }

        public override Color ForeColor
        {
            get
            {
                return m_ForeColor;
            }
            set
            {
                m_ForeColor = value;
                base.ForeColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// No Invalidate here: the new colour is used the next time the button is drawn in the Down
        /// state.
        /// </summary>
        public Color BackDownColor
        {
            get
            {
                return m_BackDownColor;
            }
            set
            {
                m_BackDownColor = value;
            }
        }

        public Color ForeDownColor
        {
            get
            {
                return m_ForeDownColor;
            }
            set
            {
                m_ForeDownColor = value;
            }
        }

        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text=value;
                Invalidate();
            }
        }

        // Draw the button
        private void DrawButton(Graphics g)
        {
            // The pen and brushes are created again on each draw and disposed after it. The state
            // picks between the up and down colour sets.
            if (m_State == State.Up)
            {
                brush = new SolidBrush(m_BackColor);
                textBrush = new SolidBrush(m_ForeColor);
                pen = new Pen(m_ForeColor);
            }
            else
            {
                brush = new SolidBrush(m_BackDownColor);
                textBrush = new SolidBrush(m_ForeDownColor);
                pen = new Pen(m_ForeDownColor);
            }

            // The ellipse bounds are one pixel smaller so its outline stays inside the control.
            // The rectangle is filled at full size and outlined one pixel in.
            if (m_Shape == Shape.Ellipse)
            {
                g.FillEllipse(brush, 0, 0, Width-1, Height-1);
                g.DrawEllipse(pen, 0, 0, Width-1, Height-1);
            }
            if (m_Shape == Shape.Rectangle)
            {
                g.FillRectangle(brush,0,0,Width,Height);
                g.DrawRectangle(pen, 0, 0, Width-1, Height-1);
            }

            SizeF sz = g.MeasureString(Text, Font);

            // Making space for the image
            float x = 0;
            // With no image the text is centred: width 100 and text 40 gives x = 30. With a
            // 16-pixel image and the default margins the text starts at 16+3+3 = 22. Text wider
            // than the control starts at 0 in both cases.
            if (null == m_Image)
            {
                if (sz.Width < this.Width)
                    x = (this.Width - sz.Width) / 2;
            }
            else if (sz.Width < this.Width)
                    x = m_Image.Width + m_ImageLeftMargin + m_TextGraphicSpace;

            // Vertical centring: height 16 and text 12 gives y = 2.
            float y = 0;
            if (sz.Height < this.Height)
                y = (this.Height - sz.Height) / 2;

            // Pressed look: the text moves one pixel right and down, but only when TextShift is
            // on.
            if (m_TextShift && m_State == State.Down)
            {
                x = x + 1;
                y = y + 1;
            }
            g.DrawString(Text, Font, textBrush, x, y);

            // Paint the Image
            if (null != m_Image)
            {
                ImageAttributes imgAttr = new ImageAttributes();
                if (m_Transparent)
                {
                    // The colour of the top-left pixel becomes transparent, so the image
                    // background must be a single colour present in that corner.
                    imgAttr.SetColorKey(m_Image.GetPixel(0, 0), m_Image.GetPixel(0, 0));
                }
                if (m_State == State.Down && m_ImageShift)
                {
                    // The image is centred vertically and shifted one pixel in both directions
                    // when pressed with ImageShift on. For example, height 16 and image 12 gives y
                    // 2, or 3 when shifted.
                    Rectangle destRect = new Rectangle(m_ImageLeftMargin+1, ((Height - m_Image.Height) / 2)+1,
                                                        m_Image.Width, m_Image.Height);
                    g.DrawImage(m_Image, destRect, 0, 0, m_Image.Width, m_Image.Height, GraphicsUnit.Pixel, imgAttr);
                }
                else
                {
                    Rectangle destRect = new Rectangle(m_ImageLeftMargin, ((Height - m_Image.Height) / 2),
                                                        m_Image.Width, m_Image.Height);
                    g.DrawImage(m_Image, destRect, 0, 0, m_Image.Width, m_Image.Height, GraphicsUnit.Pixel, imgAttr);
                }
                imgAttr.Dispose();
            }
            pen.Dispose();
            brush.Dispose();
            textBrush.Dispose();
        }

        /// <summary>
        /// CreateMemoryBitmap must run before DrawButton so that m_graphics exists and matches the
        /// current size. The finished frame then reaches the screen in a single DrawImage.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);               // Draw the button
            CreateMemoryBitmap();
            DrawButton(m_graphics);
            e.Graphics.DrawImage(m_bmp, 0, 0);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Invalidate();
        }

        /// <summary>
        /// Draws at once instead of invalidating, so the down colours show while the button is
        /// held. Focus moves to the button on press.
        /// </summary>
        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseDown(e);
            m_State = State.Down;
            this.Focus();
            // Repaint the button.
            Graphics g = this.CreateGraphics();
            DrawButton(g);
            g.Dispose();
        }

        /// <summary>
        /// Redraws in the up colours right away. Any later OnPaint draws from m_State as usual.
        /// </summary>
        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseUp(e);
            m_State = State.Up;
            Graphics g = this.CreateGraphics();
            DrawButton(g);
            g.Dispose();
        }

        private void CreateMemoryBitmap()
        {
            // Rebuilds the buffer only when it is missing or its size differs from the control's.
            // The old Graphics is disposed before its bitmap.
            if ((null == m_bmp) ||
                (m_bmp.Width != Width) ||
                (m_bmp.Height != Height))
            {
                if (null != m_bmp)
                {
                    m_graphics.Dispose();
                    m_bmp.Dispose();
                }
                m_bmp = new Bitmap(Width, Height);
                m_graphics = Graphics.FromImage(m_bmp);
            }
            // Only an ellipse leaves its corners unpainted, so they are first cleared to the
            // parent's back colour. This needs a parent.
            if (m_Shape == Shape.Ellipse)
                m_graphics.Clear(this.Parent.BackColor);
        }
    }
}
