/*
 * Helpers the tests share to read back what a Path drew and to find controls by walking the
 * element tree. Figures unwraps a Path's Data as a GeometryGroup that must hold exactly one
 * PathGeometry. Lines compares every figure's start point and each segment's end point, which End
 * reads by segment type, and At checks them to six decimal places. Tree lists an element and
 * everything below it, depth first, so Button can find a button by its text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Xunit;

// The stand-in's application, dispatcher and open popups are shared, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GDLEditor.Tests
{
    internal static class Draw
    {
        /// <summary>The figures that a Path's GDL drew.</summary>
        public static List<PathFigure> Figures(Path path)
        {
            // Single throws when the group holds no geometry or more than one, so the test fails
            // instead of reading the wrong geometry.
            return ((PathGeometry)((GeometryGroup)path.Data).Children.Single()).Figures;
        }

        public static void At(double x, double y, Point point)
        {
            // Six decimal places absorbs the rounding left by the sines and cosines of rotated and
            // elliptical shapes.
            Assert.Equal(x, point.X, 6);
            Assert.Equal(y, point.Y, 6);
        }

        public static Point End(PathSegment segment)
        {
            switch (segment)
            {
                case LineSegment line: return line.Point;
                case ArcSegment arc: return arc.Point;
                case BezierSegment bezier: return bezier.Point3;
                // Every other segment is cast to QuadraticBezierSegment, so any other segment type
                // throws InvalidCastException.
                default: return ((QuadraticBezierSegment)segment).Point2;
            }
        }

        /// <summary>Each figure as its start point followed by its segments' end points.</summary>
        public static void Lines(Path path, params double[][] figures)
        {
            List<PathFigure> drawn = Figures(path);
            Assert.Equal(figures.Length, drawn.Count);
            for (int i = 0; i < figures.Length; i++)
            {
                // Each array is x,y pairs: the start point, then one pair per segment. For
                // example, {10,10,20,10,30,10} is three pairs, so the figure must have two
                // segments.
                Assert.Equal(figures[i].Length / 2 - 1, drawn[i].Segments.Count);
                At(figures[i][0], figures[i][1], drawn[i].StartPoint);
                for (int s = 0; s < drawn[i].Segments.Count; s++)
                    At(figures[i][2 * s + 2], figures[i][2 * s + 3], End(drawn[i].Segments[s]));
            }
        }

        public static IEnumerable<object> Tree(object element)
        {
            yield return element;
            // A Panel gives all its children, a ContentControl its Content and a Border its Child;
            // a null gives nothing, and any other element is a leaf.
            IEnumerable<object> children = (element as Panel)?.Children
                ?? new[] { (element as ContentControl)?.Content ?? (element as Border)?.Child }.Where(c => c != null);
            foreach (object child in children)
                foreach (object below in Tree(child))
                    yield return below;
        }

        public static Button Button(object root, string content)
        {
            // Single throws unless exactly one button in the tree has that text, and a button
            // whose Content is not a string throws on the cast.
            return Tree(root).OfType<Button>().Single(b => (string)b.Content == content);
        }
    }
}
