// Stand-in for Silverlight's System.Windows.Media: brushes hold their colour, geometry objects hold
// their values, and transforms compute for real (a point times the matrix, row-vector order).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls.Primitives;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }

        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }
    }

    /// <summary>
    /// Only five colours are defined in this stub; Silverlight's Colors also has others such as
    /// White, Green and Transparent, so those names find no property here.
    /// </summary>
    public static class Colors
    {
        public static Color Black => Color.FromArgb(255, 0, 0, 0);
        public static Color Blue => Color.FromArgb(255, 0, 0, 255);
        public static Color Gray => Color.FromArgb(255, 128, 128, 128);
        public static Color LightGray => Color.FromArgb(255, 211, 211, 211);
        public static Color Red => Color.FromArgb(255, 255, 0, 0);
    }

    public abstract class Brush : DependencyObject
    {
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush()
        {
        }

        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }

    public struct Matrix
    {
        public Matrix(double m11, double m12, double m21, double m22, double offsetX, double offsetY)
        {
            M11 = m11;
            M12 = m12;
            M21 = m21;
            M22 = m22;
            OffsetX = offsetX;
            OffsetY = offsetY;
        }

        public double M11 { get; set; }

        public double M12 { get; set; }

        public double M21 { get; set; }

        public double M22 { get; set; }

        public double OffsetX { get; set; }

        public double OffsetY { get; set; }

        internal static readonly Matrix Identity = new Matrix(1, 0, 0, 1, 0, 0);

        /// <summary>a, then b.</summary>
        internal static Matrix Multiply(Matrix a, Matrix b)
        {
            return new Matrix(a.M11 * b.M11 + a.M12 * b.M21, a.M11 * b.M12 + a.M12 * b.M22,
                              a.M21 * b.M11 + a.M22 * b.M21, a.M21 * b.M12 + a.M22 * b.M22,
                              a.OffsetX * b.M11 + a.OffsetY * b.M21 + b.OffsetX, a.OffsetX * b.M12 + a.OffsetY * b.M22 + b.OffsetY);
        }
    }

    public abstract class GeneralTransform : DependencyObject
    {
        internal abstract Matrix Affine { get; }

        public Point Transform(Point point)
        {
            Matrix m = Affine;
            return new Point(point.X * m.M11 + point.Y * m.M21 + m.OffsetX, point.X * m.M12 + point.Y * m.M22 + m.OffsetY);
        }
    }

    public abstract class Transform : GeneralTransform
    {
    }

    public class MatrixTransform : Transform
    {
        public Matrix Matrix { get; set; } = Matrix.Identity;

        internal override Matrix Affine => Matrix;
    }

    public class TranslateTransform : Transform
    {
        public double X { get; set; }

        public double Y { get; set; }

        internal override Matrix Affine => new Matrix(1, 0, 0, 1, X, Y);
    }

    public class ScaleTransform : Transform
    {
        public double ScaleX { get; set; } = 1;

        public double ScaleY { get; set; } = 1;

        public double CenterX { get; set; }

        public double CenterY { get; set; }

        internal override Matrix Affine => new Matrix(ScaleX, 0, 0, ScaleY, CenterX - ScaleX * CenterX, CenterY - ScaleY * CenterY);
    }

    /// <summary>Turns by Angle degrees about the centre, clockwise on the screen (Y runs down).</summary>
    public class RotateTransform : Transform
    {
        public double Angle { get; set; }

        public double CenterX { get; set; }

        public double CenterY { get; set; }

        internal override Matrix Affine
        {
            get
            {
                double radians = Angle * Math.PI / 180, cos = Math.Cos(radians), sin = Math.Sin(radians);
                return new Matrix(cos, sin, -sin, cos, CenterX - CenterX * cos + CenterY * sin, CenterY - CenterX * sin - CenterY * cos);
            }
        }
    }

    public class TransformGroup : Transform
    {
        public List<Transform> Children { get; } = new List<Transform>();

        /// <summary>The children applied in order.</summary>
        public Matrix Value => Children.Aggregate(Matrix.Identity, (m, t) => Matrix.Multiply(m, t.Affine));

        internal override Matrix Affine => Value;
    }

    public abstract class Geometry : DependencyObject
    {
    }

    public class GeometryGroup : Geometry
    {
        public List<Geometry> Children { get; } = new List<Geometry>();
    }

    public class PathGeometry : Geometry
    {
        public List<PathFigure> Figures { get; } = new List<PathFigure>();
    }

    public class PathFigure : DependencyObject
    {
        public Point StartPoint { get; set; }

        public bool IsFilled { get; set; } = true;

        public bool IsClosed { get; set; }

        public List<PathSegment> Segments { get; } = new List<PathSegment>();
    }

    public abstract class PathSegment : DependencyObject
    {
    }

    public class LineSegment : PathSegment
    {
        public Point Point { get; set; }
    }

    public enum SweepDirection
    {
        Counterclockwise,
        Clockwise
    }

    public class ArcSegment : PathSegment
    {
        public Point Point { get; set; }

        public Size Size { get; set; }

        public double RotationAngle { get; set; }

        public bool IsLargeArc { get; set; }

        public SweepDirection SweepDirection { get; set; }
    }

    public class BezierSegment : PathSegment
    {
        public Point Point1 { get; set; }

        public Point Point2 { get; set; }

        public Point Point3 { get; set; }
    }

    public class QuadraticBezierSegment : PathSegment
    {
        public Point Point1 { get; set; }

        public Point Point2 { get; set; }
    }

    public static class VisualTreeHelper
    {
        internal static readonly List<Popup> OpenPopups = new List<Popup>();

        /// <summary>The popups open now, such as a shown ChildWindow.</summary>
        public static IEnumerable<Popup> GetOpenPopups()
        {
            // Only popups added by ChildWindow.Show are listed in this stub; Silverlight lists
            // every Popup whose IsOpen is true, and this Popup has no IsOpen at all.
            return OpenPopups.ToList();
        }
    }
}
