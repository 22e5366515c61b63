// Stand-in for the Eikon desktop host, which loads the tools: it answers their service queries by
// interface name, takes its settings and cpurl mapping from the Kobra configuration and platform-protocol
// stand-ins, and writes to the console what the tools ask of it.
using System;
using CommonPlatformProtocol;
using CyvaVio.Container.Integration;
using KobraProviderManager;

namespace CyvaVio.Container.Host
{
    public class EikonHost : IKobraHostServicesProvider, IHostServicesProvider, IKobraHostHelp, IKobraHostNavigator,
        IKobraHostContextMenu, IKobraHostProviderManager, IKobraHostCPProtocol, IHostHelp, IHostNavigation, IRemoteEikonBoxServiceHost
    {
        /// <summary>The service of the interface of that name, or null.</summary>
        public object QueryService(string serviceName)
        {
            return GetType().GetInterface(serviceName) != null ? this : null;
        }

        public IKobraHostPropertyProvider FindPropertyProvider(string providerName)
        {
            return new KobraProviderManagerClass().FindPropertyProvider(providerName) as IKobraHostPropertyProvider;
        }

        public string GetPlatformIndependentUrl(string url)
        {
            return new CCommonPlatformProtocolClass().GetPlatformIndependentUrl(url);
        }

        public void WebHelp(string helpId, string topicId, int contextId)
        {
            ShowHelp(helpId, topicId, contextId);
        }

        public void ShowHelp(string helpId, string topicId, int contextId)
        {
            Console.WriteLine("Help {0} topic {1}", helpId, topicId);
        }

        public void Navigate(string target, NavigationTargetType targetType, string context, NavigationActionType actionType)
        {
            Console.WriteLine("Navigate to {0} ({1}, {2}): {3}", target, targetType, actionType, context);
        }

        public void OpenContextMenu(int x, int y)
        {
            Console.WriteLine("Open context menu at {0},{1}", x, y);
        }

        public void CloseContextMenu()
        {
            Console.WriteLine("Close context menu");
        }

        public void ContextValidated(string context, NavigationContextType contextType, bool isNew)
        {
            Console.WriteLine("Context validated ({0}): {1}", contextType, context);
        }

        public void LoadCompleted(EikonBoxServiceStatus status)
        {
            Console.WriteLine("Load completed: {0}", status);
        }
    }
}
