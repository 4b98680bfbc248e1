// Stand-in for the Silverlight plug-in's side of the app: it starts the app and brings the user's input
// (clicks, mouse moves, typing) as events. An exception that escapes a handler goes to the application's
// UnhandledException; what the dispatcher was handed runs after the event.
using System;
using System.Windows;
using System.Windows.Controls;

namespace SilverlightHost
{
    public static class Plugin
    {
        /// <summary>Raises Startup, as the plug-in does when the page loads the app.</summary>
        public static void Start(Application app)
        {
            Raise(app.OnStartup);
        }

        /// <summary>A click raises Click only while the button is enabled.</summary>
        public static void Click(Button button)
        {
            Raise(() => { if (button.IsEnabled) button.OnClick(); });
        }

        public static void MouseMove(UIElement element, Point position)
        {
            Raise(() => element.OnMouseMove(position));
        }

        /// <summary>Any other input, such as typing a value or choosing in a list.</summary>
        public static void Raise(Action input)
        {
            Run(input);
            for (Action next; (next = Deployment.Current.Dispatcher.Next()) != null;)
                Run(next);
        }

        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex) when (Application.Current != null && Application.Current.OnUnhandledException(ex))
            {
            }
        }
    }
}
