// Stand-in for Silverlight's System.Windows core (application, dependency objects, elements,
// dispatcher). Nothing is drawn or laid out; values are held and events raised as Silverlight does.
using System;
using System.Collections.Generic;
using System.Windows.Markup;
using System.Windows.Threading;

namespace System.Windows
{
    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public UIElement RootVisual { get; set; }

        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        public event EventHandler<StartupEventArgs> Startup;
        public event EventHandler Exit;
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }

        internal void OnStartup()
        {
            Startup?.Invoke(this, new StartupEventArgs());
        }

        internal bool OnUnhandledException(Exception exception)
        {
            var args = new ApplicationUnhandledExceptionEventArgs(exception, false);
            UnhandledException?.Invoke(this, args);
            return args.Handled;
        }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    public class StartupEventArgs : EventArgs
    {
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            ExceptionObject = ex;
            Handled = handled;
        }

        public Exception ExceptionObject { get; set; }

        public bool Handled { get; set; }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public class SizeChangedEventArgs : RoutedEventArgs
    {
    }

    public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
    }

    public class Deployment
    {
        public static Deployment Current { get; } = new Deployment();

        public Dispatcher Dispatcher { get; } = new Dispatcher();
    }

    public struct Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }
    }

    public struct Size
    {
        public Size(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; set; }

        public double Height { get; set; }
    }

    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
        {
            DefaultValue = defaultValue;
            Callback = propertyChangedCallback;
        }

        internal object DefaultValue { get; }

        internal PropertyChangedCallback Callback { get; }
    }

    public class DependencyPropertyChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Only the new value is carried in this stub; Silverlight's arguments also give OldValue
        /// and Property.
        /// </summary>
        internal DependencyPropertyChangedEventArgs(object newValue)
        {
            NewValue = newValue;
        }

        public object NewValue { get; }
    }

    public class DependencyProperty
    {
        internal string Name { get; private set; }

        internal PropertyMetadata Metadata { get; private set; }

        /// <summary>
        /// The property and owner types are dropped, so SetValue takes a value of any type, while
        /// Silverlight throws an ArgumentException for a value of the wrong type.
        /// </summary>
        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return new DependencyProperty { Name = name, Metadata = defaultMetadata };
        }
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        /// <summary>Raised with a property's name when its value changes; bindings follow it.</summary>
        internal event Action<string> Changed;

        internal void Notify(string propertyName)
        {
            Changed?.Invoke(propertyName);
        }

        public object GetValue(DependencyProperty dp)
        {
            return values.TryGetValue(dp, out object value) ? value : dp.Metadata.DefaultValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            object old = GetValue(dp);
            values[dp] = value;
            if (Equals(old, value)) return;
            dp.Metadata.Callback?.Invoke(this, new DependencyPropertyChangedEventArgs(value));
            Notify(dp.Name);
        }
    }

    public class UIElement : DependencyObject
    {
        /// <summary>
        /// Visibility, RenderTransform and IsEnabled are plain properties that raise no Changed, so
        /// a binding with one of them as its source does not follow it, unlike Silverlight's
        /// dependency properties.
        /// </summary>
        public Visibility Visibility { get; set; }

        public Media.Transform RenderTransform { get; set; }

        public bool IsEnabled { get; set; } = true;

        public event EventHandler<Input.MouseEventArgs> MouseMove;

        internal void OnMouseMove(Point position)
        {
            MouseMove?.Invoke(this, new Input.MouseEventArgs(position));
        }
    }

    public class FrameworkElement : UIElement
    {
        private double width = double.NaN;
        private double height = double.NaN;
        private object dataContext;
        private bool sizeChangePending;

        public double Width
        {
            get { return width; }
            set { if (!value.Equals(width)) { width = value; OnSizeChanged(); } }
        }

        public double Height
        {
            get { return height; }
            set { if (!value.Equals(height)) { height = value; OnSizeChanged(); } }
        }

        /// <summary>Inherited by the elements below that have none of their own.</summary>
        public object DataContext
        {
            // The getter returns only the value set on this element; Silverlight's returns the one
            // inherited from an ancestor when none is set here.
            get { return dataContext; }
            set { if (value != dataContext) { dataContext = value; Notify(nameof(DataContext)); } }
        }

        public DependencyObject Parent { get; internal set; }

        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        internal Dictionary<string, object> NameScope { get; set; }

        /// <summary>As after Silverlight's layout pass: raised once after the current event, however many sizes changed.</summary>
        public event EventHandler<SizeChangedEventArgs> SizeChanged;

        public object FindName(string name)
        {
            for (FrameworkElement element = this; element != null; element = element.Parent as FrameworkElement)
                if (element.NameScope != null)
                    return element.NameScope.TryGetValue(name, out object found) ? found : null;
            return null;
        }

        internal void Adopt(object child)
        {
            if (child is FrameworkElement element) element.Parent = this;
        }

        private void OnSizeChanged()
        {
            if (sizeChangePending) return;
            sizeChangePending = true;
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                sizeChangePending = false;
                SizeChanged?.Invoke(this, new SizeChangedEventArgs());
            });
        }
    }
}

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        private readonly Queue<Action> queue = new Queue<Action>();

        /// <summary>Runs the action after the event that the host is raising now.</summary>
        public void BeginInvoke(Action a)
        {
            queue.Enqueue(a);
        }

        internal Action Next()
        {
            return queue.Count == 0 ? null : queue.Dequeue();
        }
    }
}
