/*
 * Builds a frozen WPF DrawingGroup that shows one tank with its fill level, a 4 to 20 mA scale on
 * the left and either limit legends or dimension arrows. All geometry shares one frame: the origin
 * is the drawing centre, y grows downward, and every length is multiplied by height /
 * getMaxSize(), so the largest tank dimension fills the drawing height. createTankDrawing stacks a
 * background, three tank layers from tankDrawing, then labels and lines built by the small text,
 * line and arrow helpers. All properties, including characteristic and gridPoints, must be set
 * before the call, because H reads the last grid point. Text is measured and drawn with the same
 * typeface, size and formatting mode, so computed offsets match the rendered glyphs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.Common;
using IXRIRIO.Trovis5007_TV4.Enumerations;

namespace IXRIRIO.Trovis500x_TV4
{
  /// <summary>
  /// Class to create drawings for tanks.
  /// </summary>
  public class CTankDrawingCreator
  {
    /// <summary>
    /// Shared by textDrawing and getTextSize so that measured text sizes equal drawn text sizes.
    /// </summary>
    private Typeface m_typeFace;
    private DependencyObject m_depObj; //<! references the element the drawing is added to (needed to get text formatting mode)

    #region properties

    public double width { get; set; }
    public double height { get; set; }
    internal EContainerType type { get; set; }
    internal EContainerBottomShape bottom { get; set; }
    public double D { get; set; }
    public double L { get; set; }
    /// <summary>
    /// Reads characteristic at index gridPoints - 1, so characteristic must hold at least
    /// gridPoints entries and gridPoints must be at least 1 before H, getMaxSize or
    /// createTankDrawing is used.
    /// </summary>
    public double H { get { return characteristic[gridPoints - 1].X; } }
    public double Hmark { get; set; }
    public double angle { get; set; }
    public double radius { get; set; }
    public double Hs { get; set; }
    public IList<Point> characteristic { get; set; }

    public double Hb
    {
      get
      {
        if (bottom == EContainerBottomShape.FLAT)
        {
          return 0;
        }
        // Height of a dished end: the sagitta of a circle of this radius over a chord of length D.
        // Example: radius 50 and D 40 give 50 - sqrt(2500 - 400) ≈ 4.17; a radius below D/2,
        // including the constructor default 0, gives NaN.
        return radius - Math.Sqrt(radius*radius - ((D*D)/4));
      }
    }

    public double fillingLimit { get; set; }
    /// <summary>
    /// Number of characteristic entries read; tankDrawing and H use indices 0 to gridPoints - 1.
    /// </summary>
    public int gridPoints { get; set; }
    public bool isOverview { get; set; }
    public bool isLimit1Active { get; set; }
    public double limit1 { get; set; }
    public bool isLimit2Active { get; set; }
    public double limit2 { get; set; }

    public bool bMCN { get; set; }

    public string textLimit1 { get; set; }
    public string textLimit2 { get; set; }
    public string textDI { get; set; }
    public string textH { get; set; }
    public string textHvalid { get; set; }
    public string textHs { get; set; }
    #endregion

    /// <summary>
    /// The element passed in is only queried for its text formatting mode; characteristic, type,
    /// bottom and the text properties keep their default values here.
    /// </summary>
    public CTankDrawingCreator(DependencyObject a_depObj)
    {
      m_typeFace = new Typeface("Tahoma");
      width = 400;
      height = 180;
      D = 40;
      L = 100;
      angle = 0;
      radius = 0;
      bMCN = false;
      m_depObj = a_depObj;
    }

    //-------------------------------------------------------------------------
    // tank drawings
    //-------------------------------------------------------------------------

    public DrawingGroup createTankDrawing()
    {
      // Children paint in the order they are added: the gray full tank first, then the light blue
      // filled part over it, then a 2 wide outline on top.
      DrawingGroup integralDrawing = new DrawingGroup();
      // background
      integralDrawing.Children.Add(backgroundDrawing(Brushes.Transparent, new Pen(new SolidColorBrush(Colors.Black), 0)));
      // tank-background 
      integralDrawing.Children.Add(tankDrawing(new Point(0, 0), Brushes.Gray, new Pen(new SolidColorBrush(Colors.Black), 0), true));
      // tank
      integralDrawing.Children.Add(tankDrawing(new Point(0, 0), Brushes.LightSteelBlue, new Pen(new SolidColorBrush(Colors.Black), 0), false));
      // tank-line
      integralDrawing.Children.Add(tankDrawing(new Point(0, 0), Brushes.Transparent, new Pen(new SolidColorBrush(Colors.Black), 2), true));

      //-----------------------------
      // overview
      //-----------------------------
      double fSize = getMaxSize();
      // measuring points
      double fHMax = H * height / fSize / 2;
      // fHMax is half the scaled height, so -fHMax is the top and +fHMax the bottom of the tank;
      // fLimit1 is the y of the Hmark level. Example: height 180, H 100 and D 40 give a scale of
      // 1.8 and fHMax 90, and Hmark 80 gives fLimit1 = 90 - 144 = -54.
      double fLimit1 = fHMax - Hmark * height / fSize;
      // fLimit2 is Hs scaled; it is a length below the bottom, so the pipe runs from y fHMax to
      // fHMax + fLimit2.
      double fLimit2 = Hs * height / fSize;
      // pipe
      integralDrawing.Children.Add(lineDrawing(new Point(0, fHMax), new Point(0, fHMax + fLimit2)));
      // MCN (mA)
      Size sizeMcn = getTextSize("20 mA =");
      Size sizeSCN = getTextSize(CStaticLanguage.rm.getString("strOverviewMCN") + "/R");
      // Half the label height, used to move label rows half a line off their marker lines.
      double fSizeText = sizeSCN.Height / 2;
      // Left x of the label column: the left edge minus both label widths and two 5-unit gaps, so
      // the labels sit outside the drawing rectangle.
      double fRectMark25_10 = -width / 2 - sizeMcn.Width - 5 - sizeSCN.Width - 5;
      // With bMCN set, "20 mA =" stands on the top row beside MCN/R and a rounded fillingLimit
      // percentage stands on the mark row beside SCN; otherwise "20 mA =" moves to the mark row
      // beside SCN/R and MCN stands alone on the top row.
      if (bMCN)
      {
        integralDrawing.Children.Add(textDrawing("20 mA =", new Point(fRectMark25_10, -fHMax - fSizeText), TextAlignment.Left));
        integralDrawing.Children.Add(textDrawing(CStaticLanguage.rm.getString("strOverviewMCN") + "/R", new Point(fRectMark25_10 + 5 + sizeMcn.Width, -fHMax - fSizeText), TextAlignment.Left));
        // Math.Round without a mode rounds halves to even, so 72.5 shows as 72 and 73.5 as 74.
        integralDrawing.Children.Add(textDrawing(string.Format("{0} %  =", Math.Round(fillingLimit)), new Point(fRectMark25_10, fLimit1 + fSizeText), TextAlignment.Left));
        integralDrawing.Children.Add(textDrawing(CStaticLanguage.rm.getString("strOverviewSCN"), new Point(fRectMark25_10 + 5 + sizeMcn.Width, fLimit1 + fSizeText), TextAlignment.Left));
      }
      else
      {
        integralDrawing.Children.Add(textDrawing("20 mA =", new Point(fRectMark25_10, fLimit1 + fSizeText), TextAlignment.Left));
        integralDrawing.Children.Add(textDrawing(CStaticLanguage.rm.getString("strOverviewMCN"), new Point(fRectMark25_10 + 5 + sizeMcn.Width, -fHMax - fSizeText), TextAlignment.Left));
        integralDrawing.Children.Add(textDrawing(CStaticLanguage.rm.getString("strOverviewSCN") + "/R", new Point(fRectMark25_10 + 5 + sizeMcn.Width, fLimit1 + fSizeText), TextAlignment.Left));
      }

      // The one-point lineDrawing overload ends at x 0, so these three lines run from the left
      // edge to the centre at the top, mark and bottom levels.
      integralDrawing.Children.Add(lineDrawing(new Point(-width / 2, -fHMax)));
      integralDrawing.Children.Add(lineDrawing(new Point(-width / 2, fLimit1)));
      // Lies on the bottom row, matching the line drawn next.
      integralDrawing.Children.Add(textDrawing("4 mA", new Point(fRectMark25_10, fHMax), TextAlignment.Left));
      integralDrawing.Children.Add(lineDrawing(new Point(-width / 2, fHMax))); 

      //-----------------------------
      // individual tank
      //-----------------------------

      if (isOverview)
      {
        // limit 1 
        if (textLimit1 != "" && isLimit1Active)
        {
          // Limit levels use the same mapping as fLimit1: y = fHMax - limit * scale, with the text
          // right-aligned at the right edge. Limit 1 also needs non-empty text, while limit 2 only
          // needs its flag.
          drawLegend(integralDrawing, textLimit1, width/2, fHMax - limit1 * height / fSize, TextAlignment.Right);
        }

        // Minimum filling level
        if (isLimit2Active)
        {
          drawLegend(integralDrawing, textLimit2, width/2, fHMax - limit2*height/fSize, TextAlignment.Right);
        }
      }
      else
      {
        // limits
        Size fSizeH = getTextSize(textH);
        // The extra 5 leaves a gap beside each label; fRectMeasPipeRightPos places the Hvalid
        // arrow column to the left of the H arrow column at the right edge.
        fSizeH.Width += 5;
        Size fSizeHvalid = getTextSize(textHvalid);
        fSizeHvalid.Width += 5;
        double fRectMeasPipeRightPos = width / 2 - (fSizeH.Width + 5 + fSizeHvalid.Width / 2);
        // Top marker line from the right edge to the centre.
        integralDrawing.Children.Add(lineDrawing(new Point(width / 2, -fHMax)));
        integralDrawing.Children.Add(lineDrawing(new Point(fRectMeasPipeRightPos + 5, fLimit1)));
        string strMeaserPipe = CStaticLanguage.rm.getString("strTankGaugePipe");
        // The added half height cancels the centring in textDrawing, so the top of the pipe label
        // sits on the mark line and the text hangs below it.
        integralDrawing.Children.Add(textDrawing(strMeaserPipe, new Point(-width / 2, fLimit1 + getTextSize(strMeaserPipe).Height / 2), TextAlignment.Left));
        integralDrawing.Children.Add(lineDrawing(new Point(fRectMeasPipeRightPos + getTextSize(strMeaserPipe).Height / 2, fHMax)));
        // Full-width line at the lower end of the pipe, where the H arrow starts.
        integralDrawing.Children.Add(lineDrawing(new Point(-width / 2, fHMax + fLimit2), new Point(width / 2, fHMax + fLimit2)));
        // Hvalid spans bottom to mark, and H spans pipe end to top, so H includes Hs. The Hs arrow
        // is added only for a positive Hs, which avoids a zero-length arrow.
        drawLegendArrow(integralDrawing, textHvalid, new Point(fRectMeasPipeRightPos, fHMax), new Point(fRectMeasPipeRightPos, fLimit1));
        drawLegendArrow(integralDrawing, textH, new Point(width / 2 - fSizeH.Width / 2, fHMax + fLimit2), new Point(width / 2 - fSizeH.Width / 2, -fHMax));
        if (Hs > 0)
        {
          drawLegendArrow(integralDrawing, textHs, new Point(fRectMeasPipeRightPos, fHMax + fLimit2), new Point(fRectMeasPipeRightPos, fHMax));
        }
        // dimensions
        switch (type)
        {
          case EContainerType.VERTICAL_CYLINDER:
          case EContainerType.HORIZONTAL_CYLINDER:
          case EContainerType.BALL:
            // The diameter arrow is built horizontally and then rotated by the same 90 - angle
            // about the origin as the cylinder geometry, so it stays aligned with the drawn tank.
            // Characteristic and other types get no diameter arrow.
            DrawingGroup integralDrawingStandpipe = new DrawingGroup{ Transform = new RotateTransform(90 - angle) };
            drawLegendArrow(integralDrawingStandpipe, textDI, new Point(-D * height / fSize / 2, 0), new Point(D * height / fSize / 2, 0));
            integralDrawing.Children.Add(integralDrawingStandpipe);
            break;

          default:
            break;
        }
      }
      // Freezing makes the drawing read-only and usable from other threads; any later change to it
      // throws.
      integralDrawing.Freeze();
      return (integralDrawing);
    }

    //-------------------------------------------------------------------------

    /// <summary>
    /// creates a drawing for background
    /// </summary>
    private GeometryDrawing backgroundDrawing(Brush a_brush, Pen a_pen)
    {
      GeometryDrawing bgroundDraw = new GeometryDrawing {Brush = a_brush, Pen = a_pen};
      GeometryGroup bgGeo = new GeometryGroup();
      // Rectangle of width by height centred on the origin, the frame that all other coordinates
      // use.
      Rect bgRect = new Rect(-width/2, -height/2, width, height);
      RectangleGeometry bgRectGeo = new RectangleGeometry(bgRect);
      bgGeo.Children.Add(bgRectGeo);
      bgroundDraw.Geometry = bgGeo;
      return bgroundDraw;
    }

    //-------------------------------------------------------------------------

    /// <summary>
    /// retrieve maximum size for calculating tank display size
    /// </summary>
    private double getMaxSize()
    {
      // Picks the largest dimension so the tank fits the drawing height: H against L for a
      // horizontal cylinder, H against D otherwise. Example: H 40 and L 100 on a horizontal
      // cylinder give 100.
      double size = H;
      if (type == EContainerType.HORIZONTAL_CYLINDER)
      {
        if (L > H)
        {
          size = L;
        }
      }
      else
      {
        if (D > H)
        {
          size = D;
        }
      }
      return size;
    }

    //-------------------------------------------------------------------------

    /// <summary>
    /// creates drawing of tank
    /// </summary>
    private GeometryDrawing tankDrawing(Point a_center, Brush a_brush, Pen a_pen, bool a_bTank)
    {
      GeometryDrawing tankDraw = new GeometryDrawing();
      tankDraw.Brush = a_brush;
      tankDraw.Pen = a_pen;
      GeometryGroup tankGeo = new GeometryGroup();
      double fHeight = getMaxSize();
      // Half-width from D and half-height from H, both scaled into drawing units.
      double fWidthH = D * height / fHeight / 2;
      double fHeightH = H * height / fHeight / 2;
      Geometry tankGeometry;
      switch (type)
      {
        case EContainerType.BALL:
          // A ball is a circle of radius D/2 scaled; H does not set its size.
          tankGeometry = new EllipseGeometry(a_center, fWidthH, fWidthH);
          break;

        case EContainerType.CHARACTERISTIC:
          tankGeometry = new PathGeometry();
          PathFigure lineFigure = new PathFigure();
          lineFigure.StartPoint = new Point(a_center.X, a_center.Y + fHeightH);
          for (int i = 1; i < gridPoints; i++)
          {
            // Each step's slope ΔY/ΔX is taken as a cross-section area, and the radius is that of
            // a circle with this area. Example: ΔY 314.16 over ΔX 1 gives r = 10 before scaling.
            // Two equal consecutive X values divide by zero.
            double fdY = characteristic[i].Y - characteristic[i - 1].Y;
            double fdX = characteristic[i].X - characteristic[i - 1].X;
            double fR = Math.Sqrt(fdY / fdX / Math.PI) * height / fHeight;
            double fPoin = characteristic[i].X * height / fHeight;
            // X = 0 maps to the bottom and larger X moves upward. The left side is built bottom to
            // top, then the path goes to the top centre, returns down the right side and closes at
            // the bottom centre.
            lineFigure.Segments.Add(new LineSegment(new Point(a_center.X - fR, a_center.Y + fHeightH - fPoin), true));
          }
          lineFigure.Segments.Add(new LineSegment(new Point(a_center.X, a_center.Y - fHeightH), true));
          for (int i = gridPoints - 1; i >= 1; i--)
          {
            double fdY = characteristic[i].Y - characteristic[i - 1].Y;
            double fdX = characteristic[i].X - characteristic[i - 1].X;
            double fR = Math.Sqrt(fdY / fdX / Math.PI) * height / fHeight;
            double fPoin = characteristic[i].X * height / fHeight;
            lineFigure.Segments.Add(new LineSegment(new Point(a_center.X + fR, a_center.Y + fHeightH - fPoin), true));
          }
          lineFigure.Segments.Add(new LineSegment(new Point(a_center.X, a_center.Y + fHeightH), true));
          ((PathGeometry) tankGeometry).Figures.Add(lineFigure);
          break;

        case EContainerType.VERTICAL_CYLINDER:
        case EContainerType.HORIZONTAL_CYLINDER: 
            // Both cylinder types are drawn upright and then rotated by 90 - angle about the
            // origin. A horizontal cylinder uses L instead of H for its long half-length.
            tankGeometry = new PathGeometry{Transform = new RotateTransform(90 - angle)};
            PathFigure figure = new PathFigure();
            if (type == EContainerType.HORIZONTAL_CYLINDER)
            {
              fHeightH = L * height / fHeight/2;
            }
            if (bottom == EContainerBottomShape.FLAT)
            {
              figure.StartPoint = new Point(a_center.X - fWidthH, a_center.Y - fHeightH);
              figure.Segments.Add(new LineSegment(new Point(a_center.X - fWidthH, a_center.Y + fHeightH), true));
              figure.Segments.Add(new LineSegment(new Point(a_center.X + fWidthH, a_center.Y + fHeightH), true));
              figure.Segments.Add(new LineSegment(new Point(a_center.X + fWidthH, a_center.Y - fHeightH), true));
              figure.Segments.Add(new LineSegment(new Point(a_center.X - fWidthH, a_center.Y - fHeightH), true));
            }
            else
            {
              // radial
              double fRadi = radius * height/fHeight;
              // The straight sides are shortened by the scaled Hb at each end, and two arcs of
              // radius fRadi (small-arc, counterclockwise) close the ends.
              double fHeigB = Hb*height / fHeight;
              figure.StartPoint = new Point(a_center.X - fWidthH, a_center.Y - (fHeightH - fHeigB));
              figure.Segments.Add(new LineSegment(new Point(a_center.X - fWidthH, a_center.Y + (fHeightH - fHeigB)), true));
              figure.Segments.Add(new ArcSegment(new Point(a_center.X + fWidthH, a_center.Y + (fHeightH - fHeigB)), new Size(fRadi, fRadi), 0, false, SweepDirection.Counterclockwise, true));
              figure.Segments.Add(new LineSegment(new Point(a_center.X + fWidthH, a_center.Y - (fHeightH - fHeigB)), true));
              figure.Segments.Add(new ArcSegment(new Point(a_center.X - fWidthH, a_center.Y - (fHeightH - fHeigB)), new Size(fRadi, fRadi), 0, false, SweepDirection.Counterclockwise, true));
            }
            ((PathGeometry) tankGeometry).Figures.Add(figure);
            break;

        default:
          tankGeometry = new EllipseGeometry(a_center, fWidthH, fWidthH);
          break;
      }

      // The outline layers take the whole shape. The fill layer subtracts a full-width rectangle
      // that runs from the top of the shape down to the mark, leaving only the part below Hmark.
      if (a_bTank)
      {
        tankGeo.Children.Add(tankGeometry);
      }
      else
      {
        RectangleGeometry fillingrateGeometry;
        if (type == EContainerType.HORIZONTAL_CYLINDER || type == EContainerType.BALL)
        {
          // Horizontal cylinders and balls measure the fill against D. Example: fWidthH 36 and
          // Hmark 10 with D 40 give a rectangle height of 72 × 0.75 = 54, covering y -36 to 18 and
          // leaving 18 to 36 filled.
          fillingrateGeometry = new RectangleGeometry(new Rect(new Point(a_center.X - width / 2, a_center.Y - fWidthH), new Size(width, fWidthH * 2 * (1 - Hmark / D))));
        }
        else
        {
          Point startRect = new Point(a_center.X - width/2, a_center.Y - fHeightH);
          // Other types measure against H: Hmark 0 removes the whole shape, and Hmark equal to H
          // removes nothing.
          Size wh = new Size(width, fHeightH*2*(1-Hmark/H));
          fillingrateGeometry = new RectangleGeometry(new Rect(startRect, wh));
        }
        Geometry combinedGeometry = Geometry.Combine(tankGeometry, fillingrateGeometry, GeometryCombineMode.Exclude, Transform.Identity);
        tankGeo.Children.Add(combinedGeometry);
      }
      tankDraw.Geometry = tankGeo; 
      return tankDraw;
    }

    //-------------------------------------------------------------------------
    // line drawings
    //-------------------------------------------------------------------------

    /// <summary>
    /// draws item for limit
    /// </summary>
    private void drawLegend(DrawingGroup a_drawingGroup, string a_strText, double a_fPositionX, double a_fPositionY, TextAlignment a_alignment)
    {
      // Left alignment places the text starting at the x position with a line from 5 past its end
      // to x 0. Right alignment places the text ending there with a line from 5 before its start
      // to x 0. Any other alignment adds nothing.
      Size a_size = getTextSize(a_strText);

      switch (a_alignment)
      {
        case TextAlignment.Left:
          a_drawingGroup.Children.Add(textDrawing(a_strText, new Point(a_fPositionX, a_fPositionY), a_alignment));
          a_drawingGroup.Children.Add(lineDrawing(new Point(a_fPositionX + a_size.Width + 5, a_fPositionY)));
          break;

        case TextAlignment.Right:
          a_drawingGroup.Children.Add(textDrawing(a_strText, new Point(a_fPositionX, a_fPositionY), a_alignment));
          a_drawingGroup.Children.Add(lineDrawing(new Point(a_fPositionX - a_size.Width - 5, a_fPositionY)));
          break;
      }
    }

    //-------------------------------------------------------------------------

    /// <summary>
    /// draw text
    /// </summary>
    private GeometryDrawing textDrawing(string a_strText, Point a_startPoint, TextAlignment a_textAlignement)
    {
      // Text is turned into black-filled geometry at size 10 in the invariant culture, so it
      // scales and freezes with the rest of the drawing.
      GeometryDrawing textDraw = new GeometryDrawing { Brush = Brushes.Black };
      GeometryGroup textGeo = new GeometryGroup();
      FormattedText formattedText = new FormattedText(
        a_strText, 
        System.Globalization.CultureInfo.InvariantCulture, 
        FlowDirection.LeftToRight, 
        m_typeFace, 
        10, 
        Brushes.Black,
        null,
        TextOptions.GetTextFormattingMode(m_depObj)); 
      formattedText.TextAlignment = a_textAlignement;
      // Moves the origin up by half the text height, so a_startPoint.Y is the vertical centre of
      // the text; with Right or Center alignment, the x is the right edge or the centre.
      a_startPoint.Y -= formattedText.Height / 2;
      textGeo.Children.Add(formattedText.BuildGeometry(a_startPoint));
      textDraw.Geometry = textGeo;
      return textDraw;
    }

    //-------------------------------------------------------------------------

    /// <summary>
    /// draws line oriented horizontally
    /// </summary>
    private GeometryDrawing lineDrawing(Point a_startPoint)
    {
      // Ends at x 0, the vertical centre line, at the same height as the start.
      return lineDrawing(a_startPoint, new Point(0, a_startPoint.Y));
    }

    //-------------------------------------------------------------------------

    /// <summary>
    /// draws line
    /// </summary>
    private GeometryDrawing lineDrawing(Point a_startPoint, Point a_endPoint)
    {
      GeometryDrawing lineDraw = new GeometryDrawing { Brush = Brushes.Black };
      GeometryGroup lineGeo = new GeometryGroup();
      // Thickness 1 replaces the 0 given to the constructor.
      lineDraw.Pen = new Pen(new SolidColorBrush(Colors.Black), 0) { Thickness = 1 };
      LineGeometry lineGeometry = new LineGeometry(a_startPoint, a_endPoint);
      lineGeo.Children.Add(lineGeometry);
      lineDraw.Geometry = lineGeo;
      return lineDraw;
    }

    //-------------------------------------------------------------------------

    /// <summary>
    /// returns size of text measured in pt
    /// </summary>
    private Size getTextSize(string a_strText)
    {
      // Uses the same culture, typeface, size and formatting mode as textDrawing, so the sizes
      // match the drawn glyphs.
      FormattedText formattedText = new FormattedText(a_strText, System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, m_typeFace, 10, Brushes.Black,null ,TextOptions.GetTextFormattingMode(m_depObj));
      return new Size(formattedText.Width, formattedText.Height);
    }

    //-------------------------------------------------------------------------

    /// <summary>
    /// draw rectangle to underlay text
    /// </summary>
    /// <param name="a_point">position of text center</param>
    /// <param name="a_strText">the text to underlay</param>
    private GeometryDrawing rectangleTextDrawing(Point a_point, string a_strText)
    {
      GeometryDrawing rectDesigDraw = new GeometryDrawing { Brush = Brushes.White };
      GeometryGroup rectDesigGeo = new GeometryGroup();
      Size stringSize = getTextSize(a_strText);
      rectDesigDraw.Pen = new Pen(new SolidColorBrush(Colors.Black), 0) { Thickness = 1 };
      // Moves from the text centre to the top-left corner plus a 2.5 margin, and grows the size by
      // 5. Example: 40 by 12 text at (100, 50) gives a rectangle at (77.5, 41.5) sized 45 by 17.
      a_point.Offset(-stringSize.Width/2 - 2.5, -stringSize.Height/2 - 2.5);
      stringSize.Width += 5;
      stringSize.Height += 5;
      RectangleGeometry rectangle = new RectangleGeometry {Rect = new Rect(a_point, stringSize)};
      rectDesigGeo.Children.Add(rectangle);
      rectDesigDraw.Geometry = rectDesigGeo;
      return rectDesigDraw;
    }

    //-------------------------------------------------------------------------

    /// <summary>
    /// draws arrow at position
    /// </summary>
    /// <param name="a_point">position of arrow</param>
    /// <param name="a_angle">angle of arrow position</param>
    private GeometryDrawing arrowDrawing(Point a_point, double a_angle)
    {
      GeometryDrawing measIntegAngDraw = new GeometryDrawing { Pen = new Pen(new SolidColorBrush(Colors.Black), 1) };
      Geometry integAngGeo = new PathGeometry { Transform = new RotateTransform(a_angle, a_point.X, a_point.Y) };
      PathFigure linFig = new PathFigure();
      // Builds a chevron whose tip is at a_point and whose ends lie ARROW_SIZE back along -X and
      // ARROW_ACUTENESS to each side, so it points toward +X. The rotation about the tip turns it;
      // with y downward, 90 points it down.
      linFig.StartPoint = new Point(a_point.X - CTrovis500xConstants.ARROW_SIZE, a_point.Y - CTrovis500xConstants.ARROW_ACUTENESS);
      linFig.Segments.Add(new LineSegment(a_point, true));
      linFig.Segments.Add(new LineSegment(new Point(a_point.X - CTrovis500xConstants.ARROW_SIZE, a_point.Y + CTrovis500xConstants.ARROW_ACUTENESS), true));
      ((PathGeometry)integAngGeo).Figures.Add(linFig);
      measIntegAngDraw.Geometry = integAngGeo;
      return measIntegAngDraw;
    }

    //-------------------------------------------------------------------------

    /// <summary>
    /// draws comments annotated by arrows
    /// </summary>
    /// <param name="drawingGroup">the drawing group to add to</param>
    /// <param name="a_strText">the text of the comment</param>
    /// <param name="a_point1">the position of the first arrow</param>
    /// <param name="a_point2">the position of the second arrow</param>
    private void drawLegendArrow(DrawingGroup drawingGroup, string a_strText, Point a_point1, Point a_point2)
    {
      // The label sits at the midpoint of the two points.
      Point textPos = new Point((a_point1.X + a_point2.X) / 2, (a_point1.Y + a_point2.Y) / 2);

      drawingGroup.Children.Add(lineDrawing(a_point1, a_point2));
      // A vertical span gets a downward head at a_point1 and an upward head at a_point2, so the
      // heads face outward when a_point1 is the lower point. Identical points get both pairs of
      // heads, and a diagonal span gets none.
      if (a_point1.X == a_point2.X)
      {
        drawingGroup.Children.Add(arrowDrawing(a_point1, 90));
        drawingGroup.Children.Add(arrowDrawing(a_point2, -90));
      }
      if (a_point1.Y == a_point2.Y)
      {
        drawingGroup.Children.Add(arrowDrawing(a_point1, 180));
        drawingGroup.Children.Add(arrowDrawing(a_point2, 0));
      }
      // The white box is added before the text, so the text paints over it, centred on the same
      // point.
      drawingGroup.Children.Add(rectangleTextDrawing(textPos, a_strText));
      drawingGroup.Children.Add(textDrawing(a_strText, textPos, TextAlignment.Center));
    }
  }
}
