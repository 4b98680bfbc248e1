// Stand-in for the Silverlight plug-in: loads the app as the page would and says what it shows.
using System;
using System.Windows;

namespace SilverlightHost
{
    public static class Program
    {
        public static void Main()
        {
            var app = new GDLEditor.App();
            Plugin.Start(app);
            Console.WriteLine("Showing " + Application.Current.RootVisual.GetType().FullName);
        }
    }
}
