/*
 * Main editing page that keeps the created GDLPath objects in a list, draws each one's Path on
 * canvas_BG and lists them in lstBox_Paths. Selecting an item paints its stroke red, shows
 * border_Path and binds grid_PathProperties to it. The new, edit, delete and examples buttons
 * change the list and the canvas together, then reassign the list box source. The border's own
 * rotate and scale centers are kept at its offset-adjusted middle, mirroring what GDLPath does for
 * each shape.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;

namespace GDLEditor
{
    public partial class MainPage : UserControl
    {
        #region Brushes
        private Brush BlackColor = new SolidColorBrush(Colors.Black);
        private Brush RedColor = new SolidColorBrush(Colors.Red);
        #endregion

        #region Fields
        // App variable
        List<GDLPath> lst_MyPaths = new List<GDLPath>();

        /// <summary>
        /// Only ever incremented, so names given by the New button never repeat across deletions or
        /// example reloads: the first three presses give "1", "2" and "3".
        /// </summary>
        int index = 0;
        /// <summary>
        /// Remembers the path whose stroke was painted red so the next selection change can set it
        /// back to black.
        /// </summary>
        GDLPath selectedPath = null;
        #endregion

        public MainPage()
        {
            InitializeComponent();
        }

        private void btn_New_Click(object sender, RoutedEventArgs e)
        {
            // Create a default path object and add it to the list
            GDLPath newPath = new GDLPath(300, 300);
            newPath.Name = (++index).ToString();
            newPath.Fill = new SolidColorBrush(Colors.LightGray);
            lst_MyPaths.Add(newPath);

            // Add the path object on the view
            canvas_BG.Children.Add(newPath.Path);

            // Refresh the list box
            lstBox_Paths.ItemsSource = null;
            // List<T> raises no change notifications, so the source is cleared and reassigned to
            // make the ListBox show the added item.
            lstBox_Paths.ItemsSource = lst_MyPaths;
        }

        private void btn_Edit_Click(object sender, RoutedEventArgs e)
        {
            if (lstBox_Paths.SelectedItem != null)
            {
                // Get the current edited path object
                GDLPath curPath = lstBox_Paths.SelectedItem as GDLPath;
                // The dialog receives the shape's size and current text; the shape itself is only
                // updated in the Closed handler, so edits appear once the window closes.
                CwGDLEditor wnd = new CwGDLEditor(curPath.Width, curPath.Height);
                wnd.GDL = curPath.GDL;
                // The text is copied back unless the dialog was cancelled; saving from the inner
                // editor closes it with no DialogResult and keeps the text.
                wnd.Closed += (s, ea) => { if (wnd.DialogResult != false) curPath.GDL = wnd.GDL; };
                wnd.Show();
            }
       }
        
        /// <summary>
        /// Any change of selection lands here, including the ones caused by reassigning ItemsSource
        /// elsewhere in this class; when nothing is selected, the border stays hidden and the
        /// previous stroke stays black.
        /// </summary>
        private void lstBox_Paths_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Hide path border
            border_Path.Visibility = Visibility.Collapsed;

            // Reset stroke color for the previously selected path
            if (selectedPath != null) selectedPath.Stroke = BlackColor;

            // Get a new selected gdl path
            ListBox listbox = sender as ListBox;
            GDLPath curPath = listbox.SelectedItem as GDLPath;

            // Check the curPath is null or not
            if (curPath == null) return;

            // Show path border
            border_Path.Visibility = Visibility.Visible;

            selectedPath = curPath;
            selectedPath.Stroke = RedColor;

            // Renew the value for elements in the dialog
            grid_PathProperties.DataContext = curPath;
        }

        private void border_PathBorder_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetPathBorderTransformCenter();
        }
        
        /// <summary>
        /// Same rule as GDLPath.SetTransformCenter, but read from the offset number inputs and the
        /// border's size: offsets 60 and 430 with a 700 by 300 border give centers of 410 and 580.
        /// </summary>
        void SetPathBorderTransformCenter()
        {
            rotateTran_PathBorder.CenterX = scaleTran_PathBorder.CenterX = num_path_OffsetX.Value + border_Path.Width / 2.0;
            rotateTran_PathBorder.CenterY = scaleTran_PathBorder.CenterY = num_path_OffsetY.Value + border_Path.Height / 2.0;
        }
        
        /// <summary>
        /// Handles both offset inputs, because moving the border moves its center.
        /// </summary>
        private void num_path_OffsetXY_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            SetPathBorderTransformCenter();
        }

        private void btn_Delete_Click(object sender, RoutedEventArgs e)
        {
            // The removal uses selectedPath, which the selection handler sets to the selected
            // item.
            if (lstBox_Paths.SelectedItem != null)
            {
                // Remove the selected object
                lst_MyPaths.Remove(selectedPath);

                // Remove the selected one
                canvas_BG.Children.Remove(selectedPath.Path);
                // Cleared before the ItemsSource reset, so the selection change that follows does
                // not repaint the removed path's stroke.
                selectedPath = null;

                // Refresh the list box
                lstBox_Paths.ItemsSource = null;
                lstBox_Paths.ItemsSource = lst_MyPaths;
            }
        }

        private void btn_Examples_Click(object sender, RoutedEventArgs e)
        {
            // Clear the canvas and keep the path border
            canvas_BG.Children.Clear();
            // Clear removes border_Path as well, so it is put back before the sample shapes are
            // added.
            canvas_BG.Children.Add(border_Path);

            lst_MyPaths.Clear();
            // Reset before the ItemsSource changes below, so the selection handler does not touch
            // a path that is no longer on the canvas.
            selectedPath = null;

            // Refresh the list box
            lstBox_Paths.ItemsSource = null;

            // Create some samples 
            GDLPath newPath = new GDLPath(450, 450)
            {
                Name = "Heart",
                Fill = new SolidColorBrush(Colors.LightGray),
                Stroke = BlackColor,
                GDL  = "#left arc\r\n" +
                       "MT 200,100 AT 200,400 50 100 1 0 -40\r\n" +
                       "#right arc\r\n" +
                       "MT 200,100 AT 200,400 50 100 0 0 40\r\n" +
                       "#arrow body\r\n" +
                       "MT 20,340 LT 200,220\r\n" +
                       "#arrow head\r\n" +
                       "MT 360,100 LT 440 40 M 420 40 L 20 0 L 0 20 zf"
            };
            lst_MyPaths.Add(newPath);
            canvas_BG.Children.Add(newPath.Path);

            newPath = new GDLPath(400, 350)
            {
                Name = "Curve",
                Fill = new SolidColorBrush(Colors.LightGray),
                Stroke = BlackColor,
                OffsetX = 530, OffsetY = 80,
                GDL = "MT 100 100\r\n" +
                      "#Q-Bezire\r\n" +
                      "QB 200 200 400 45 \r\n" +
                      "#C-Bezire\r\n" +
                      "MT 20 20\r\n" +
                      "CB  200 300 400 45 -300 62\r\n" +
                      "#a rect and a circle and a ellpse\r\n" +
                      "MT 200 200\r\n" +
                      "REC 45 45 45 E 20 E 40 100 79"
            };
            lst_MyPaths.Add(newPath);
            canvas_BG.Children.Add(newPath.Path);

            newPath = new GDLPath(700, 300)
            {
                Name = "GDL",
                Fill = new SolidColorBrush(Colors.LightGray),
                Stroke = BlackColor,
                OffsetX = 60, OffsetY = 430,
                GDL = "# G\r\n" +
                      "MT 200 40 R 10\r\n" +
                      "L -160 0 L 0 200 L 160 0 L 0 -80 L -80 0 E 5\r\n" +
                      "MT 195 45 L -150 0 L 0 190 L 150 0 L 0 -70 L -70 0\r\n" +
                      "MT 190 50 L -140 0 L 0 180 L 140 0 L 0 -60 L -60 0\r\n" +
                      "# D\r\n" +
                      "MT 260 40 R 10\r\n" +
                      "L 100 0 L 80 100 L -80 100 L -80 0 L 0 -180 E 5\r\n" +
                      "MT 265 45 L 90 0 L 75 95 L -75 95 L -70 0 L 0 -170\r\n" +
                      "MT 270 50 L 80 0 L 70 90 L -70 90 L -60 0 L 0 -160\r\n" +
                      "#L\r\n" +
                      "MT 500 40 R 10\r\n" +
                      "L 0 200 L 140 0 E 5\r\n" +
                      "MT 505 45 L 0 190 L 130 0\r\n" +
                      "MT 510 50 L 0 180 L 120 0"
            };
            lst_MyPaths.Add(newPath);
            canvas_BG.Children.Add(newPath.Path);

            
            newPath = new GDLPath(300, 300)
            {
                Name = "Circles",
                Fill = new SolidColorBrush(Colors.LightGray),
                Stroke = BlackColor,
                OffsetX = 780, OffsetY = 410,
                GDL = "MT 150 150 CNT MH 80\r\n" +
                      "LOOP 24\r\n" +
                      "LC ROT 15 E 2 E 8 E 15 E 60\r\n" +
                      "LOOPEND"
            };
            lst_MyPaths.Add(newPath);
            canvas_BG.Children.Add(newPath.Path);
            
            // Reassigned once, after all four samples are added, so the list box shows them
            // together.
            lstBox_Paths.ItemsSource = null;
            lstBox_Paths.ItemsSource = lst_MyPaths;

        }
    }
}
