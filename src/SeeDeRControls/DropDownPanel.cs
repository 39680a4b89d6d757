/*
 * A WinForms panel with a clickable header. A left click in the header strip, or the optional
 * context menu, toggles Expanded. A 15 ms timer then grows or shrinks Height step by step between
 * the remembered full height and the header height. With hot tracking on, mouse movement over the
 * header repaints it darker. OnPaint draws the header, an arrow showing the state, the title and a
 * border.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace SeeDeRControls
{
    public enum AnimationSpeed
    {
        Slow,
        Medium,
        Fast
    }

    public enum HotTrackStyle
    {
        None,
        Shadow
    }

    // A panel under a header; a click on the header collapses the panel to its header or expands it again.
    public class DropDownPanel : Panel
    {
        bool m_expanded = true;
        bool m_hot;
        /// <summary>
        /// The full height, taken when the panel collapses and used as the target when it expands
        /// again.
        /// </summary>
        int m_expandedHeight;
        Timer m_animationTimer = new Timer();
        ContextMenuStrip m_headerMenu;
        bool m_enableHeaderMenu;

        public int AutoCollapseDelay { get; set; }
        public AnimationSpeed ExpandAnimationSpeed { get; set; }
        public Font HeaderFont { get; set; }
        public int HeaderHeight { get; set; }
        public Image HeaderIconNormal { get; set; }
        public Image HeaderIconOver { get; set; }
        public string HeaderText { get; set; }
        public Point HomeLocation { get; set; }
        public HotTrackStyle HotTrackStyle { get; set; }
        public bool ManageControls { get; set; }
        public bool Moveable { get; set; }
        public bool RoundedCorners { get; set; }

        public DropDownPanel()
        {
            HeaderHeight = 20;
            HeaderFont = Control.DefaultFont;
            HeaderText = "";
            DoubleBuffered = true;
            m_animationTimer.Interval = 15;
            m_animationTimer.Tick += animationTimer_Tick;
        }

        public bool EnableHeaderMenu
        {
            get { return m_enableHeaderMenu; }
            set
            {
                m_enableHeaderMenu = value;
                // The menu is made once, the first time the option is turned on, and kept if the
                // option is turned off.
                if (value && m_headerMenu == null)
                {
                    m_headerMenu = new ContextMenuStrip();
                    m_headerMenu.Items.Add("Collapse / Expand", null, delegate { Expanded = !Expanded; });
                }
            }
        }

        public bool Expanded
        {
            get { return m_expanded; }
            set
            {
                if (value == m_expanded)
                    return;
                // The height is recorded only when collapsing, so expanding returns to the height
                // the panel had at that moment.
                if (!value)
                    m_expandedHeight = Height;
                m_expanded = value;
                m_animationTimer.Start();
            }
        }

        void animationTimer_Tick(object sender, EventArgs e)
        {
            // Each 15 ms tick moves 8 << speed pixels: Slow 8, Medium 16, Fast 32. Collapsing a
            // 100-pixel panel with a 20-pixel header at Medium takes five ticks: 84, 68, 52, 36,
            // 20.
            int step = 8 << (int)ExpandAnimationSpeed;
            int target = m_expanded ? m_expandedHeight : HeaderHeight;
            // Clamping lets the last step land exactly on the target, so the equality below stops
            // the timer.
            Height = m_expanded ? Math.Min(target, Height + step) : Math.Max(target, Height - step);
            if (Height == target)
                m_animationTimer.Stop();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Clicks below the header are left to the panel's content.
            if (e.Y >= HeaderHeight)
                return;
            if (e.Button == MouseButtons.Left)
                Expanded = !Expanded;
            else if (e.Button == MouseButtons.Right && m_enableHeaderMenu)
                m_headerMenu.Show(this, e.Location);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            setHot(e.Y < HeaderHeight);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            setHot(false);
        }

        void setHot(bool hot)
        {
            // Without the Shadow style the hot state never changes, so the header never repaints
            // for it.
            if (hot != m_hot && HotTrackStyle == HotTrackStyle.Shadow)
            {
                m_hot = hot;
                // Only the header strip is invalidated.
                Invalidate(new Rectangle(0, 0, Width, HeaderHeight));
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // One pixel less in each direction so the outline fits inside the control.
            Rectangle header = new Rectangle(0, 0, Width - 1, HeaderHeight - 1);
            int radius = RoundedCorners ? 6 : 0;
            using (GraphicsPath path = new GraphicsPath())
            {
                if (radius > 0)
                {
                    // With rounded corners only the top two corners are arcs; the bottom edge
                    // stays straight.
                    path.AddArc(header.X, header.Y, 2 * radius, 2 * radius, 180, 90);
                    path.AddArc(header.Right - 2 * radius, header.Y, 2 * radius, 2 * radius, 270, 90);
                    path.AddLine(header.Right, header.Bottom, header.X, header.Bottom);
                    path.CloseFigure();
                }
                else
                {
                    path.AddRectangle(header);
                }
                Color color = m_hot ? SystemColors.ControlDark : SystemColors.ControlLight;
                using (Brush brush = new SolidBrush(color))
                    e.Graphics.FillPath(brush, path);
                e.Graphics.DrawPath(SystemPens.ControlDark, path);
            }
            // ▼ while expanded, ► while collapsed.
            string text = (m_expanded ? "\u25BC " : "\u25BA ") + HeaderText;
            TextRenderer.DrawText(e.Graphics, text, HeaderFont, header, SystemColors.ControlText,
                TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
            e.Graphics.DrawRectangle(SystemPens.ControlDark, 0, 0, Width - 1, Height - 1);
        }
    }
}
