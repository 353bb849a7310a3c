/*
 * Draws a circular progress ring and its percentage label from a fraction between 0 and 1. Setting
 * CurrentValue1 stores the fraction and redraws at once. SetValue turns it into a clockwise angle
 * from the top of a circle, finds where the arc ends, and replaces the path's geometry with one
 * arc figure that starts at the top.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace UpdateApp
{
    /// <summary>
    /// CycleProcessBar1.xaml 的交互逻辑
    /// </summary>
    public partial class CycleProcessBar1 : UserControl
    {
        double currentValue1 = 0;
        /// <summary>
        /// Expects a fraction, so 0.5 shows 50% and a half ring. Each set rebuilds the WPF
        /// geometry, so it must run on the control's UI thread.
        /// </summary>
        public double CurrentValue1
        {
            get { return currentValue1; }
            set
            {
                currentValue1 = value;
                SetValue(value);
            }
        }
        public CycleProcessBar1()
        {
            InitializeComponent();
        }

        private void SetValue(double percentValue)
        {
            var angle = percentValue * 360;
            // The circle has radius 14 and is centred at (17, 17). centerY is the top point where
            // the arc starts, not the centre.
            var raduis = 14;
            var centerX = 17d;
            var centerY = 3d;
            double pointX = 0;
            double pointY = 0;

            lbValue.Content = (percentValue * 100).ToString("0") + "%";

            // The large-arc flag must be set past 180 degrees, or the two-point arc would take the
            // short way round.
            bool IsLargeArc = false;
            // Each branch measures the end point clockwise from the top. For example, 0.25 gives
            // angle 90 and point (31, 17), and 0.5 gives angle 180 and point (17, 31).
            if (angle <= 90)
            {
                var ra = (90 - angle) * Math.PI / 180;
                pointX = centerX + Math.Cos(ra) * raduis;
                pointY = centerY + raduis - Math.Sin(ra) * raduis;
            }
            else if (angle <= 180)
            {
                var ra = (angle - 90) * Math.PI / 180;
                pointX = centerX + Math.Cos(ra) * raduis;
                pointY = centerY + raduis + Math.Sin(ra) * raduis;
            }
            else if (angle <= 270)
            {
                IsLargeArc = true;
                var ra = (angle - 180) * Math.PI / 180;
                pointX = centerX - Math.Sin(ra) * raduis;
                pointY = centerY + raduis + Math.Cos(ra) * raduis;
            }
            else if (angle < 360)
            {
                IsLargeArc = true;
                var ra = (angle - 270) * Math.PI / 180;
                pointX = centerX - Math.Cos(ra) * raduis;
                pointY = centerY + raduis - Math.Sin(ra) * raduis;
            }
            else
            {
                // A full turn ends 0.001 left of the start, because an arc whose end equals its
                // start draws nothing.
                IsLargeArc = true;
                pointX = centerX - 0.001;
                pointY = centerY;
            }

            var outerArc = new ArcSegment
            {
                Point = new Point(pointX, pointY),
                Size = new Size(raduis, raduis),
                IsLargeArc = IsLargeArc,
                RotationAngle = 0,
                SweepDirection = SweepDirection.Clockwise
            };
            PathSegmentCollection pathSegmentCollection = new PathSegmentCollection();
            pathSegmentCollection.Add(outerArc);
            PathFigure pathFigure = new PathFigure
            {
                StartPoint = new Point(centerX, centerY),
                Segments = pathSegmentCollection
            };
            PathFigureCollection pathFigureCollection = new PathFigureCollection();
            pathFigureCollection.Add(pathFigure);
            PathGeometry pathGeometry = new PathGeometry();
            pathGeometry.Figures = pathFigureCollection;

            myCycleProcessBar1.Data = pathGeometry;
            // Only an exact 360 closes the figure, by reparsing the geometry's string form with a
            // trailing z.
            if (angle == 360)
            {

                myCycleProcessBar1.Data = Geometry.Parse(myCycleProcessBar1.Data.ToString() + " z");
            }
        }
    }
}
