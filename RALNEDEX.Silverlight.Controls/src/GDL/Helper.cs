/*
 * Provides small transform helpers: an identity MatrixTransform, and composition of two matrices
 * through a TransformGroup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RALNEDEX.Silverlight.Controls.GDL
{
    public static class Helper 
    {

        public static Transform GetIdentityTransform()
        {
            return new MatrixTransform()
            {
                Matrix = new Matrix(1, 0, 0, 1, 0, 0)
            };
        }

        public static Matrix AppendMatrix(Matrix m1, Matrix m2)
        {
            var m1trans = new MatrixTransform { Matrix = m1 };
            var m2trans = new MatrixTransform { Matrix = m2 };
            var tg = new TransformGroup();
            tg.Children.Add(m1trans);
            tg.Children.Add(m2trans);
            // The group's Value applies m1 first and then m2, so a translation by 10 followed by a
            // scale of 2 gives an offset of 20.
            return tg.Value;
        }
    }
}
