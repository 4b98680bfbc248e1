using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace RALNEDEX.Silverlight.Controls.GDL
{
    public static class GDLGeometry
    {
        /// <summary>
        /// The GDL text of a Path. Every change draws the text anew as the Path's Data.
        /// </summary>
        public static readonly DependencyProperty GDLProperty =
            DependencyProperty.RegisterAttached("GDL", typeof(string), typeof(GDLGeometry), new PropertyMetadata(null, OnGDLChanged));

        public static void SetGDL(Path path, string value)
        {
            path.SetValue(GDLProperty, value);
        }

        private static void OnGDLChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GeometryGroup group = new GeometryGroup();
            new ProcessingContext(group).Execute(e.NewValue as string);
            ((Path)d).Data = group;
        }

        private static readonly Regex Loop = new Regex(@"\bLOOP\s+(\d+)\b((?:(?!\bLOOP\b).)*?)\bLOOPEND\b", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// Drops "#" comments to the end of their line, reads commas as spaces ("MT 200,100"), and writes
        /// the words of "LOOP n ... LOOPEND" n times, innermost loop first.
        /// </summary>
        public static string CleanupGDL(string gdl)
        {
            string text = Regex.Replace(gdl ?? string.Empty, "#.*", string.Empty).Replace(',', ' ');
            while (Loop.IsMatch(text))
                text = Loop.Replace(text, m => string.Concat(Enumerable.Repeat(m.Groups[2].Value + " ", int.Parse(m.Groups[1].Value))));
            return text;
        }
    }
}
