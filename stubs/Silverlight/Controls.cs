// Stand-in for Silverlight's controls, its SDK's ChildWindow and the Toolkit's NumericUpDown.
// Nothing is drawn; properties are held and events raised when their values change.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public class UIElementCollection : Collection<UIElement>
    {
        private readonly FrameworkElement owner;

        internal UIElementCollection(FrameworkElement owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            // The item is added even when it already has a parent; Silverlight throws an
            // InvalidOperationException for an element that is already the child of another
            // element.
            base.InsertItem(index, item);
            owner.Adopt(item);
        }

        protected override void RemoveItem(int index)
        {
            if (this[index] is FrameworkElement element) element.Parent = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            while (Count > 0) RemoveItem(0);
        }
    }

    public class Panel : FrameworkElement
    {
        public Panel()
        {
            Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; }
    }

    public class Canvas : Panel
    {
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    public class ContentControl : FrameworkElement
    {
        private object content;

        public object Content
        {
            get { return content; }
            set
            {
                content = value;
                Adopt(value);
            }
        }
    }

    public class UserControl : ContentControl
    {
    }

    public class ScrollViewer : ContentControl
    {
    }

    public class Button : ContentControl
    {
        public event EventHandler<RoutedEventArgs> Click;

        internal void OnClick()
        {
            Click?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class Border : FrameworkElement
    {
        private UIElement child;

        public Brush BorderBrush { get; set; }

        public UIElement Child
        {
            get { return child; }
            set
            {
                child = value;
                Adopt(value);
            }
        }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = string.Empty;
    }

    public class TextBox : FrameworkElement
    {
        private string text = string.Empty;

        public string Text
        {
            get { return text; }
            set { if (value != text) { text = value; Notify(nameof(Text)); } }
        }
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
    }

    public class ListBox : FrameworkElement
    {
        private IEnumerable itemsSource;
        private object selectedItem;

        /// <summary>Setting null empties the list, so nothing stays selected.</summary>
        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                itemsSource = value;
                if (value == null) SelectedItem = null;
            }
        }

        public object SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (value == selectedItem) return;
                selectedItem = value;
                Notify(nameof(SelectedItem));
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
            }
        }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;
    }

    /// <summary>Stand-in for the Silverlight Toolkit's NumericUpDown.</summary>
    public class NumericUpDown : FrameworkElement
    {
        private double value;

        public double Minimum { get; set; }

        /// <summary>
        /// Changing Minimum or Maximum leaves Value as it is in this stub, while the Toolkit
        /// control coerces Value into the new range.
        /// </summary>
        public double Maximum { get; set; } = 100;

        /// <summary>Kept within Minimum..Maximum.</summary>
        public double Value
        {
            get { return value; }
            set
            {
                double coerced = Math.Max(Minimum, Math.Min(Maximum, value));
                if (coerced == this.value) return;
                this.value = coerced;
                Notify(nameof(Value));
                // The event arguments carry no OldValue or NewValue here, unlike the Toolkit's
                // RoutedPropertyChangedEventArgs, which hold both.
                ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>());
            }
        }

        public event EventHandler<RoutedPropertyChangedEventArgs<double>> ValueChanged;
    }

    /// <summary>Stand-in for the Silverlight SDK's ChildWindow: shown as an open popup until it closes.</summary>
    public class ChildWindow : ContentControl
    {
        private bool? dialogResult;
        private Popup popup;

        public object Title { get; set; }

        /// <summary>Setting it closes the window.</summary>
        public bool? DialogResult
        {
            get { return dialogResult; }
            set
            {
                dialogResult = value;
                Close();
            }
        }

        public event EventHandler Closed;

        public void Show()
        {
            popup = new Popup { Child = this };
            VisualTreeHelper.OpenPopups.Add(popup);
        }

        public void Close()
        {
            VisualTreeHelper.OpenPopups.Remove(popup);
            Closed?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace System.Windows.Controls.Primitives
{
    public class Popup : FrameworkElement
    {
        public UIElement Child { get; set; }
    }
}

namespace System.Windows.Shapes
{
    public class Path : FrameworkElement
    {
        public Geometry Data { get; set; }

        public Brush Stroke { get; set; }

        public Brush Fill { get; set; }

        public double StrokeThickness { get; set; } = 1;
    }
}
