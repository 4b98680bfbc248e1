/*
 * Turns a GDL text into figures of one PathGeometry that the constructor adds to a caller-supplied
 * GeometryGroup. Execute splits the text into words and uses reflection to match each command word
 * to the public methods marked with GDLCommandAttribute. It picks the overload whose parameters
 * the following words fill, then invokes it. The drawing methods share a pen position
 * (_CurrentPoint), an accumulated translation (_CurrentTransform) whose image of (0,0) is cached
 * in _Origin, a rotation centre, and a lazily created current figure. Relative commands are
 * measured from _Origin, absolute "To" commands from the plain coordinate space, and both keep
 * _Origin equal to the pen.
 */
namespace RALNEDEX.Silverlight.Controls.GDL
{
    using RALNEDEX.Silverlight.Controls.Saints.Extension;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Holds the drawing state for one run of GDL commands; every command appends to the same
    /// PathGeometry.
    /// </summary>
    internal class ProcessingContext
    {
        /// <summary>
        /// The path is added to the group immediately, so figures added later show up in the group
        /// without further wiring.
        /// </summary>
        public ProcessingContext(GeometryGroup group)
        {
            _Path = new PathGeometry();
            _Geometries = group;
            _Geometries.Children.Add(_Path);
        }

        /// <summary>
        /// Created on first use, so a command that only moves the pen never leaves an extra empty
        /// figure behind.
        /// </summary>
        private PathFigure CurrentFigure
        {
            get
            {
                if (_CurrentFigure == null)
                    NewFigure();
                return _CurrentFigure;
            }
        }

        /// <summary>
        /// Every new figure starts open and unfilled at the current origin; only Zip and ZipF
        /// change those flags.
        /// </summary>
        private void NewFigure()
        {
            _CurrentFigure = new PathFigure();
            _Path.Figures.Add(_CurrentFigure);
            _CurrentFigure.IsFilled = false;
            _CurrentFigure.IsClosed = false;
            // Resets the pen to the origin, so after any move the pen and _Origin are the same
            // point.
            _CurrentPoint = _CurrentFigure.StartPoint = _Origin;
        }

        /// <summary>
        /// Relative line: the offset is taken from the current origin, e.g. origin (10,10) and L 3
        /// 4 end the segment at (13,14).
        /// </summary>
        [GDLCommand("L", "LIN", "LINE")]
        public void Line(double offsetX, double offsetY)
        {
            Point dest = _CurrentTransform.Transform(new Point(offsetX, offsetY));
            LineSegment seg = new LineSegment { Point = dest };
            CurrentFigure.Segments.Add(seg);
            // Shifts the accumulated translation by the same offset, so the next relative command
            // starts from dest.
            Translate(offsetX, offsetY);
            _CurrentPoint = dest;
        }

        /// <summary>
        /// Polar form with an extra rotation in degrees. Pure vertical or horizontal offsets keep
        /// their own axis. Otherwise the offset's own angle is added, e.g. (3,4) with angle 0
        /// becomes length 5 at about 53.13 degrees, which lands at +3,+4 again.
        /// </summary>
        [GDLCommand("L", "LIN", "LINE")]
        public void Line(double offsetX, double offsetY, double angle)
        {
            if (offsetX == 0)
            {
                VerticalLine(offsetY, angle);
            }
            else if (offsetY == 0)
            {
                HorizontalLine(offsetX, angle);
            }
            else
            {
                angle += Math.Atan2(offsetY, offsetX) * 180 / Math.PI;
                double length = Math.Sqrt(offsetX * offsetX + offsetY * offsetY);
                HorizontalLine(length, angle);
            }
        }

        /// <summary>
        /// Absolute line: the end point is used as given, without the accumulated transform.
        /// </summary>
        [GDLCommand("LT", "LINT", "LINETO")]
        public void LineTo(double x, double y)
        {
            LineSegment seg = new LineSegment { Point = new Point(x, y) };
            CurrentFigure.Segments.Add(seg);
            // Moves the translation by the pen's displacement rather than to (x,y), which keeps
            // _Origin equal to the new pen position.
            Translate(x - _CurrentPoint.X, y - _CurrentPoint.Y);
            _CurrentPoint = new Point(x, y);
        }

        [GDLCommand("H", "LH")]
        public void HorizontalLine(double length)
        {
            HorizontalLine(length, 0);
        }

        /// <summary>
        /// Angle is in degrees, measured from the positive X axis; angle 0 draws straight along X.
        /// </summary>
        [GDLCommand("H", "LH")]
        public void HorizontalLine(double length, double angle)
        {
            double radians = angle / 180 * Math.PI;
            LineTo(_CurrentPoint.X + length * Math.Cos(radians), _CurrentPoint.Y + length * Math.Sin(radians));
        }

        [GDLCommand("V", "LV")]
        public void VerticalLine(double length)
        {
            VerticalLine(length, 0);
        }

        /// <summary>
        /// With angle 0 the line runs along +Y: the pen goes from (x,y) to (x, y+length). Other
        /// angles rotate that direction, hence the -sin on X.
        /// </summary>
        [GDLCommand("V", "LV")]
        public void VerticalLine(double length, double angle)
        {
            double radians = angle / 180 * Math.PI;
            LineTo(_CurrentPoint.X - length * Math.Sin(radians), _CurrentPoint.Y + length * Math.Cos(radians));
        }

        /// <summary>
        /// Draws a spoke to the rotation centre, then moves back. The pen returns to its start, but
        /// in a new figure.
        /// </summary>
        [GDLCommand("LC")]
        public void LineToCenter()
        {
            Point start = _CurrentPoint;
            LineTo(_RotateCenter.X, _RotateCenter.Y);
            // MoveTo keeps the spoke's figure because it already has a segment, and opens a new
            // figure at the start point.
            MoveTo(start.X, start.Y);
        }

        /// <summary>
        /// Shorter overloads default to a clockwise, small arc with no rotation.
        /// </summary>
        [GDLCommand("A", "ARC")]
        public void Arc(double offsetX, double offsetY, double radiusX, double radiusY)
        {
            Arc(offsetX, offsetY, radiusX, radiusY, 0, 0, 0);
        }

        [GDLCommand("A", "ARC")]
        public void Arc(double offsetX, double offsetY, double radiusX, double radiusY, int sweepDirection)
        {
            Arc(offsetX, offsetY, radiusX, radiusY, sweepDirection, 0, 0);
        }

        [GDLCommand("A", "ARC")]
        public void Arc(double offsetX, double offsetY, double radiusX, double radiusY, int sweepDirection, int isLargeArc)
        {
            Arc(offsetX, offsetY, radiusX, radiusY, sweepDirection, isLargeArc, 0);
        }

        /// <summary>
        /// Relative arc: the end point is offset from the current origin, like Line; angle is the
        /// ellipse's X-axis rotation passed straight to the segment.
        /// </summary>
        [GDLCommand("A", "ARC")]
        public void Arc(double offsetX, double offsetY, double radiusX, double radiusY, int sweepDirection, int isLargeArc, double angle)
        {
            ArcSegment seg = new ArcSegment();
            Point dest = _CurrentTransform.Transform(new Point(offsetX, offsetY));
            // Only the value 1 selects a large arc; any other integer gives a small one.
            seg.IsLargeArc = isLargeArc == 1;
            seg.Point = dest;
            seg.RotationAngle = angle;
            seg.Size = new Size(radiusX, radiusY);
            // Only 1 means counterclockwise; 0 or any other value means clockwise.
            seg.SweepDirection = sweepDirection == 1 ? SweepDirection.Counterclockwise : SweepDirection.Clockwise;
            CurrentFigure.Segments.Add(seg);
            Translate(offsetX, offsetY);
            _CurrentPoint = dest;
        }

        [GDLCommand("AT", "ARCTO")]
        public void ArcTo(double x, double y, double radiusX, double radiusY)
        {
            ArcTo(x, y, radiusX, radiusY, 0, 0, 0);
        }

        [GDLCommand("AT", "ARCTO")]
        public void ArcTo(double x, double y, double radiusX, double radiusY, int sweepDirection)
        {
            ArcTo(x, y, radiusX, radiusY, sweepDirection, 0, 0);
        }

        [GDLCommand("AT", "ARCTO")]
        public void ArcTo(double x, double y, double radiusX, double radiusY, int sweepDirection, int isLargeArc)
        {
            ArcTo(x, y, radiusX, radiusY, sweepDirection, isLargeArc, 0);
        }

        /// <summary>
        /// Absolute counterpart of Arc: the end point is not passed through the accumulated
        /// transform.
        /// </summary>
        [GDLCommand("AT", "ARCTO")]
        public void ArcTo(double x, double y, double radiusX, double radiusY, int sweepDirection, int isLargeArc, double angle)
        {
            ArcSegment seg = new ArcSegment();
            Point dest = new Point(x, y);
            seg.IsLargeArc = isLargeArc == 1;
            seg.Point = dest;
            seg.RotationAngle = angle;
            seg.Size = new Size(radiusX, radiusY);
            seg.SweepDirection = sweepDirection == 1 ? SweepDirection.Counterclockwise : SweepDirection.Clockwise;
            CurrentFigure.Segments.Add(seg);
            Translate(x - _CurrentPoint.X, y - _CurrentPoint.Y);
            _CurrentPoint = dest;
        }

        /// <summary>
        /// Both control points are offsets from the same origin as the end point, not from each
        /// other.
        /// </summary>
        [GDLCommand("CB")]
        public void CubicBezier(double offsetX, double offsetY, double controlOffsetX1, double controlOffsetY1, double controlOffsetX2, double controlOffsetY2)
        {
            Point dest = _CurrentTransform.Transform(new Point(offsetX, offsetY));
            Point control1 = _CurrentTransform.Transform(new Point(controlOffsetX1, controlOffsetY1));
            Point control2 = _CurrentTransform.Transform(new Point(controlOffsetX2, controlOffsetY2));
            BezierSegment seg = new BezierSegment();
            seg.Point1 = control1;
            seg.Point2 = control2;
            seg.Point3 = dest;
            CurrentFigure.Segments.Add(seg);
            Translate(offsetX, offsetY);
            _CurrentPoint = dest;
        }

        /// <summary>
        /// All three points are absolute coordinates.
        /// </summary>
        [GDLCommand("CBT")]
        public void CubicBezierTo(double x, double y, double controlX1, double controlY1, double controlX2, double controlY2)
        {
            Point dest = new Point(x, y);
            Point control1 = new Point(controlX1, controlY1);
            Point control2 = new Point(controlX2, controlY2);
            BezierSegment seg = new BezierSegment();
            seg.Point1 = control1;
            seg.Point2 = control2;
            seg.Point3 = dest;
            CurrentFigure.Segments.Add(seg);
            Translate(x - _CurrentPoint.X, y - _CurrentPoint.Y);
            _CurrentPoint = dest;
        }

        /// <summary>
        /// The control point is an offset from the current origin, as is the end point.
        /// </summary>
        [GDLCommand("QB")]
        public void QuadraticBezier(double offsetX, double offsetY, double controlOffsetX, double controlOffsetY)
        {
            Point dest = _CurrentTransform.Transform(new Point(offsetX, offsetY));
            Point control = _CurrentTransform.Transform(new Point(controlOffsetX, controlOffsetY));
            var seg = new QuadraticBezierSegment();
            seg.Point1 = control;
            seg.Point2 = dest;
            CurrentFigure.Segments.Add(seg);
            Translate(offsetX, offsetY);
            _CurrentPoint = dest;
        }

        /// <summary>
        /// Absolute quadratic curve; the pen ends at (x,y).
        /// </summary>
        [GDLCommand("QBT")]
        public void QuadraticBezierTo(double x, double y, double controlX, double controlY)
        {
            Point dest = new Point(x, y);
            Point control = new Point(controlX, controlY);
            var seg = new QuadraticBezierSegment();
            seg.Point1 = control;
            seg.Point2 = dest;
            CurrentFigure.Segments.Add(seg);
            Translate(x - _CurrentPoint.X, y - _CurrentPoint.Y);
            _CurrentPoint = dest;
        }

        /// <summary>
        /// Relative move: shifts the origin by the offset and starts a new figure there without
        /// drawing anything.
        /// </summary>
        [GDLCommand("M", "MOV", "MOVE")]
        public void Move(double offsetX, double offsetY)
        {
            Translate(offsetX, offsetY);
            // A figure with no segments is dropped before the new one starts, so repeated moves do
            // not pile up empty figures.
            if (CurrentFigure.Segments.Count == 0)
                _Path.Figures.Remove(CurrentFigure);
            NewFigure();
        }

        /// <summary>
        /// Same polar decomposition as the three-argument Line, but only moves the pen.
        /// </summary>
        [GDLCommand("M", "MOV", "MOVE")]
        public void Move(double offsetX, double offsetY, double angle)
        {
            if (offsetX == 0)
            {
                MoveVertical(offsetY, angle);
                return;
            }
            else if (offsetY == 0)
            {
                MoveHorizontal(offsetX, angle);
                return;
            }
            else
            {
                angle += Math.Atan2(offsetY, offsetX) * 180 / Math.PI;
                double length = Math.Sqrt(offsetX * offsetX + offsetY * offsetY);
                MoveHorizontal(length, angle);
            }
        }

        [GDLCommand("MH")]
        public void MoveHorizontal(double offsetX)
        {
            MoveHorizontal(offsetX, 0);
        }

        /// <summary>
        /// Angle is in degrees from the X axis; the move is measured from the current pen, not from
        /// the origin.
        /// </summary>
        [GDLCommand("MH")]
        public void MoveHorizontal(double offsetX, double angle)
        {
            // Undoes the current translation; since only translations are appended here, the
            // origin returns to (0,0). The next Translate then lands on an absolute point.
            Translate(-_Origin.X, -_Origin.Y);
            double radians = angle / 180 * Math.PI;
            // With the origin at (0,0), this translation puts the new origin at pen + offset
            // rotated by angle; e.g. pen (5,5), offset 10, angle 90 gives (5,15).
            Translate(_CurrentPoint.X + offsetX * Math.Cos(radians), _CurrentPoint.Y + offsetX * Math.Sin(radians));

            if (CurrentFigure.Segments.Count == 0)
                _Path.Figures.Remove(CurrentFigure);
            NewFigure();
        }

        [GDLCommand("MV")]
        public void MoveVertical(double offsetY)
        {
            MoveVertical(offsetY, 0);
        }

        /// <summary>
        /// Vertical counterpart of MoveHorizontal; with angle 0 it moves the pen by offsetY along
        /// +Y.
        /// </summary>
        [GDLCommand("MV")]
        public void MoveVertical(double offsetY, double angle)
        {
            Translate(-_Origin.X, -_Origin.Y);
            double radians = angle / 180 * Math.PI;
            Translate(_CurrentPoint.X - offsetY * Math.Sin(radians), _CurrentPoint.Y + offsetY * Math.Cos(radians));
            if (CurrentFigure.Segments.Count == 0)
                _Path.Figures.Remove(CurrentFigure);
            NewFigure();
        }

        /// <summary>
        /// Absolute move: reset the translation to the plain origin, then translate to (x,y), so
        /// the new figure starts exactly at (x,y).
        /// </summary>
        [GDLCommand("MT", "MOVT", "MOVETO")]
        public void MoveTo(double x, double y)
        {
            Translate(-_Origin.X, -_Origin.Y);
            Translate(x, y);
            if (CurrentFigure.Segments.Count == 0)
                _Path.Figures.Remove(CurrentFigure);
            NewFigure();
        }

        [GDLCommand("MC")]
        public void MoveToCenter()
        {
            MoveTo(_RotateCenter.X, _RotateCenter.Y);
        }

        /// <summary>
        /// Rotates the pen about the rotation centre by angle degrees and moves there without
        /// drawing. With centre (0,0) and pen (10,0), 90 degrees moves the pen to (0,10).
        /// </summary>
        [GDLCommand("ROT", "MR")]
        public void Rotate(double angle)
        {
            RotateTransform rt = new RotateTransform { CenterX = _RotateCenter.X, CenterY = _RotateCenter.Y, Angle = angle };
            Point currentPoint = rt.Transform(_CurrentPoint);
            MoveTo(currentPoint.X, currentPoint.Y);
        }

        /// <summary>
        /// Only this command sets the rotation centre; until then LC, MC and ROT use (0,0).
        /// </summary>
        [GDLCommand("CNT")]
        public void Center()
        {
            _RotateCenter = _CurrentPoint;
        }

        [GDLCommand("R", "REC", "RECTANGLE")]
        public void Rectangle(double width)
        {
            Rectangle(width, width, 0);
        }

        [GDLCommand("R", "REC", "RECTANGLE")]
        public void Rectangle(double width, double height)
        {
            Rectangle(width, height, 0);
        }

        /// <summary>
        /// Draws a closed outline as a separate figure centred on the pen. It leaves the pen and
        /// the current figure unchanged, so drawing continues where it was.
        /// </summary>
        [GDLCommand("R", "REC", "RECTANGLE")]
        public void Rectangle(double width, double height, double rotateAngle)
        {
            // Corners run from the top-left, e.g. pen (10,10), width 4, height 2 gives (8,9),
            // (12,9), (12,11), (8,11).
            Point p1 = new Point(_CurrentPoint.X - width / 2, _CurrentPoint.Y - height / 2);
            Point p2 = new Point(p1.X + width, p1.Y);
            Point p3 = new Point(p1.X + width, p1.Y + height);
            Point p4 = new Point(p1.X, p1.Y + height);
            // The rectangle rotates about its own centre, which is the pen, by rotateAngle
            // degrees.
            RotateTransform rt = new RotateTransform { CenterX = _CurrentPoint.X, CenterY = _CurrentPoint.Y, Angle = rotateAngle };
            var pt1 = rt.Transform(p1);
            var pt2 = rt.Transform(p2);
            var pt3 = rt.Transform(p3);
            var pt4 = rt.Transform(p4);
            PathFigure pf = new PathFigure();
            pf.IsFilled = false;
            pf.IsClosed = false;
            _Path.Figures.Add(pf);
            pf.StartPoint = pt1;
            LineSegment seg1 = new LineSegment { Point = pt2 };
            LineSegment seg2 = new LineSegment { Point = pt3 };
            LineSegment seg3 = new LineSegment { Point = pt4 };
            // The fourth side returns to the first corner, so the outline looks closed even though
            // IsClosed stays false.
            LineSegment seg4 = new LineSegment { Point = pt1 };
            pf.Segments.Add(seg1);
            pf.Segments.Add(seg2);
            pf.Segments.Add(seg3);
            pf.Segments.Add(seg4);
        }

        [GDLCommand("E", "ELP", "ELLIPSE")]
        public void Ellipse(double radius)
        {
            Ellipse(radius, radius, 0);
        }

        [GDLCommand("E", "ELP", "ELLIPSE")]
        public void Ellipse(double radiusX, double radiusY)
        {
            Ellipse(radiusX, radiusY, 0);
        }

        /// <summary>
        /// Draws the ellipse as a separate figure centred on the pen, made of two half arcs between
        /// the ends of its rotated X axis. The pen and the current figure are left as they were.
        /// </summary>
        [GDLCommand("E", "ELP", "ELLIPSE")]
        public void Ellipse(double radiusX, double radiusY, double rotateAngle)
        {
            var p1 = new Point(_CurrentPoint.X - radiusX, _CurrentPoint.Y);
            var p2 = new Point(_CurrentPoint.X + radiusX, _CurrentPoint.Y);
            RotateTransform rt = new RotateTransform { CenterX = _CurrentPoint.X, CenterY = _CurrentPoint.Y, Angle = rotateAngle };
            var pt1 = rt.Transform(p1);
            var pt2 = rt.Transform(p2);
            PathFigure pf = new PathFigure();
            pf.IsFilled = false;
            pf.IsClosed = false;
            _Path.Figures.Add(pf);
            pf.StartPoint = pt1;
            // Both halves pass the same rotation to the arc, so the ellipse's axes turn together
            // with its end points.
            ArcSegment seg1 = new ArcSegment { Size = new Size(radiusX, radiusY), Point = pt2, RotationAngle = rotateAngle };
            ArcSegment seg2 = new ArcSegment { Size = new Size(radiusX, radiusY), Point = pt1, RotationAngle = rotateAngle };
            pf.Segments.Add(seg1);
            pf.Segments.Add(seg2);
        }

        /// <summary>
        /// Closes the current figure back to its start and begins a new one at the current origin.
        /// </summary>
        [GDLCommand("Z", "ZIP")]
        public void Zip()
        {
            _CurrentFigure.IsClosed = true;
            NewFigure();
        }

        /// <summary>
        /// Like Zip, but also fills the figure it closes.
        /// </summary>
        [GDLCommand("ZF", "ZIPF")]
        public void ZipF()
        {
            _CurrentFigure.IsClosed = true;
            _CurrentFigure.IsFilled = true;
            NewFigure();
        }

        /// <summary>
        /// Maps the vector through the current transform and appends the resulting shift. For the
        /// translations used here, this is simply the vector (x,y) added to the origin.
        /// </summary>
        private void Translate(double x, double y)
        {
            Point p = _CurrentTransform.Transform(new Point(x, y));
            AppendTransform(new TranslateTransform { X = p.X - _Origin.X, Y = p.Y - _Origin.Y });
        }

        /// <summary>
        /// Combines the stored matrix with the new one through Helper.AppendMatrix and replaces the
        /// transform.
        /// </summary>
        private void AppendTransform(Transform transform)
        {
            Matrix matrix = _CurrentTransform.GetMatrix();
            matrix = Helper.AppendMatrix(matrix, transform.GetMatrix());
            _CurrentTransform = new MatrixTransform { Matrix = matrix };
            // Caches where (0,0) now lands; relative commands and new figures read this value.
            _Origin = _CurrentTransform.Transform(new Point(0, 0));
        }

        /// <summary>
        /// The current transform's image of (0,0); relative commands measure from it.
        /// </summary>
        private Point _Origin = new Point(0, 0);

        /// <summary>
        /// Pen position after the last command; the absolute commands compute their translation
        /// from it.
        /// </summary>
        private Point _CurrentPoint = new Point(0, 0);

        /// <summary>
        /// Pivot for ROT, target of LC and MC.
        /// </summary>
        private Point _RotateCenter = new Point(0, 0);

        /// <summary>
        /// Null until first read through CurrentFigure.
        /// </summary>
        private PathFigure _CurrentFigure;

        private PathGeometry _Path;

        private GeometryGroup _Geometries;

        /// <summary>
        /// Starts as identity; AppendTransform replaces it after every translation.
        /// </summary>
        private Transform _CurrentTransform = Helper.GetIdentityTransform();

        /// <summary>
        /// One overload under consideration while Execute reads words, with the argument values
        /// converted so far.
        /// </summary>
        private class CandidateMethod
        {
            private object _Target;

            public CandidateMethod(object target)
            {
                _Target = target;
            }

            public MethodInfo Method { get; set; }

            public List<object> ParameterValues { get; set; }

            /// <summary>
            /// Any failure is swallowed and returns null, including a call with too few collected
            /// arguments, so such a command is silently skipped.
            /// </summary>
            public object Invoke()
            {
                try
                {
                    return Method.Invoke(_Target, ParameterValues.ToArray());
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Gathers every public method whose first GDLCommandAttribute matches the word; each gets
        /// an empty argument list.
        /// </summary>
        private List<CandidateMethod> FindOperations(string name)
        {
            var allMethods = this.GetType().GetMethods();
            IEnumerable<CandidateMethod> candidateMethods = from m in allMethods
                                                            where m.IsDefined(typeof(GDLCommandAttribute), false)
                                                            where m.GetCustomAttributes(typeof(GDLCommandAttribute), false).OfType<GDLCommandAttribute>().First().MatchCommand(name)
                                                            select new CandidateMethod(this) { Method = m, ParameterValues = new List<object>() };
            // Most parameters first. A word that fails for one overload then drops the longer
            // overloads before the shorter ones, and the last survivor is the one Execute runs.
            return candidateMethods.OrderByDescending(o => o.Method.GetParameters().Length).ToList();
        }

        /// <summary>
        /// Words after a command fill its overloads' parameters one by one. The first word no
        /// surviving overload can take ends that command and is itself read as the next command
        /// name.
        /// </summary>
        public void Execute(string gdl)
        {
            string cleanupString = GDLGeometry.CleanupGDL(gdl);
            // Splits on any run of spaces, tabs or line breaks and drops empty pieces.
            string[] words = Regex.Split(cleanupString, @"[ \r\n\t]+").Where(v => !string.IsNullOrWhiteSpace(v)).Select(v => v.Trim()).ToArray();
            Queue<string> wordQueue = new Queue<string>(words);
            List<CandidateMethod> candidateMethods = new List<CandidateMethod>();
            CandidateMethod method = null;
            int cnt = 0;
            string instruction = "";
            while (wordQueue.Count != 0)
            {
                instruction = wordQueue.Dequeue();
                cnt++;

                // Iterates over a copy because failing candidates are removed from the list inside
                // the loop.
                foreach (CandidateMethod m in candidateMethods.ToList())
                {
                    try
                    {
                        // Reading past an overload's last parameter throws, just like a failed
                        // conversion, so a surplus word removes that overload. Invariant culture
                        // means "1.5" always parses with a dot, and an int parameter rejects
                        // "1.0".
                        var parameterInfo = m.Method.GetParameters()[cnt - 1];
                        m.ParameterValues.Add(Convert.ChangeType(instruction, parameterInfo.ParameterType, CultureInfo.InvariantCulture));
                    }
                    catch (Exception )
                    {
                        // The candidate removed last becomes the one to run, e.g. for "L 3 4 LT"
                        // the two-argument Line, run with (3, 4).
                        candidateMethods.Remove(m);
                        if (candidateMethods.Count == 0)
                            method = m;
                    }
                }
                // Runs the finished command before the current word is looked up as the next
                // command.
                if (method != null)
                {
                    method.Invoke();
                    method = null;
                }

                // The current word is now read as a command name, and the argument counter
                // restarts for its overloads.
                if (candidateMethods.Count == 0)
                {
                    candidateMethods = FindOperations(instruction);
                    if (candidateMethods.Count == 0)
                    {
                        // An unknown command word silently ends processing; the remaining words
                        // are ignored.
                        return;
                    }
                    else
                    {
                        cnt = 0;
                    }
                }
            }
            // At the end of input the list is ordered by parameter count, so the shortest
            // surviving overload runs. If it got too few values, Invoke swallows the error.
            var lastItem = candidateMethods.LastOrDefault();
            if (lastItem != null)
                lastItem.Invoke();
        }
    }
}
