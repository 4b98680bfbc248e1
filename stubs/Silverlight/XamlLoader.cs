// Stand-in for Silverlight's XAML loading (Application.LoadComponent) and its {Binding}.
// Builds the tree that a page's own .xaml describes onto the component; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Media;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    internal class XamlLoader
    {
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly string[] PresentationNamespaces = { "System.Windows", "System.Windows.Controls", "System.Windows.Media", "System.Windows.Shapes" };

        /// <summary>Members that only serve layout or looks; nothing is drawn, so they are skipped.</summary>
        private static readonly string[] LayoutOnly =
        {
            "Grid.Row", "Grid.Column", "Grid.RowSpan", "Grid.ColumnSpan", "Grid.RowDefinitions", "Grid.ColumnDefinitions",
            "Margin", "HorizontalAlignment", "VerticalAlignment", "Orientation", "Background", "BorderThickness",
            "TextWrapping", "AcceptsReturn", "HorizontalScrollBarVisibility", "VerticalScrollBarVisibility",
            "Increment", "DecimalPlaces", "DisplayMemberPath"
        };

        private readonly object component;
        private readonly Assembly assembly;
        private readonly Dictionary<string, object> names = new Dictionary<string, object>();
        private readonly List<Binding> bindings = new List<Binding>();
        private readonly List<object> open = new List<object>();

        private XamlLoader(object component, Assembly assembly)
        {
            this.component = component;
            this.assembly = assembly;
        }

        /// <summary>The locator reads "/Assembly;component/File.xaml", the file embedded in that assembly.</summary>
        public static void Load(object component, Uri resourceLocator)
        {
            string[] parts = resourceLocator.OriginalString.TrimStart('/').Split(new[] { ";component/" }, StringSplitOptions.None);
            Assembly assembly = Assembly.Load(parts[0]);
            XElement root;
            using (var stream = assembly.GetManifestResourceStream(parts[1]))
                root = XDocument.Load(stream ?? throw new ArgumentException("No such component: " + resourceLocator)).Root;
            var loader = new XamlLoader(component, assembly);
            loader.Build(root, component);
            if (component is FrameworkElement element) element.NameScope = loader.names;
            // Bound only now, when every named element exists and every parent is known.
            foreach (Binding binding in loader.bindings) binding.Activate(loader.names);
        }

        private object Build(XElement element, object instance)
        {
            object target = instance ?? Activator.CreateInstance(ResolveType(element.Name));
            open.Add(target);
            foreach (XAttribute attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                if (attribute.Name == X + "Name") names[attribute.Value] = target;
                else if (attribute.Name.Namespace != X && !LayoutOnly.Contains(attribute.Name.LocalName))
                    SetMember(target, attribute.Name, attribute.Value);
            }
            foreach (XElement child in element.Elements())
            {
                string name = child.Name.LocalName;
                if (LayoutOnly.Contains(name)) continue;
                if (!name.Contains('.'))
                {
                    AddContent(target, Build(child, null));
                    continue;
                }
                PropertyInfo property = target.GetType().GetProperty(name.Substring(name.IndexOf('.') + 1));
                if (property.GetValue(target) is ResourceDictionary resources)
                    foreach (XElement resource in child.Elements())
                        resources[(string)resource.Attribute(X + "Key")] = Build(resource, null);
                else
                    property.SetValue(target, Build(child.Elements().Single(), null));
            }
            open.RemoveAt(open.Count - 1);
            return target;
        }

        private static void AddContent(object parent, object child)
        {
            Type type = parent.GetType();
            if (type.GetProperty("Children")?.GetValue(parent) is IList children)
                children.Add(child);
            else
                (type.GetProperty("Content") ?? type.GetProperty("Child")).SetValue(parent, child);
        }

        /// <summary>
        /// An event gets the component's handler of that name; "Owner.Property" goes through the owner's
        /// static SetProperty; anything else is a property, set from the text or bound.
        /// </summary>
        private void SetMember(object target, XName name, string text)
        {
            string member = name.LocalName;
            EventInfo ev = target.GetType().GetEvent(member);
            if (ev != null)
            {
                ev.AddEventHandler(target, Delegate.CreateDelegate(ev.EventHandlerType, component, text));
                return;
            }
            Type type;
            Action<object> set;
            int dot = member.IndexOf('.');
            if (dot > 0)
            {
                Type owner = ResolveType(XName.Get(member.Substring(0, dot), name.NamespaceName == "" ? Presentation : name.NamespaceName));
                MethodInfo setter = owner.GetMethod("Set" + member.Substring(dot + 1));
                type = setter.GetParameters()[1].ParameterType;
                set = value => setter.Invoke(null, new[] { target, value });
            }
            else
            {
                PropertyInfo property = target.GetType().GetProperty(member) ?? throw new ArgumentException("Unknown member " + member + " on " + target.GetType());
                type = property.PropertyType;
                set = value => property.SetValue(target, value);
            }
            if (text.StartsWith("{Binding"))
                bindings.Add(new Binding(text, (DependencyObject)target, member, set, markup => Value(markup, typeof(object))));
            else
                set(Value(text, type));
        }

        private object Value(string text, Type type)
        {
            if (text.StartsWith("{StaticResource ")) return FindResource(text.Substring(16).TrimEnd('}').Trim());
            if (type == typeof(string) || type == typeof(object)) return text;
            if (type.IsEnum) return Enum.Parse(type, text);
            // A colour is looked up only by the name of a Colors property; text such as
            // "#FF0000FF", which Silverlight's XAML accepts, finds no property and fails.
            if (type == typeof(Color)) return typeof(Colors).GetProperty(text).GetValue(null);
            if (type == typeof(Brush)) return new SolidColorBrush((Color)Value(text, typeof(Color)));
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>The nearest element being built that holds the key, then the application.</summary>
        private object FindResource(string key)
        {
            for (int i = open.Count - 1; i >= 0; i--)
            {
                ResourceDictionary resources = (open[i] as FrameworkElement)?.Resources ?? (open[i] as Application)?.Resources;
                if (resources != null && resources.TryGetValue(key, out object found)) return found;
            }
            return Application.Current.Resources[key];
        }

        /// <summary>The presentation namespace, or "clr-namespace:N" with ";assembly=A" (Silverlight's own assemblies are this stand-in).</summary>
        private Type ResolveType(XName name)
        {
            if (name.NamespaceName == Presentation)
                return PresentationNamespaces.Select(ns => typeof(Application).Assembly.GetType(ns + "." + name.LocalName)).First(t => t != null);
            string[] parts = name.NamespaceName.Substring("clr-namespace:".Length).Split(new[] { ";assembly=" }, StringSplitOptions.None);
            string fullName = parts[0] + "." + name.LocalName;
            if (parts.Length == 1) return assembly.GetType(fullName, true);
            return Type.GetType(fullName + ", " + parts[1]) ?? typeof(Application).Assembly.GetType(fullName, true);
        }
    }
}

namespace System.Windows.Data
{
    /// <summary>
    /// {Binding Path, ElementName=..., Mode=TwoWay, Converter=...}: the source is the named element, else the
    /// nearest DataContext up the tree. The target follows the source's changes and each change of DataContext;
    /// TwoWay writes the target's changes back.
    /// </summary>
    internal class Binding
    {
        private readonly DependencyObject target;
        private readonly string targetProperty;
        private readonly Action<object> setTarget;
        private string path;
        private string elementName;
        private bool twoWay;
        private IValueConverter converter;
        private object source;
        private bool updating;

        public Binding(string text, DependencyObject target, string targetProperty, Action<object> setTarget, Func<string, object> resolve)
        {
            this.target = target;
            this.targetProperty = targetProperty;
            this.setTarget = setTarget;
            foreach (string part in text.Substring(8, text.Length - 9).Split(','))
            {
                string[] pair = part.Split(new[] { '=' }, 2).Select(s => s.Trim()).ToArray();
                // Only Path, ElementName, Mode and Converter are read; other parts such as
                // ConverterParameter or FallbackValue are ignored, and every Mode other than
                // TwoWay, OneTime included, acts as OneWay.
                if (pair.Length == 1 || pair[0] == "Path") path = pair[pair.Length - 1];
                else if (pair[0] == "ElementName") elementName = pair[1];
                else if (pair[0] == "Mode") twoWay = pair[1] == "TwoWay";
                else if (pair[0] == "Converter") converter = (IValueConverter)resolve(pair[1]);
            }
        }

        public void Activate(Dictionary<string, object> names)
        {
            if (elementName != null)
            {
                source = names[elementName];
                ((DependencyObject)source).Changed += name => { if (name == path) Update(); };
            }
            else
            {
                // For a DataContext source only a change of DataContext is followed; Silverlight
                // also follows a source that raises INotifyPropertyChanged.PropertyChanged.
                for (var element = target as FrameworkElement; element != null; element = element.Parent as FrameworkElement)
                    element.Changed += name => { if (name == "DataContext") { FindDataContext(); Update(); } };
                FindDataContext();
            }
            // The write back happens on every change of the target property, whereas Silverlight
            // writes TextBox.Text back only when the box loses focus.
            if (twoWay)
                target.Changed += name => { if (name == targetProperty && !updating && source != null) WriteBack(); };
            Update();
        }

        private void FindDataContext()
        {
            source = null;
            for (var element = target as FrameworkElement; element != null && source == null; element = element.Parent as FrameworkElement)
                source = element.DataContext;
        }

        private void Update()
        {
            if (source == null) return;
            // The path is a single property name; a dotted path such as "A.B", which Silverlight
            // follows, names no property here.
            object value = source.GetType().GetProperty(path).GetValue(source);
            // The converter gets null for the target type and parameter, unlike Silverlight, which
            // passes the target property's type and the ConverterParameter.
            if (converter != null) value = converter.Convert(value, null, null, CultureInfo.CurrentCulture);
            updating = true;
            try { setTarget(value); }
            finally { updating = false; }
        }

        private void WriteBack()
        {
            object value = target.GetType().GetProperty(targetProperty).GetValue(target);
            if (converter != null) value = converter.ConvertBack(value, null, null, CultureInfo.CurrentCulture);
            source.GetType().GetProperty(path).SetValue(source, value);
        }
    }
}
