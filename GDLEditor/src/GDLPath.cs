/*
 * Describes a drawable GDL shape. GDLPathSeed keeps its name, GDL text, size, offset, scale,
 * rotation and brushes in plain fields, and GDLPath overrides those properties to read and write a
 * Silverlight Path instead, so a change shows on screen at once. Offset, scale and angle live in a
 * translate, scale and rotate transform group set as the Path's RenderTransform. Whenever the size
 * or offset changes, the scale and rotation centers move to the middle of the translated shape, so
 * scaling and rotating pivot on its visual center.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using RALNEDEX.Silverlight.Controls.GDL;

namespace GDLEditor
{
    /// <summary>
    /// The properties are virtual so a subclass can redirect their storage; here each getter and
    /// setter only uses its backing field.
    /// </summary>
    public class GDLPathSeed
    {
        #region Fields
        private string name;
        private string gdlStr;
        private double width;
        private double height;
        private double offsetX;
        private double offsetY;
        private double scaleX;
        private double scaleY;
        private double angle;
        private double strokeThickness;
        private Brush stroke;
        private Brush fill;
        #endregion

        #region Properties
        public virtual string Name {
            get { return name; }
            set { name = value; }
        }
        
        public virtual string GDL {
            get { return gdlStr; }
            set { gdlStr = value; }
        }

        public virtual double Width {
            get { return width; }
            set { width = value; }
        }
        
        public virtual double Height {
            get { return height; }
            set { height = value; }
        }

        public virtual double OffsetX {
            get { return offsetX; }
            set { offsetX = value; }
        }

        public virtual double OffsetY {
            get { return offsetY; }
            set { offsetY = value; }
        }

        public virtual double ScaleX {
            get { return scaleX; }
            set { scaleX = value; }
        }

        public virtual double ScaleY {
            get { return scaleY; }
            set { scaleY = value; }
        }

        public virtual double Angle {
            get { return angle; }
            set { angle = value; }
        }

        public virtual double StrokeThickness {
            get { return strokeThickness; }
            set { strokeThickness = value; }
        }

        public virtual Brush Stroke {
            get { return stroke; }
            set { stroke = value; }
        }

        public virtual Brush Fill {
            get { return fill; }
            set { fill = value; }
        }
        #endregion

    }

    public class GDLPath : GDLPathSeed
    {
        #region  Fields
        private Path path;
        private string name;

        /// <summary>
        /// Created once in the constructor and never replaced; the offset, scale and angle
        /// properties read and write them directly.
        /// </summary>
        TranslateTransform tran_Translate = null;
        ScaleTransform tran_Scale = null;
        RotateTransform tran_Rotate = null;
        #endregion
        
        #region  Constructors
        /// <summary>
        /// The Path and its transforms must exist before Width and Height are assigned, because
        /// those setters call SetTransformCenter, which reads the translate transform and writes
        /// the scale and rotate centers.
        /// </summary>
        public GDLPath(double width, double height)
        {
            // Construct the path object
            this.Path = new Path();

            // Setup the transform object
            tran_Translate = new TranslateTransform();
            tran_Scale = new ScaleTransform();
            tran_Rotate = new RotateTransform();

            // Children apply in order, so the shape is shifted by the offset first, then scaled,
            // then rotated, with the last two pivoting on centers given in the already translated
            // coordinates.
            TransformGroup tranGp = new TransformGroup();
            tranGp.Children.Add(tran_Translate);
            tranGp.Children.Add(tran_Scale);
            tranGp.Children.Add(tran_Rotate);

            // Assign the transform object to the path object
            Path.RenderTransform = tranGp;

            this.Width = width;
            this.Height = height;
        }
        #endregion

        #region Properties
        public Path Path
        {
            get { return path; }
            private set { path = value; }
        }
        
        public override string Name {
            get { return name; }
            set { name = value; }
        }
        
        public override string GDL {
            get {
                // The text is stored as the GDLGeometry.GDLProperty value on the Path itself; an
                // unset value reads back as an empty string.
                object str = Path.GetValue(GDLGeometry.GDLProperty);
                return (str != null) ? str.ToString() : string.Empty;
            }

            set {
                Path.SetValue(GDLGeometry.GDLProperty, value);
            }
        }

        public override double Width {
            get { return Path.Width; }

            set {
                Path.Width = value;
                SetTransformCenter();
            }
        }
        
        public override double Height {
            get { return Path.Height; }

            set {
                Path.Height = value;
                SetTransformCenter();
            }
        }

        public override double OffsetX {
            get { return tran_Translate.X; }

            set {
                tran_Translate.X = value;
                SetTransformCenter();
            }
        }

        public override double OffsetY {
            get { return tran_Translate.Y; }

            set {
                tran_Translate.Y = value;
                SetTransformCenter();
            }
        }

        public override double ScaleX {
            get { return tran_Scale.ScaleX; }

            // Scale and angle do not move the center, which depends only on offset and size, so
            // these setters skip SetTransformCenter.
            set {
                tran_Scale.ScaleX = value;
            }
        }

        public override double ScaleY {
            get { return tran_Scale.ScaleY; }

            set {
                tran_Scale.ScaleY = value;
            }
        }

        public override double Angle {
            get { return tran_Rotate.Angle; }

            set {
                tran_Rotate.Angle = value;
            }
        }

        public override double StrokeThickness {
            get { return Path.StrokeThickness; }
            set { Path.StrokeThickness = value; }
        }

        public override Brush Stroke {
            get { return Path.Stroke; }
            set { Path.Stroke = value; }
        }

        public override Brush Fill {
            get { return Path.Fill; }
            set { Path.Fill = value; }
        } 
        #endregion

        #region  Utilities
        /// <summary>
        /// Example: Width 400, Height 350, OffsetX 530 and OffsetY 80 give a center of (730, 255),
        /// shared by the scale and rotate transforms.
        /// </summary>
        void SetTransformCenter()
        {
            tran_Rotate.CenterX = tran_Scale.CenterX = tran_Translate.X + Width / 2.0;
            tran_Rotate.CenterY = tran_Scale.CenterY = tran_Translate.Y + Height / 2.0;
        }
        #endregion
    }
}
