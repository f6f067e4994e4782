/*
 * Renders the toolbar by letting the professional renderer draw each part first and then painting
 * gradients over it. C_CaptureToolStrip backgrounds get a top-to-bottom fill from AliceBlue to
 * CornflowerBlue. Buttons, split buttons and drop-down buttons get a White to Goldenrod fill when
 * hovered, with the colours reversed when pressed. Vertical separators are drawn as a pair of
 * coloured lines. Every brush is stored in the shared backgroundBrush field, which each paint
 * overwrites; a brush that fills is released once it has filled.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ElvoFen
{
  class C_ToolStripRenderer : ToolStripProfessionalRenderer
  {
      private Color bgColour1 = System.Drawing.Color.CornflowerBlue;
      private Color bgColour2 = System.Drawing.Color.AliceBlue;

    private Color buttonColour1 = System.Drawing.Color.White;
    private Color buttonColour2 = System.Drawing.Color.Goldenrod;

    private Brush backgroundBrush;
    private static StringFormat style = new StringFormat();

    public C_ToolStripRenderer()
      : base()
    { }

    protected override void Initialize(
        ToolStrip ts
        )
    {
        base.Initialize(ts);
    }

    protected override void OnRenderToolStripBackground(
        ToolStripRenderEventArgs e
        )
    {
        base.OnRenderToolStripBackground(e);

        // The type comparison is exact, so subclasses of C_CaptureToolStrip and other strips keep
        // the base background. The brush spans the whole client area, so the gradient stays
        // aligned when only part of the strip is repainted.
        if (e.ToolStrip.GetType() == typeof(C_CaptureToolStrip))
        {
            backgroundBrush = new LinearGradientBrush(
                   e.ToolStrip.ClientRectangle,
                    bgColour2, bgColour1, 90, true/*direction*/);

            e.Graphics.FillRectangle(backgroundBrush, e.AffectedBounds);
            backgroundBrush.Dispose();
        }
    }

    protected override void OnRenderSplitButtonBackground(ToolStripItemRenderEventArgs e)
    {
        base.OnRenderSplitButtonBackground(e);

        try
        {
            Rectangle bounds = new Rectangle(Point.Empty, e.Item.Bounds.Size);

            if (e.Item.Selected)
            {
                //outer
                backgroundBrush = new LinearGradientBrush(
                bounds, buttonColour1, buttonColour2, 90, true);

                // Hover fills all but the rightmost 10 pixels and draws a dividing line there; for
                // a 40-pixel item the fill covers x 0 to 29 and the line sits at x 30.
                e.Graphics.FillRectangle(backgroundBrush, 0, 0, e.Item.Width - 10, e.Item.Height);
                backgroundBrush.Dispose();
                using (Pen dividerPen = new Pen(Color.CornflowerBlue))
                    e.Graphics.DrawLine(dividerPen, e.Item.Width - 10, 0, e.Item.Width - 10, e.Item.Height);

            }

            try
            {
              // Casts the rendered item to a split button; if it is another type, the cast throws
              // and this block is skipped. This branch only sets that item's BackColor to Gold.
              if (((ToolStripSplitButton)e.Item).DropDownButtonSelected)
              {
                //outer 
                backgroundBrush = new LinearGradientBrush(
                bounds, buttonColour1, buttonColour2, 270, true);

                ColorBlend cblend = new ColorBlend(2);

                ((ToolStripSplitButton)e.Item).BackColor = Color.Gold;
              }
            }
            catch
            {

            }

            try
            {
              if (((ToolStripSplitButton)e.Item).ButtonPressed)
              {
                //outer 
                backgroundBrush = new LinearGradientBrush(
                bounds, buttonColour1, buttonColour2, 270, true);

                e.Graphics.FillRectangle(backgroundBrush, 0, 0, e.Item.Width, e.Item.Height);
                backgroundBrush.Dispose();
              }
            }
            catch
            {

            }

            // Painted after the hover fill, so a pressed item shows the reversed gradient on top.
            if (e.Item.Pressed)
            {
                //outer 
                backgroundBrush = new LinearGradientBrush(
                bounds, buttonColour1, buttonColour2, 270, true);

                e.Graphics.FillRectangle(backgroundBrush, 0, 0, e.Item.Width, e.Item.Height);
                backgroundBrush.Dispose();
            }
        }
        catch
        {

        }

    }

    /// <summary>
    /// For ordinary buttons, hover paints the top-down White to Goldenrod gradient over the whole
    /// item, and pressing paints the 270-degree version over it, which puts Goldenrod at the top.
    /// </summary>
    protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
    {
        base.OnRenderButtonBackground(e);

        try
        {
            Rectangle bounds = new Rectangle(Point.Empty, e.Item.Bounds.Size);
            
            if (e.Item.Selected)
            {
                //outer
                backgroundBrush = new LinearGradientBrush(
                bounds, buttonColour1, buttonColour2, 90, true);

                e.Graphics.FillRectangle(backgroundBrush, 0, 0, e.Item.Width, e.Item.Height);
                backgroundBrush.Dispose();
            }

            if (e.Item.Pressed)
            {
                //outer 
                backgroundBrush = new LinearGradientBrush(
                bounds, buttonColour1, buttonColour2, 270, true);

                e.Graphics.FillRectangle(backgroundBrush, 0, 0, e.Item.Width, e.Item.Height);
                backgroundBrush.Dispose();
            }
        }
        catch
        {

        }
    }

    protected override void OnRenderDropDownButtonBackground(
      ToolStripItemRenderEventArgs e)
    {
        base.OnRenderDropDownButtonBackground(e);

     try
      {
        Rectangle bounds = new Rectangle(Point.Empty, e.Item.Bounds.Size);

        // Hover and pressed share the same top-down gradient here, so pressing a drop-down button
        // adds no visual change.
        if (e.Item.Selected || e.Item.Pressed)
        {
          backgroundBrush = new LinearGradientBrush(
          bounds, buttonColour1, buttonColour2, 90, true);

          e.Graphics.FillRectangle(backgroundBrush, 0, 0, e.Item.Width, e.Item.Height);
          backgroundBrush.Dispose();
        }
        backgroundBrush = new System.Drawing.SolidBrush(System.Drawing.SystemColors.Control);
      
      }
      catch
      {}
    }

    /// <summary>
    /// Only vertical ToolStripSeparator items are custom drawn; horizontal separators and any other
    /// items fall back to the base drawing.
    /// </summary>
    protected override void OnRenderSeparator(
      ToolStripSeparatorRenderEventArgs e)
    {
      // There's no way to access the Properties of the 
      // ToolStripSeparator to determine this, so just 
      // call the default method...
      if (!e.Vertical || !(e.Item is ToolStripSeparator))
      {
        base.OnRenderSeparator(e);
        return;
      }

      try
      {
        // Paint line on both sides to help it stand out.
        Rectangle bounds = new Rectangle(Point.Empty,
          e.Item.Size);

        Pen pen1 = new Pen(bgColour1);

        // Trims 3 pixels at the top and bottom, then 2 more on each side if at least 4 remain, and
        // Math.Max keeps the height from going negative. For a 6 by 25 item: height 19, then Y 5
        // and height 15, x 3, so the lines run at x 3 from 5 to 19 and at x 4 from 6 to 20.
        bounds.Y += 3;
        bounds.Height = Math.Max(0, bounds.Height - 6);

        if (bounds.Height >= 4)
        {
          bounds.Inflate(0, -2);
        }

        int x = bounds.Width / 2;

        // draw dark line
        e.Graphics.DrawLine(pen1, x,
           bounds.Top, x, bounds.Bottom - 1);

        pen1.Dispose();

        Pen pen2 = new Pen(bgColour2);
        // draw white highlight
        e.Graphics.DrawLine(pen2, x + 1,
          bounds.Top + 1, x + 1, bounds.Bottom);
        pen2.Dispose();

      }
      catch
      {
      }
    }

    /// <summary>
    /// Item images, item text and menu item backgrounds keep the base renderer's drawing.
    /// </summary>
    protected override void OnRenderItemImage(ToolStripItemImageRenderEventArgs e)
    {
      base.OnRenderItemImage(e);
    }

    protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
    {
      base.OnRenderItemText(e);
    }

    protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
    {
      base.OnRenderMenuItemBackground(e);
   }
  }
}
