/*
 * Hosts an editor for GDL text beside a drawing canvas that sits over a grid canvas. The grid is
 * drawn at construction and redrawn whenever SetGraphicSize resizes both canvases. The pointer
 * position over the drawing canvas appears in a label. The Save button passes the current text to
 * the SaveGDLAndExit callback when one is set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace RALNEDEX.Silverlight.Controls
{
    public partial class GDLEditor : UserControl
    {
        public GDLEditor()
        {
            InitializeComponent();
            // The first grid uses whatever size the markup gives canvas_Grid.
            this.DrawGrid(this.canvas_Grid.Width, this.canvas_Grid.Height);
        }
        
        private void Canvas_BackGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// 设置显示区域
        /// </summary>
        public void SetGraphicSize(double width, double height)
        {
           
            // Both canvases get the same size so the grid lines sit under the drawing.
            this.canvas_GDL.Width = this.canvas_Grid.Width = width;
            this.canvas_Grid.Height =this.canvas_GDL.Height =height;

            this.DrawGrid(width, height);
        }
        private void DrawGrid(double width, double height)  
        {
            // Clearing first makes each redraw replace the old grid instead of stacking a new one
            // on it.
            this.canvas_Grid.Children.Clear();
            Path graph = new Path()
            {
                Height = height,
                Width = width,
                Stroke = new SolidColorBrush(Colors.Gray),
                StrokeThickness = 0.5
            };
            // All grid lines share one geometry inside a single Path, so the whole grid is one
            // child element.
            var geometry = new PathGeometry();
            // Vertical lines start at 0 and come every 20 units. A width of 100 gives lines at 0,
            // 20, 40, 60 and 80, with none at 100.
            for (int i = 0; i < width; i += 20)
            {
                var figure = new PathFigure()
                {
                    StartPoint = new Point(i, 0),
                    IsClosed = false,
                    IsFilled = false,
                    Segments = 
                    {
                        new LineSegment
                        {
                            Point=new Point(i,height)
                        },
                    }
                };
                geometry.Figures.Add(figure);
            }
            // Horizontal lines follow the same 20-unit spacing down the height.
            for (int i = 0; i < height; i += 20)
            {
                var figure = new PathFigure()
                {
                    StartPoint = new Point(0, i),
                    IsClosed = false,
                    IsFilled = false,
                    Segments = 
                    {
                        new LineSegment
                        {
                            Point=new Point(width,i)
                        },
                    }
                };
                geometry.Figures.Add(figure);
            }
            graph.Data = geometry;
            this.canvas_Grid.Children.Add(graph);
        }

        private void canvas_GDL_MouseMove(object sender, MouseEventArgs e)
        {
            // The position is measured relative to the canvas that raised the event.
            var currentpoint = e.GetPosition(sender as Canvas);
            this.lbl_Position.Text = string.Format("{0}, {1}", currentpoint.X, currentpoint.Y);
        }

        private void btn_Save_Click(object sender, RoutedEventArgs e)
        {
            // With no callback assigned, clicking Save does nothing.
            if (this.SaveGDLAndExit != null)
                this.SaveGDLAndExit(this.tbx_GDL.Text);
        }

        public string GDL
        {
            get { return this.tbx_GDL.Text; }
            set { this.tbx_GDL.Text = value; }
        }
        /// <summary>
        /// The host assigns this public field, and it receives the editor text when Save is
        /// clicked.
        /// </summary>
        public Action<string> SaveGDLAndExit;
    }
}
