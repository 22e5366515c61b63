// Stand-in for the Eikon host's API, CyvaVio.Container.Integration: the interfaces and types through
// which the classic (Kobra) host and the Eikon Box service host talk to a tool, as this library calls them.
using System;
using System.Collections.Generic;
using System.Xml;

namespace CyvaVio.Container.Integration
{
    [Flags]
    public enum NavigationSupportedType
    {
        ChainNavigate = 1,
        ChainRequest = 2,
        MapQuery = 4,
        Both = ChainNavigate | ChainRequest
    }

    public enum NavigationContextType
    {
        General
    }

    public enum NavigationTargetType
    {
        NewWindow,
        PopOut,
        Port,
        Tool
    }

    public enum NavigationActionType
    {
        Default,
        Launch,
        Nova,
        Eikon
    }

    public enum EikonBoxServiceStatus
    {
        Loaded
    }

    public enum CommandBarType
    {
        ContextMenu
    }

    public enum CommandBarEntryType
    {
        Item,
        SubMenu
    }

    /// <summary>Called back with the context asked for by AsyncGetContext.</summary>
    public delegate void ContextReceived(int cookie, string context);

    /// <summary>An entry of a host command bar (menu).</summary>
    public class CommandBarEntry
    {
        public CommandBarEntry(int controlId, int position, string caption)
        {
            ControlId = controlId;
            Position = position;
            Caption = caption;
        }

        public int ControlId { get; private set; }
        public int Position { get; private set; }
        public string Caption { get; private set; }
        public CommandBarEntryType EntryType { get; set; }
        public int ParentControlId { get; set; }
        public bool BeginGroup { get; set; }
    }

    // Classic (Kobra) host: the host's side.
    public interface IKobraHostServicesProvider
    {
        object QueryService(string serviceName);
    }

    public interface IKobraHostHelp
    {
        void WebHelp(string helpId, string topicId, int contextId);
    }

    public interface IKobraHostNavigator
    {
        void Navigate(string target, NavigationTargetType targetType, string context, NavigationActionType actionType);
    }

    public interface IKobraHostContextMenu
    {
        void OpenContextMenu(int x, int y);
        void CloseContextMenu();
    }

    public interface IKobraHostPropertyProvider
    {
        string GetPropertyValue(string propertyName);
    }

    public interface IKobraHostProviderManager
    {
        IKobraHostPropertyProvider FindPropertyProvider(string providerName);
    }

    public interface IKobraHostCPProtocol
    {
        string GetPlatformIndependentUrl(string url);
    }

    // Classic (Kobra) host: the view's side.
    public interface IKobraViewServicesProvider
    {
        void SetServicesProvider(IKobraHostServicesProvider servicesProvider);
    }

    public interface IKobraViewXMLArchiver
    {
        void LoadXMLPrivateData(string Data, bool bReload);
        void SaveXMLPrivateData(out string Data);
    }

    public interface IKobraViewNavigation
    {
        bool AsyncGetContext(NavigationContextType ContextType, int Cookie);
        bool GetContext(NavigationContextType ContextType, out string Context);
        NavigationSupportedType GetSupportedNavigation();
        bool PutContext(NavigationContextType ContextType, string Context);
    }

    public interface IKobraViewHelp
    {
        void InvokeHelp();
    }

    public interface IKobraViewApplyTheme
    {
        void ApplyTheme();
        void TickColorChanged();
    }

    // Eikon Box service host: the host's side.
    public interface IHostServicesProvider
    {
        object QueryService(string serviceName);
    }

    public interface IHostHelp
    {
        void ShowHelp(string helpId, string topicId, int contextId);
    }

    public interface IHostNavigation
    {
        void Navigate(string target, NavigationTargetType targetType, string context, NavigationActionType actionType);
        void ContextValidated(string context, NavigationContextType contextType, bool isNew);
    }

    public interface IRemoteEikonBoxServiceHost
    {
        void LoadCompleted(EikonBoxServiceStatus status);
    }

    // Eikon Box service host: the view's side.
    public interface IRemoteEikonBoxServiceView
    {
        void Load(IRemoteEikonBoxServiceHost serviceHost);
        void Terminate();
    }

    public interface IAppServicesProvider
    {
        void SetServicesProvider(IHostServicesProvider servicesProvider);
    }

    public interface IAppNavigation
    {
        NavigationSupportedType GetSupportedNavigation();
        bool GetContext(NavigationContextType ContextType, out string Context);
        bool PutContext(NavigationContextType ContextType, string Context);
        bool AsyncGetContext(NavigationContextType ContextType, int Cookie, ContextReceived contextReceived);
    }

    public interface IAppHelp
    {
        void ShowHelp();
    }

    public interface IAppCommandBars
    {
        IEnumerable<CommandBarEntry> GetCommandBarEntries(CommandBarType menuType);
        void Click(int controlId, string parameter);
    }

    public interface IAppSerializer
    {
        bool ReadXml(XmlReader reader);
        bool WriteXml(XmlWriter writer);
    }

    public interface IAppTheme
    {
        void OnThemeChanged();
        void OnTickColorChanged();
    }
}
