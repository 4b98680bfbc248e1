/*
 * These tests start App through Plugin.Start, as the host does, and take MainPage as the root
 * visual. Helpers find named parts and read the list's ItemsSource as the GDLPath shapes. Select
 * goes through Plugin.Raise so the selection handler runs. The tests cover adding, selecting,
 * enabling, typed values flowing into the transforms of both the shape and the selection border,
 * the edit window round trip, deleting, loading examples, and reporting an error raised in a
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using SilverlightHost;
using Xunit;
using static GDLEditor.Tests.Draw;

namespace GDLEditor.Tests
{
    /// <summary>The shapes page as the host starts it, driven by clicks, choices and typed values.</summary>
    public class MainPageTests
    {
        private readonly MainPage page;

        /// <summary>
        /// xUnit runs this constructor for each test, so each test starts a new app and page. The
        /// tests run one at a time because the application they start is shared.
        /// </summary>
        public MainPageTests()
        {
            var app = new App();
            Plugin.Start(app);
            page = (MainPage)app.RootVisual;
        }

        private T Part<T>(string name)
        {
            return (T)page.FindName(name);
        }

        private ListBox List => Part<ListBox>("lstBox_Paths");

        /// <summary>
        /// Each read takes a fresh snapshot, so indexes follow the list after adds and deletes.
        /// </summary>
        private List<GDLPath> Shapes => ((IEnumerable<GDLPath>)List.ItemsSource).ToList();

        private void Select(int index)
        {
            // Setting the selection inside Raise lets the page's selection handler run.
            Plugin.Raise(() => List.SelectedItem = Shapes[index]);
        }

        [Fact]
        public void StartShowsMainPageWithItsNamedParts()
        {
            var parts = new Dictionary<string, Type>
            {
                ["canvas_BG"] = typeof(Canvas), ["border_Path"] = typeof(Border), ["borderBrush"] = typeof(SolidColorBrush),
                ["translateTran_PathBorder"] = typeof(TranslateTransform), ["scaleTran_PathBorder"] = typeof(ScaleTransform),
                ["rotateTran_PathBorder"] = typeof(RotateTransform), ["canvas_Tag"] = typeof(Canvas), ["lstBox_Paths"] = typeof(ListBox),
                ["grid_PathProperties"] = typeof(Grid), ["num_path_Width"] = typeof(NumericUpDown), ["num_path_Height"] = typeof(NumericUpDown),
                ["num_path_OffsetX"] = typeof(NumericUpDown), ["num_path_OffsetY"] = typeof(NumericUpDown), ["num_path_ScaleX"] = typeof(NumericUpDown),
                ["num_path_ScaleY"] = typeof(NumericUpDown), ["num_path_Rotation"] = typeof(NumericUpDown),
            };
            // IsType needs the exact type, and a missing name makes FindName return null, which
            // also fails.
            foreach (var part in parts)
                Assert.IsType(part.Value, page.FindName(part.Key));
            // The selection border sits on the same canvas as the shapes' paths.
            Assert.Contains(Part<Border>("border_Path"), Part<Canvas>("canvas_BG").Children);
        }

        [Fact]
        public void NewAddsNumberedGreyShapes()
        {
            Plugin.Click(Button(page, "New"));
            Plugin.Click(Button(page, "New"));
            // Shapes are named with numbers from 1, in the order they were created.
            Assert.Equal(new[] { "1", "2" }, Shapes.Select(s => s.Name));
            Assert.All(Shapes, s => Assert.Contains(s.Path, Part<Canvas>("canvas_BG").Children));
            Assert.All(Shapes, s => Assert.Equal(Colors.LightGray, ((SolidColorBrush)s.Fill).Color));
        }

        [Fact]
        public void SelectMarksTheShapeAndShowsItsValues()
        {
            Plugin.Click(Button(page, "New"));
            Plugin.Click(Button(page, "New"));
            Select(0);
            Select(1);
            // Selecting shape 1 after shape 0 resets 0's stroke to black, so only the selected
            // shape is red.
            Assert.Equal(Colors.Black, ((SolidColorBrush)Shapes[0].Stroke).Color);
            Assert.Equal(Colors.Red, ((SolidColorBrush)Shapes[1].Stroke).Color);
            Assert.Equal(Visibility.Visible, Part<Border>("border_Path").Visibility);
            Assert.Same(Shapes[1], Part<Grid>("grid_PathProperties").DataContext);
            // Changing the shape itself and then selecting it again shows 7 in the box. The other
            // values are the defaults: 300 by 300, scale 1 and no rotation.
            Shapes[1].OffsetX = 7;
            Select(0);
            Select(1);
            var boxes = new[] { "Width", "Height", "OffsetX", "OffsetY", "ScaleX", "ScaleY", "Rotation" };
            Assert.Equal(new double[] { 300, 300, 7, 0, 1, 1, 0 }, boxes.Select(b => Part<NumericUpDown>("num_path_" + b).Value));
        }

        [Fact]
        public void ButtonsAndValuesAreEnabledOnlyWhileAShapeIsSelected()
        {
            Plugin.Click(Button(page, "New"));
            // Before any selection, Edit and Delete do nothing: no window opens and the shape
            // stays.
            Plugin.Click(Button(page, "Edit"));
            Plugin.Click(Button(page, "Delete"));
            Assert.Empty(VisualTreeHelper.GetOpenPopups());
            Assert.Single(Shapes);
            Assert.False(Part<Grid>("grid_PathProperties").IsEnabled);
            Select(0);
            Assert.True(Button(page, "Edit").IsEnabled && Button(page, "Delete").IsEnabled && Part<Grid>("grid_PathProperties").IsEnabled);
        }

        [Fact]
        public void TypedValuesReachTheShapeAndItsBorder()
        {
            Plugin.Click(Button(page, "New"));
            Select(0);
            Plugin.Raise(() => Part<NumericUpDown>("num_path_Width").Value = 400);
            Plugin.Raise(() => Part<NumericUpDown>("num_path_OffsetX").Value = 30);
            Plugin.Raise(() => Part<NumericUpDown>("num_path_ScaleY").Value = 2);
            Plugin.Raise(() => Part<NumericUpDown>("num_path_Rotation").Value = 45);
            var transforms = ((TransformGroup)Shapes[0].Path.RenderTransform).Children;
            var scale = (ScaleTransform)transforms[1];
            var rotate = (RotateTransform)transforms[2];
            Assert.Equal((400.0, 30.0, 2.0, 45.0), (Shapes[0].Path.Width, ((TranslateTransform)transforms[0]).X, scale.ScaleY, rotate.Angle));
            // Each centre is the offset plus half the size: 30 + 400/2 = 230 across and 0 + 300/2
            // = 150 down.
            Assert.Equal((230.0, 150.0, 230.0), (scale.CenterX, scale.CenterY, rotate.CenterX));
            var border = Part<Border>("border_Path");
            Assert.Equal((400.0, 30.0, 2.0, 45.0), (border.Width, Part<TranslateTransform>("translateTran_PathBorder").X,
                Part<ScaleTransform>("scaleTran_PathBorder").ScaleY, Part<RotateTransform>("rotateTran_PathBorder").Angle));
            Assert.Equal((230.0, 150.0), (Part<RotateTransform>("rotateTran_PathBorder").CenterX, Part<ScaleTransform>("scaleTran_PathBorder").CenterY));
        }

        [Fact]
        public void EditOpensTheShapesGdlAndTakesItBackUnlessCancelled()
        {
            Plugin.Click(Button(page, "New"));
            Select(0);
            Shapes[0].GDL = "L 5 0";
            // Each pass types "L 0 n", where n is the button's name length: OK gives 2, Save gives
            // 4 and Cancel gives 6. Cancel keeps the 4 from Save.
            foreach (string close in new[] { "OK", "Save", "Cancel" })
            {
                Plugin.Click(Button(page, "Edit"));
                var window = (CwGDLEditor)VisualTreeHelper.GetOpenPopups().Single().Child;
                var editor = (RALNEDEX.Silverlight.Controls.GDLEditor)window.FindName("gdlEditor");
                var text = (TextBox)editor.FindName("tbx_GDL");
                Assert.Equal(Shapes[0].GDL, text.Text);
                // The editor's canvas takes the shape's width of 300.
                Assert.Equal(300, ((Canvas)editor.FindName("canvas_GDL")).Width);
                Plugin.Raise(() => text.Text = "L 0 " + close.Length);
                Plugin.Click(Button(window, close));
                Assert.Empty(VisualTreeHelper.GetOpenPopups());
                Lines(Shapes[0].Path, new double[] { 0, 0, 0, close == "Cancel" ? "Save".Length : close.Length });
            }
        }

        [Fact]
        public void DeleteRemovesTheSelectedShape()
        {
            Plugin.Click(Button(page, "New"));
            Plugin.Click(Button(page, "New"));
            Select(0);
            Path deleted = Shapes[0].Path;
            Plugin.Click(Button(page, "Delete"));
            // Deleting shape "1" leaves "2", takes its path off the canvas and clears the
            // selection.
            Assert.Equal(new[] { "2" }, Shapes.Select(s => s.Name));
            Assert.DoesNotContain(deleted, Part<Canvas>("canvas_BG").Children);
            Assert.Null(List.SelectedItem);
        }

        [Fact]
        public void ExamplesReplaceThePage()
        {
            Plugin.Click(Button(page, "New"));
            Plugin.Click(Button(page, "Examples"));
            Assert.Equal(new[] { "Heart", "Curve", "GDL", "Circles" }, Shapes.Select(s => s.Name));
            // Examples drop the shape added before them. The canvas then holds the border first,
            // followed by the example paths in list order.
            Assert.Equal(new UIElement[] { Part<Border>("border_Path") }.Concat(Shapes.Select(s => s.Path)), Part<Canvas>("canvas_BG").Children);
            Assert.All(Shapes, s => Assert.NotEmpty(Figures(s.Path).SelectMany(f => f.Segments)));
            var circles = Figures(Shapes[3].Path);
            // The Circles example draws 24 figures with lines and 96 with arcs.
            Assert.Equal(24, circles.Count(f => f.Segments.OfType<LineSegment>().Any()));
            Assert.Equal(96, circles.Count(f => f.Segments.OfType<ArcSegment>().Any()));
        }

        [Fact]
        public void AnErrorInAHandlerIsReportedToThePage()
        {
            var canvas = Part<Canvas>("canvas_BG");
            canvas.MouseMove += (s, e) => throw new InvalidOperationException("broken \"handler\"");
            var error = new System.IO.StringWriter();
            System.IO.TextWriter standardError = Console.Error;
            Console.SetError(error);
            // Console.Error is put back in finally, so a failing call cannot leave it redirected
            // for later tests.
            try { Plugin.MouseMove(canvas, new Point(1, 1)); }
            finally { Console.SetError(standardError); }
            // The expected text is a JavaScript throw statement whose message has the double
            // quotes turned into single quotes.
            Assert.StartsWith("throw new Error(\"Unhandled Error in Silverlight Application broken 'handler'", error.ToString());
        }
    }
}
