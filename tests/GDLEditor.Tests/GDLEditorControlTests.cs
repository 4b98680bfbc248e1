/*
 * These tests build the editor control directly, reach its named XAML parts through FindName, and
 * use the Plugin helpers to raise the events that typing, mouse moves and clicks would raise. They
 * check that resizing redraws the grid, that typed or assigned GDL is drawn, that the mouse
 * position is shown, and that Save passes the text on and closes a CwGDLEditor window.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using SilverlightHost;
using Xunit;
using static GDLEditor.Tests.Draw;
using Editor = RALNEDEX.Silverlight.Controls.GDLEditor;

namespace GDLEditor.Tests
{
    /// <summary>The GDL editor control, loaded from its own XAML.</summary>
    public class GDLEditorControlTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test starts with its own editor.
        /// </summary>
        private readonly Editor editor = new Editor();

        private T Part<T>(string name)
        {
            return (T)editor.FindName(name);
        }

        [Fact]
        public void SetGraphicSizeDrawsTheGridAnew()
        {
            editor.SetGraphicSize(300, 200);
            // Calling twice checks that the second size replaces the first grid; Single below
            // fails if the old grid path were left on the canvas.
            editor.SetGraphicSize(600, 400);
            Assert.Equal((600.0, 400.0, 600.0, 400.0), (Part<Canvas>("canvas_Grid").Width, Part<Canvas>("canvas_Grid").Height,
                Part<Canvas>("canvas_GDL").Width, Part<Canvas>("canvas_GDL").Height));
            var grid = (Path)Part<Canvas>("canvas_Grid").Children.Single();
            var lines = ((PathGeometry)grid.Data).Figures;
            // At 600 by 400 with a 20 spacing, there are 30 vertical lines at x 0 to 580 and 20
            // horizontal lines at y 0 to 380, which makes 50. No line lies on the far edges.
            Assert.Equal(Enumerable.Range(0, 30).Select(i => i * 20.0), lines.Where(f => f.StartPoint.Y == 0 && End(f.Segments[0]).Y == 400).Select(f => f.StartPoint.X));
            Assert.Equal(Enumerable.Range(0, 20).Select(i => i * 20.0), lines.Where(f => f.StartPoint.X == 0 && End(f.Segments[0]).X == 600).Select(f => f.StartPoint.Y));
            Assert.Equal(50, lines.Count);
        }

        [Fact]
        public void TypedGdlIsDrawn()
        {
            // Raise makes the assignment through the event path, so the text-changed handler
            // redraws just as typing would.
            Plugin.Raise(() => Part<TextBox>("tbx_GDL").Text = "MT 10 10 L 20 0");
            Lines(Part<Path>("path_GDL"), new double[] { 10, 10, 30, 10 });
            Assert.Equal("MT 10 10 L 20 0", editor.GDL);
            // Assigning GDL in code redraws too, replacing the typed figures.
            editor.GDL = "L 0 5";
            Lines(Part<Path>("path_GDL"), new double[] { 0, 0, 0, 5 });
        }

        [Fact]
        public void MouseMoveShowsThePosition()
        {
            Plugin.MouseMove(Part<Canvas>("canvas_GDL"), new Point(12, 40));
            Assert.Equal("12, 40", Part<TextBlock>("lbl_Position").Text);
        }

        [Fact]
        public void SaveHandsOnTheTextAndClosesTheChildWindow()
        {
            editor.GDL = "E 5";
            // Clicking before SaveGDLAndExit is set must not throw; only the second click passes
            // the text.
            Plugin.Click(Button(editor, "Save"));
            string saved = null;
            editor.SaveGDLAndExit = gdl => saved = gdl;
            Plugin.Click(Button(editor, "Save"));
            Assert.Equal("E 5", saved);

            var window = new CwGDLEditor(100, 100);
            bool closed = false;
            window.Closed += (s, e) => closed = true;
            window.Show();
            Plugin.Click(Button(window, "Save"));
            Assert.True(closed);
            // Closing through Save leaves no popup behind.
            Assert.Empty(VisualTreeHelper.GetOpenPopups());
        }
    }
}
