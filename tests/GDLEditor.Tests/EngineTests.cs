/*
 * These tests run GDL text through the engine by attaching it to a Path with GDLGeometry.SetGDL,
 * or through GDLPath. They compare the drawn figures with points traced by hand from the current
 * point. Most commands are relative, so each expected point is the previous one plus the command's
 * numbers, while MT fixes a point that later commands return or turn to. Each test builds its own
 * Path, so no state carries between them.
 */
using System.Linq;
using System.Windows.Media;
using System.Windows.Shapes;
using RALNEDEX.Silverlight.Controls.GDL;
using Xunit;
using static GDLEditor.Tests.Draw;

namespace GDLEditor.Tests
{
    /// <summary>The GDL engine, reached as the app reaches it: GDL set on a Path, figures read off its Data.</summary>
    public class EngineTests
    {
        /// <summary>
        /// A new Path for each call, so one test's text never draws into another's figures.
        /// </summary>
        private static Path Gdl(string gdl)
        {
            var path = new Path();
            GDLGeometry.SetGDL(path, gdl);
            return path;
        }

        [Fact]
        public void GdlOfAShapeBecomesItsGeometry()
        {
            // The expected points show that the text after "#" is skipped and that LOOP 2 repeats
            // L 10 0 twice: 10,10 to 20,10 to 30,10.
            var shape = new GDLPath(100, 100) { GDL = "MT 10,10 # two steps\r\nLOOP 2 L 10 0 LOOPEND" };
            Lines(shape.Path, new double[] { 10, 10, 20, 10, 30, 10 });
        }

        [Fact]
        public void LinesDrawFromTheCurrentPoint()
        {
            Path path = Gdl("MT 10 10 CNT L 10 20 L 3 4 0 LT 100 100 H 10 90 V 10 90 L 0 10 90 LC");
            // Traced: L 10 20 from 10,10 gives 20,30, and L 3 4 0 gives 23,34. LT goes to 100,100.
            // H 10 90 gives 100,110, V 10 90 gives 90,110 and L 0 10 90 gives 80,110. LC returns
            // to 10,10, and a second, empty figure stays at 80,110.
            Lines(path, new double[] { 10, 10, 20, 30, 23, 34, 100, 100, 100, 110, 90, 110, 80, 110, 10, 10 }, new double[] { 80, 110 });
            var slanted = (LineSegment)Figures(path)[0].Segments[1];
            // The step from 20,30 to 23,34 is 3 across and 4 down, and atan2(4,3) is 53.13
            // degrees.
            Assert.Equal(53.13, System.Math.Atan2(slanted.Point.Y - 30, slanted.Point.X - 20) * 180 / System.Math.PI, 2);
            // With no MT, the current point starts at 0,0.
            Lines(Gdl("L -3 4 0"), new double[] { 0, 0, -3, 4 });
        }

        [Fact]
        public void MovesStartFiguresAndDropEmptyOnes()
        {
            Path path = Gdl("MT 50 50 CNT M 10 10 L 5 0 MH 10 MV 10 L 5 0 MC L 0 5");
            // M 10 10 from 50,50 starts a figure at 60,60. MH 10 then MV 10 from 65,60 reach 75,70
            // with no figure of their own, and MC goes back to 50,50.
            Lines(path, new double[] { 60, 60, 65, 60 }, new double[] { 75, 70, 80, 70 }, new double[] { 50, 50, 50, 55 });
            Lines(Gdl("M -3 4 0 L 1 0"), new double[] { -3, 4, -2, 4 });
        }

        [Fact]
        public void RotationTurnsAboutTheCentre()
        {
            Path path = Gdl("MT 150 150 CNT MH 80 ROT 90 LC ROT 90 LC");
            // Each ROT 90 turns the current point a quarter turn about 150,150: 230,150 becomes
            // 150,230 and then 70,150. Each LC then draws back to the centre.
            Lines(path, new double[] { 150, 230, 150, 150 }, new double[] { 70, 150, 150, 150 }, new double[] { 70, 150 });
        }

        [Fact]
        public void ArcsAndCurvesEndWhereTheNextCommandStarts()
        {
            Path path = Gdl("MT 100 100 AT 200 100 50 50 L 10 0 A 10 0 5 5 1 1 A 10 0 5 6 2 0 30 CB 10 0 1 1 2 2 " +
                            "CBT 300 100 250 50 260 60 L 0 10 QB 10 0 5 5 QBT 400 110 350 110 L 10 0");
            // Segment order: 0 AT, 1 line, 2 and 3 the A arcs, 4 CB, 5 CBT, 6 line, 7 QB, 8 QBT, 9
            // line.
            Lines(path, new double[] { 100, 100, 200, 100, 210, 100, 220, 100, 230, 100, 240, 100, 300, 100, 300, 110, 310, 110, 400, 110, 410, 110 });
            var segments = Figures(path)[0].Segments;
            var arcTo = (ArcSegment)segments[0];
            var large = (ArcSegment)segments[2];
            var small = (ArcSegment)segments[3];
            Assert.Equal((SweepDirection.Clockwise, false, 50.0), (arcTo.SweepDirection, arcTo.IsLargeArc, arcTo.Size.Width));
            Assert.Equal((SweepDirection.Counterclockwise, true), (large.SweepDirection, large.IsLargeArc));
            Assert.Equal((SweepDirection.Clockwise, false, 30.0, 6.0), (small.SweepDirection, small.IsLargeArc, small.RotationAngle, small.Size.Height));
            var cubic = (BezierSegment)segments[4];
            // CB's control points are relative to 230,100, so 1 1 gives 231,101 and 2 2 gives
            // 232,102, and its end 10 0 gives 240,100.
            At(231, 101, cubic.Point1);
            At(232, 102, cubic.Point2);
            var cubicTo = (BezierSegment)segments[5];
            At(250, 50, cubicTo.Point1);
            At(260, 60, cubicTo.Point2);
            // QB starts at 300,110, so its control point 5 5 lands at 305,115.
            At(305, 115, ((QuadraticBezierSegment)segments[7]).Point1);
            At(350, 110, ((QuadraticBezierSegment)segments[8]).Point1);
        }

        [Fact]
        public void ShapesAreOwnFiguresAroundTheCurrentPoint()
        {
            Path path = Gdl("MT 50 50 R 20 10 90 E 10 5 30 L 10 0");
            // R 20 10 90 becomes a rectangle 10 wide and 20 tall around 50,50. E 10 5 30 runs
            // between the ends of its long axis turned 30 degrees: 50 ∓ 10·cos30, 50 ∓ 10·sin30.
            // The current point stays at 50,50, so L 10 0 extends the first figure.
            Lines(path, new double[] { 50, 50, 60, 50 }, new double[] { 55, 40, 55, 60, 45, 60, 45, 40, 55, 40 },
                  new double[] { 50 - 10 * System.Math.Sqrt(3) / 2, 45, 50 + 10 * System.Math.Sqrt(3) / 2, 55, 50 - 10 * System.Math.Sqrt(3) / 2, 45 });
            var half = (ArcSegment)Figures(path)[2].Segments[0];
            Assert.Equal((10.0, 5.0, 30.0), (half.Size.Width, half.Size.Height, half.RotationAngle));
        }

        [Fact]
        public void ZipClosesAndZipFFills()
        {
            Path path = Gdl("L 10 0 L 0 10 Z L 10 0 L 0 10 ZF");
            // Z closes the first figure. ZF closes and fills the second, and an open, empty figure
            // remains at 20,20.
            Lines(path, new double[] { 0, 0, 10, 0, 10, 10 }, new double[] { 10, 10, 20, 10, 20, 20 }, new double[] { 20, 20 });
            var figures = Figures(path);
            Assert.Equal(new[] { (true, false), (true, true), (false, false) }, figures.Select(f => (f.IsClosed, f.IsFilled)));
        }

        [Fact]
        public void TextRules()
        {
            // Commands in any case; "L 10" lacks a number and draws nothing; BOGUS ends the text.
            Path path = Gdl("mt 5 5 l 1 0 Lin 1 0 L 10 M 0 5 BOGUS L 7 7");
            // Traced: l 1 0 reaches 6,5 and "Lin 1 0" reaches 7,5. M 0 5 from 7,5 leaves an empty
            // figure at 7,10, and L 7 7 after BOGUS never draws.
            Lines(path, new double[] { 5, 5, 6, 5, 7, 5 }, new double[] { 7, 10 });
        }
    }
}
