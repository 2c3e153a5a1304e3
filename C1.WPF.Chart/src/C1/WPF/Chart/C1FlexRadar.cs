/*
 * Provides a radar chart control on top of C1FlexChart. CreateChartRenderer builds a RadarRenderer
 * and keeps it in _rd. The IRadarChart members (Center, Radius, Convert, ConvertAngle, IsPolar)
 * all forward to that renderer, so they work only after the base class has called
 * CreateChartRenderer. ChartType, StartAngle and Reversed are dependency properties, and a change
 * to any of them goes through the shared PropertyChanged callback.
 */
using System;
using System.ComponentModel;

using System.Text;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using C1.Chart;
using C1.WPF.DX;
using System.Windows.Media.Effects;

namespace C1.WPF.Chart
{
    /// <summary>
    /// Draws a <see cref="C1FlexRadar"/> control.
    /// </summary>
    [ContentProperty("Series")]
    [System.ComponentModel.LicenseProvider()]
    public class C1FlexRadar : C1FlexChart, IRadarChart
    {
        /// <summary>
        /// Set only by CreateChartRenderer. Until then it is null, and every IRadarChart member
        /// that reads it would throw.
        /// </summary>
        private RadarRenderer _rd;

        _Point IRadarChart.Center
        {
            get
            {
                return _rd.Center;
            }
        }

        double IRadarChart.Radius
        {
            get
            {
                return _rd.Radius;
            }
        }

        C1.Chart.ChartType IChart.ChartType
        {
            get
            {
                // Maps the radar-specific enum onto the shared chart type. Area, Line, LineSymbols
                // and Scatter map one to one, and any other value falls back to Line.
                switch (ChartType)
                {
                    case RadarChartType.Area:
                        return C1.Chart.ChartType.Area;
                    case RadarChartType.Line:
                        return C1.Chart.ChartType.Line;
                    case RadarChartType.LineSymbols:
                        return C1.Chart.ChartType.LineSymbols;
                    case RadarChartType.Scatter:
                        return C1.Chart.ChartType.Scatter;
                    default:
                        return C1.Chart.ChartType.Line;
                }
            }
            // The setter ignores what it is given, so callers that go through IChart cannot change
            // the type; only the ChartType dependency property can.
            set
            {
            }
        }

        internal override ChartRenderer CreateChartRenderer()
        {
            // The renderer is stored as well as returned, so the interface members below can reach
            // the same instance the base class draws with.
            _rd = new RadarRenderer(this);
            return _rd;
        }

        _Point IRadarChart.Convert(_Point a)
        {
            // Converts a data point with the chart's current AxisX and AxisY, so the result
            // follows any change to those axes.
            return _rd.Convert(a, AxisX, AxisY);
        }

        double IRadarChart.ConvertAngle(double a)
        {
            return _rd.ConvertAngle(a);
        }

        bool IRadarChart.IsPolar
        {
            get { return _rd.IsPolar; }
        }

        /// <summary>
        /// Identifies the <see cref="ChartType"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ChartTypeProperty = DependencyProperty.Register("ChartType", 
            typeof(RadarChartType),
            typeof(C1FlexRadar),
            new PropertyMetadata(RadarChartType.Line, PropertyChanged));

        public RadarChartType ChartType
        {
            get { return (RadarChartType)GetValue(ChartTypeProperty); }
            set { SetValue(ChartTypeProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="StartAngle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register("StartAngle", typeof(double), typeof(C1FlexRadar),
            new PropertyMetadata(0.0, PropertyChanged));

        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="Reversed"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ReversedProperty = DependencyProperty.Register("Reversed", typeof(bool), typeof(C1FlexRadar),
            new PropertyMetadata(false, PropertyChanged));

        public bool Reversed
        {
            get { return (bool)GetValue(ReversedProperty); }
            set { SetValue(ReversedProperty, value); }
        }
    }
}
