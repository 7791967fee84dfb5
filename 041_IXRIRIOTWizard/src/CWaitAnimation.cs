/*
 * A 32 by 32 control whose three-quarter arc spins without end once the control is loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace IXRIRIO.TWizard
{
    /// <summary>A turning arc that shows the wizard waits; one turn takes roundTime milliseconds.</summary>
    public class CWaitAnimation : UserControl
    {
        private RotateTransform m_rotation = new RotateTransform();

        public CWaitAnimation()
        {
            Width = 32;
            Height = 32;
            // The arc runs from the top to the left edge of a circle of radius 14 centred at
            // (16,16). The 0.5,0.5 origin makes it spin about that centre.
            Content = new Path()
            {
                Data = Geometry.Parse("M 16,2 A 14,14 0 1 1 2,16"),
                Stroke = Brushes.SteelBlue,
                StrokeThickness = 4,
                RenderTransform = m_rotation,
                RenderTransformOrigin = new Point(0.5, 0.5),
            };
            // roundTime is read when the control loads; zero or a negative value gives one turn
            // per 1000 ms.
            Loaded += (s, e) => m_rotation.BeginAnimation(RotateTransform.AngleProperty,
                new DoubleAnimation(0, 360, new Duration(TimeSpan.FromMilliseconds(roundTime > 0 ? roundTime : 1000))) { RepeatBehavior = RepeatBehavior.Forever });
        }

        public int roundTime { get; set; }
    }
}
