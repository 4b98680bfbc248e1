/*
 * Child window holding an embedded GDL editor control. The caller sets its size and GDL text; OK
 * and Cancel close it by setting DialogResult, and the inner editor's save action closes it with
 * DialogResult left unset.
 */
using System.Windows;
using System.Windows.Controls;
using RALNEDEX.Silverlight.Controls;

namespace GDLEditor
{
    public partial class CwGDLEditor : ChildWindow
    {
        public string GDL {
            get { return (gdlEditor == null) ? string.Empty : gdlEditor.GDL; }
            set { if (gdlEditor != null) gdlEditor.GDL = value; }
        }

        public CwGDLEditor(double width, double height)
        {
            InitializeComponent();

            gdlEditor.SetGraphicSize(width, height);
            gdlEditor.SaveGDLAndExit = gdl => this.Close();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
