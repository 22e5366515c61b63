/*
 * Shows two tool controls side by side in one window, one for each host kind, both wired to a
 * single shared EikonHost. Main creates the host and tools and hands the host to each tool through
 * its host-facing interfaces. Only after the window has loaded does it put the same navigation
 * context into both tools. Closing the window shuts the application down.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using CyvaVio.Container.Host;
using CyvaVio.Container.Integration;

namespace CyvaVio.Toolkit.Utah.EikonBox.Example
{
    /// <summary>A tool for the classic (Kobra) Eikon host.</summary>
    public class ClassicTool : EikonBoxAdapter
    {
        /// <summary>
        /// Both tool types pass the same group memento string to their base constructor.
        /// </summary>
        public ClassicTool() : base(Program.GroupMemento)
        {
        }

        /// <summary>
        /// Each tool returns its own class name as its help identifier.
        /// </summary>
        protected override string HelpId => "ClassicTool";
    }

    /// <summary>A tool for the Eikon Box service host.</summary>
    public class BoxedTool : EikonBoxAdapterBoxed
    {
        public BoxedTool() : base(Program.GroupMemento)
        {
        }

        protected override string HelpId => "BoxedTool";
    }

    /// <summary>Does the host's part: hands each tool the host, puts a context into it and runs the window.</summary>
    public static class Program
    {
        internal const string GroupMemento = "<AphroditeGroup><State /></AphroditeGroup>";

        /// <summary>
        /// A general navigation context that names one entity by a RIC identifier and is put into
        /// both tools.
        /// </summary>
        private const string Context = "<Navigation xmlns=\"http://www.reuters.com/ns/2005/06/21/ccf\"><Entities><Entity><Identifier namespace=\"RIC\">IBM.N</Identifier></Entity></Entities></Navigation>";

        [STAThread]
        public static void Main()
        {
            // Both tools are given this one host instance.
            var host = new EikonHost();
            var classic = new ClassicTool();
            var boxed = new BoxedTool();

            ((IKobraViewServicesProvider)classic).SetServicesProvider(host);
            ((IRemoteEikonBoxServiceView)boxed).Load(host);
            ((IAppServicesProvider)boxed).SetServicesProvider(host);

            // With two columns, the tools fill the grid in the order they are added, classic
            // first.
            var tools = new UniformGrid { Columns = 2 };
            tools.Children.Add(classic);
            tools.Children.Add(boxed);
            var window = new Window { Title = "Eikon tools", Width = 800, Height = 450, Content = tools };
            // The context is put only after Loaded, when both tools are in the window. By then
            // each tool has already been given the host.
            window.Loaded += (o, e) =>
            {
                ((IKobraViewNavigation)classic).PutContext(NavigationContextType.General, Context);
                ((IAppNavigation)boxed).PutContext(NavigationContextType.General, Context);
            };
            // Closing the window ends the application.
            window.Closed += (o, e) => Application.Current.Shutdown();
            Application.Current.Run(window);
        }
    }
}
