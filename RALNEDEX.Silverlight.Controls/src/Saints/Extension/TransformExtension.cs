using System.Windows;
using System.Windows.Media;

namespace RALNEDEX.Silverlight.Controls.Saints.Extension
{
    public static class TransformExtension
    {
        /// <summary>
        /// The matrix that the transform applies, read off where it sends the origin and the two unit points.
        /// </summary>
        public static Matrix GetMatrix(this Transform transform)
        {
            Point o = transform.Transform(new Point(0, 0));
            Point x = transform.Transform(new Point(1, 0));
            Point y = transform.Transform(new Point(0, 1));
            return new Matrix(x.X - o.X, x.Y - o.Y, y.X - o.X, y.Y - o.Y, o.X, o.Y);
        }
    }
}
