using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;

using CyvaVio.Toolkit.Utah;
using CyvaVio.Aphrodite.Foundation.Application;
using CyvaVio.Aphrodite.Foundation.Events;
using CyvaVio.Aphrodite.Common.Events;
using CyvaVio.Aphrodite.Common.Entities;
using CyvaVio.Aphrodite.Foundation.Memento;
using CyvaVio.Aphrodite.Foundation.UI;
using CyvaVio.Aphrodite.Foundation.Logging;
using CyvaVio.Wpf.Common.Dialogs;
using CyvaVio.Wpf.Common.Controls.Support;
using CyvaVio.Container.Integration;
using CyvaVio.Aphrodite.Common.ManagedCCF.Tools;
using CyvaVio.Toolkit.Utah.EikonBox.Entities;
using CyvaVio.Toolkit.Utah.EikonBox.RMC;

namespace CyvaVio.Toolkit.Utah.EikonBox
{
    /// <summary>
    /// This class defines the adapter between Classic and Aphrodite.
    /// Typcially, developers will choose to derive from <see cref="EikonBoxAdapter"/> or <see cref="EikonBoxAdapterBoxed"/>.
    /// </summary>
    [ServiceBehavior(InstanceContextMode=InstanceContextMode.Single, IncludeExceptionDetailInFaults=true)]
    public abstract class EikonBoxAdapterBoxed : UserControl, IRemoteEikonBoxServiceView, IAppServicesProvider, IAppNavigation, IAppHelp, IAppCommandBars, IAppSerializer, IAppTheme
    {
        #region Member

        /// <summary>
        /// The context menu captured from the Aphrodite container, used to build the host command bar entries.
        /// </summary>
        private ContextMenu _cm;

        /// <summary>
        /// Overridden. This was added for dealing with the problem where exceptions were being hidden after
        /// the pocket workspace was closed.
        /// </summary>
        static EikonBoxAdapterBoxed()
        {
            // Lets a control template keyed on this type style the adapter instead of the
            // UserControl default.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(EikonBoxAdapterBoxed), new FrameworkPropertyMetadata(typeof(EikonBoxAdapterBoxed)));

            // When hosted outside a WPF application there is no Application.Current. One is
            // created so that the dispatcher hook below has something to attach to.
            if (System.Windows.Application.Current == null)
            {
                new EikonApplication(); // The app object registers itself as the current application.
            }

            // Checked again so that the handler is attached only if an application really exists.
            if (System.Windows.Application.Current != null)
            {
                // A static constructor runs once per AppDomain, so this handler is attached only
                // once, however many adapters are created.
                System.Windows.Application.Current.DispatcherUnhandledException += HandleUnhandledException;
            }
        }

        private static void HandleUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Another handler already dealt with it, so no second dialog is shown.
            if (e.Handled) // exception already handled
            {
                return;
            }

            // No dialog is shown for these. The text is copied to the clipboard as a best effort,
            // and the exception stays unhandled.
            if (e.Exception is System.OutOfMemoryException || e.Exception is System.StackOverflowException)
            {
                try
                {
                    Clipboard.SetText(e.Exception.ToString());
                }
                catch
                {
                    // this is an extra step to catch more verbose information. In case something goes wrong, we should
                    // just ignore it and move on.
                }

                return;
            }

            // unhandled exception, show the exception report dialog
            try
            {
                ExceptionDialog exceptionDialog = new ExceptionDialog(e.Exception);
                DialogHelper.SetWindowSkin(exceptionDialog);

                // if the exception dialog is not confirmed, the exception stays unhandled.
                bool? dialogResult = exceptionDialog.ShowDialog();
                // Any result other than true, including null, leaves e.Handled unchanged.
                if (dialogResult == true)
                {
                    // exception has be handled or opt to ignore
                    e.Handled = true;
                }
            }
            catch
            {
                // this is an extra step to catch more verbose information. In case something goes wrong, we should
                // just ignore it and move on.
            }
        }

        /// <summary>
        /// Register for changes to the help ID to set the tooltip text for the Help button
        /// </summary>
        protected abstract String HelpId { get; }

        /// <summary>
        /// Gets the instance of the Aphrodite control group.
        /// </summary>
        protected AphroditeGroupControl AphroditeGroup { get; private set; }

        /// <summary>
        /// The Messaging Control instance
        /// </summary>
        protected MessageControl MessageControl { get; private set; }

        /// <summary>
        /// The View control for the Log Item
        /// </summary>
        protected LogViewer LogViewer { get; private set; }

        /// <summary>
        /// Gets the host services provider.
        /// </summary>
        /// <value>
        /// The host services provider.
        /// </value>
        protected IHostServicesProvider HostServicesProvider { get; private set; }

        /// <summary>
        /// the group control memento (as a string)
        /// </summary>
        private string GroupMemento { get; set; }
        
        /// <summary>
        /// Gets a value indicating whether [memento is applied].
        /// </summary>
        /// <value><c>true</c> if [memento is applied]; otherwise, <c>false</c>.</value>
        private bool IsMementoApplied { get; set; }

        /// <summary>
        /// Contains the last state of this client serialized to a string.
        /// </summary>
        private string LastState { get; set; }

        /// <summary>
        /// Is the template applied
        /// </summary>
        private bool IsTemplateApplied { get; set; }
        
        /// <summary>
        /// Contains the last context that was shared from Eikon. <see cref="IAppNavigation.GetContext"/> is invoked by
        /// Nova (or by other tools) to return the contextual information about this client. It does not always take
        /// a "new" context.
        /// </summary>
        private ContextualTickerChangedEventArgs ContextualTicker { get; set; }

        /// <summary>
        /// Indicates whether this tool supports navigating to other tools and sharing contextual information.
        /// </summary>
        protected virtual NavigationSupportedType SupportedNavigation => NavigationSupportedType.ChainNavigate |
                                                                         NavigationSupportedType.ChainRequest |
                                                                         NavigationSupportedType.MapQuery;
        #endregion

        #region Aphrodite Overrides

        /// <summary>
        /// Indicates whether this tool wants to use its own context menu (vs Aphrodite's context menu).
        /// If not, the context menus raised through <see cref="OnAphroditeContainerShowControlContextMenu"/> and
        /// <see cref="OnAphroditeContainerShowContainerContextMenu"/> are passed to the host command bars.
        /// </summary>
        public virtual bool UseCustomContextMenuing => true;

        /// <summary>
        /// Indicates whether this tool can be configured to use commands.eikon instead of commands.nova.
        /// </summary>
        protected virtual bool SupportsNova => false;

        /// <summary>
        /// Overridden. Called when the template is applied
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The template and the host services provider can arrive in either order. Whichever
            // comes second calls _Initialize, which needs both the template parts and the host
            // services.
            base.OnApplyTemplate();
            IsTemplateApplied = true;
            if (HostServicesProvider != null)
            {
                this._Initialize();
            }
        }

        /// <summary>
        /// After the host services are attached, allow to initialize
        /// </summary>
        virtual protected void Initialize() { }

        #endregion

        #region Constructor(s)

        /// <summary>
        /// Initializes a new instance of the <see cref="EikonBoxAdapterBoxed"/> class.
        /// </summary>
        /// <param name="groupMemento">The group memento.</param>
        protected EikonBoxAdapterBoxed(string groupMemento)
        {
            Background = Brushes.Black;
            GroupMemento = groupMemento;
            // Elements that raise this routed event are recorded in _ctxMenus, which is the
            // candidate list for right-mouse-up handling.
            AddHandler(MouseHelper.AllowContextMenuEvent, new RoutedEventHandler(this.HandleAllowContextMenuEvent));
            Loaded += HandleViewLoaded;
        }

        /// <summary>
        /// Suppresses the native right-mouse-up message and raises it as an event.
        /// </summary>
        private RightMouseUpSuppressor RMUStopper { get; set; }
        private List<ISupportContextMenu> _ctxMenus = new List<ISupportContextMenu>();
        private void HandleViewLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribed first, because Loaded can fire again when the control is re-parented.
            // Otherwise a second suppressor would be created.
            Loaded -= HandleViewLoaded;
            if (UseCustomContextMenuing)
            {
                RMUStopper = new RightMouseUpSuppressor(this);
                RMUStopper.RightMouseUp += (o, evt) =>
                {
                    // Candidates are tried in registration order. The first one under the mouse
                    // that shows its menu stops the loop.
                    foreach (var cm in _ctxMenus)
                    {
                        var elem = cm as FrameworkElement;
                        if (elem != null && elem.IsMouseOver && cm.ShowContextMenu(evt.Point))
                        {
                            break;
                        }
                    }
                };
            }
        }

        private void HandleAllowContextMenuEvent(object sender, RoutedEventArgs e)
        {
            var cm = e.OriginalSource as ISupportContextMenu;
            if (cm != null)
            {
                // Registration order decides which element gets the first chance in the
                // right-mouse-up loop.
                _ctxMenus.Add(cm);
            }
        }

        #endregion

        #region Private Methods

        private void _Initialize()
        {
            if (!IsTemplateApplied || HostServicesProvider == null)
            {
                return;
            }

            // The template must supply these parts with these names and types. The cast fails on a
            // different type, and the next line dereferences the group.
            this.AphroditeGroup = (AphroditeGroupControl)GetTemplateChild(@"PART_aphroditeGroup");
            this.AphroditeGroup.ContainerCreated += (o, e) =>
                                                    {
                                                        this.AphroditeGroup.Container.HelpLabelContent = "";
                                                        this.AphroditeGroup.Container.ShowControlContextMenu += this.OnAphroditeContainerShowControlContextMenu;
                                                        this.AphroditeGroup.Container.ShowContainerContextMenu += this.OnAphroditeContainerShowContainerContextMenu;

						                                // The lock state is copied once, when the container
						                                // is created, so the control menu adorner is hidden
						                                // when the layout is locked.
						                                this.AphroditeGroup.Container.HideControlMenuAdorner = this.AphroditeGroup.Container.LayoutManager.Locked;
                                                    };

            this.MessageControl = (MessageControl)GetTemplateChild(@"PART_messageControl");
            this.LogViewer = (LogViewer)GetTemplateChild(@"PART_logViewer");

            AphroditeGroup.EventManager.AddHandler(new CommonEvents.ContextualTickerChangedHandler(OnContextualTickerChanged));
            AphroditeGroup.EventManager.AddHandler(new CommonEvents.HostNavigationRequestHandler(OnHostNavigationRequest));
            AphroditeGroup.EventManager.AddHandler(new CommonEvents.HostPopupRequestHandler(OnHostPopupRequest));
            
            // Derived Initialize runs before ApplyMemento, so subclass setup happens before state
            // is restored and the group is locked.
            Initialize();
            ApplyMemento();
        }

        /// <summary>
        /// Query the host services provider for the specified service.
        /// </summary>
        /// <typeparam name="T">Type of service to display</typeparam>
        /// <returns>
        /// Instantiated service object
        /// </returns>
        protected T QueryService<T>() where T: class
        {
            // The service is requested by the short type name; for example, IHostHelp is asked for
            // as "IHostHelp". Returns null without a provider or when the result is not a T.
            return HostServicesProvider != null ? HostServicesProvider.QueryService(typeof(T).Name) as T : null;            
        }

        /// <summary>
        /// Event handler to pass Help request to host
        /// </summary>
        /// <param name="topicId"></param>
        protected void InvokeHelp(string topicId = null)
        {
            if (HostServicesProvider == null)
            {
                return;
            }
        
            IHostHelp iHostHelp = this.QueryService<IHostHelp>();
            // Nothing happens without a host help service or a non-empty HelpId.
            if (iHostHelp != null && !String.IsNullOrEmpty(HelpId))
            {
                iHostHelp.ShowHelp(this.HelpId, topicId, -1);
	        }
        }

        /// <summary>
        /// Reads the instrument from the navigation context supplied by the host and broadcasts
        /// it as a ticker change.
        /// </summary>
        /// <param name="contextType">Type of the context to be updated.</param>
        /// <param name="context">New context that the host wants to inject into this tool.</param>
        /// <returns>TRUE if the context could be updated.</returns>
        protected virtual bool SetContext(NavigationContextType contextType, string context)
        {
            try
            {
                // Only the first identifier of the first nested entity is used. Any failure, from
                // parsing or from empty entity lists, returns false.
                var nav = XmlSerializerHelper.Instance.Deserialize<Navigation>(context);
                var id = nav.Entities[0].Entities[0].Identifier;
                OnTickerChanged(id.Value);
                return true;
            }
            catch
            {
                // if anything bad happens, don't kill the whole app
            }
            return false;
        }

        private void OnTickerChanged(string itemCode)
        {
            // Relies on _Initialize having set AphroditeGroup.
            AphroditeEventManager evtMgr = this.AphroditeGroup.EventManager;
            if (evtMgr == null)
            {
                return;
            }
            
            // get the ric without the exchange
            string ric = itemCode;
            // The ric is cut at the first dot. For example, "IBM.N" gives Code "IBM" and Cusip
            // "IBM.N", and "A.B.C" gives Code "A". Without a dot both entries hold the same text.
            if (ric.Contains("."))
            {
                ric = ric.Substring(0, ric.IndexOf(@"."));
            }

            var ticker = new Ticker { Tickers = new Dictionary<TickerType, string> { { TickerType.Code, ric }, { TickerType.Cusip, itemCode } } };
            var args = new TickerChangedEventArgs( ticker );
            evtMgr.Broadcast(this, new AphroditeEventArgs<TickerChangedEventArgs>(CommonEvents.Ticker, this, args));
        }

        /// <summary>
        /// Gets the control state in a serialized form.
        /// </summary>
        /// <returns></returns>
        private string GetControlState()
        {
            if (this.AphroditeGroup == null)
            {
                // Before initialization, the state read by ReadXml is returned, so saving early
                // keeps the prior state instead of writing an empty one.
                return this.LastState ?? string.Empty;
            }

            var mementoState = AphroditeGroupMementoState.ExtractMementoState(AphroditeGroup.GetMemento());
            if (mementoState != null)
            {
                return mementoState.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Applies the memento.
        /// </summary>
        private void ApplyMemento()
        {
            // The memento is applied at most once. The flag is set only after every precondition
            // below passes, so a call made before the group or the provider is ready can still
            // succeed later.
            if (this.IsMementoApplied)
            {
                return;
            }

            if (this.HostServicesProvider == null)
            {
                return;
            }

            if (this.AphroditeGroup == null)
            {
                return;
            }

            // With an empty GroupMemento nothing is applied, and the group is neither locked nor
            // made visible here.
            if (string.IsNullOrEmpty(this.GroupMemento))
            {
                return;
            }

            this.IsMementoApplied = true;

            var memento = AphroditeGroupMemento.FromString(this.GroupMemento);
            // Saved user state from ReadXml is overlaid on the base memento before it is set, so a
            // restored layout carries the last state.
            if (!string.IsNullOrEmpty(this.LastState))
            {
                var mementoState = AphroditeGroupMementoState.FromString(this.LastState);
                mementoState.ApplyMementoState(memento);
            }

            this.AphroditeGroup.SetMemento(memento);
            // The group is locked and shown only after its memento is set.
            this.AphroditeGroup.LockAll();
            this.AphroditeGroup.Visibility = Visibility.Visible;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Called when a host navigation request is made.
        /// </summary>
        /// <param name="sender">Instance of the sender.</param>
        /// <param name="args">The <see cref="CyvaVio.Aphrodite.Foundation.Events.AphroditeEventArgs`1" /> instance containing the event data.</param>
        protected virtual void OnHostNavigationRequest(object sender, AphroditeEventArgs<HostNavigationRequestEventArgs> args)
        {
            // Navigation is attempted only when a non-empty path is present and the host offers
            // IHostNavigation.
            if (args.Payload != null && !string.IsNullOrEmpty(args.Payload.NavigationPath))
            {
                IHostNavigation iHostNavigation = this.QueryService<IHostNavigation>();
                if (iHostNavigation != null)
                {
                    iHostNavigation.Navigate(args.Payload.NavigationPath, NavigationTargetType.Port, null, NavigationActionType.Nova);
                }
            }
        }

        /// <summary>
        /// Called when a host popup request is made.
        /// </summary>
        /// <param name="sender">Instance of the sender.</param>
        /// <param name="args">The <see cref="CyvaVio.Aphrodite.Foundation.Events.AphroditeEventArgs`1" /> instance containing the event data.</param>
        protected virtual void OnHostPopupRequest(object sender, AphroditeEventArgs<HostPopupRequestEventArgs> args)
        {
            // Both Data and ServiceName must be non-empty; otherwise the request is ignored
            // without logging.
            if (args.Payload != null && !string.IsNullOrEmpty(args.Payload.Data) && !string.IsNullOrEmpty(args.Payload.ServiceName))
            {
                IHostNavigation iHostNavigation = this.QueryService<IHostNavigation>();
                if (iHostNavigation == null)
                {
                    ApplicationContext.LoggingProvider.LogInfo("IHostNavigation is null.  Navigation is cancelled.");
                    return;
                }
                ApplicationContext.LoggingProvider.LogInfo("Invoking IHostNavigation.Navigate with Service Name '{0}' and payload: {1}{2}", args.Payload.ServiceName, Environment.NewLine, args.Payload.Data);
                iHostNavigation.Navigate(args.Payload.ServiceName, NavigationTargetType.Tool, args.Payload.Data, NavigationActionType.Eikon);
            }
        }

        /// <summary>
        /// Called when the contextual ticker changes.
        /// </summary>
        /// <param name="sender">Instance of the sender.</param>
        /// <param name="args">The <see cref="CyvaVio.Aphrodite.Foundation.Events.AphroditeEventArgs`1" /> instance containing the event data.</param>
        protected virtual void OnContextualTickerChanged(object sender, AphroditeEventArgs<ContextualTickerChangedEventArgs> args)
        {
            // The ticker is stored even when no navigation service exists, so GetContext can still
            // return it later.
            if (args.Payload != null)
            {
                this.ContextualTicker = args.Payload;
                IHostNavigation host = this.QueryService<IHostNavigation>();
                if (host != null && this.ContextualTicker != null)
                {
                    host.ContextValidated(this.ContextualTicker.GetNavigationXml(), NavigationContextType.General, false);
                }
            }
        }


        /// <summary>
        /// Applies the theme.
        /// </summary>
        /// <param name="themeName">Name of the theme.</param>
        /// <param name="isTickColorChange"></param>
        protected virtual void ApplyTheme(String themeName, bool isTickColorChange)
        {
            // Theme changes arriving before initialization are ignored.
            if (this.AphroditeGroup == null)
            {
                return;
            }

            var themeChangedEventArgs = new ThemeChangedEventArgs(themeName, isTickColorChange);
            this.AphroditeGroup.EventManager.Broadcast(this, new AphroditeEventArgs<ThemeChangedEventArgs>(CommonEvents.ThemeChangedRequest, this, themeChangedEventArgs));
        }

        /// <summary>
        /// Called when a the context menu for an Aphrodite control is invoked.
        /// </summary>
        /// <param name="sender">Instance of the sender.</param>
        /// <param name="e">The <see cref="CyvaVio.Aphrodite.Foundation.Events.ShowContextMenuEventArgs"/> instance containing the event data.</param>
        private void OnAphroditeContainerShowControlContextMenu(object sender, ShowContextMenuEventArgs e)
        {
            // When the tool does not use its own menus, the menu is captured and marked handled so
            // Aphrodite does not show it. The host later collects it through GetCommandBarEntries.
            if (!UseCustomContextMenuing)
            {
                _cm = e.ContextMenu;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Called when a the context menu for an Aphrodite container is invoked.
        /// </summary>
        /// <param name="sender">Instance of the sender.</param>
        /// <param name="e">The <see cref="CyvaVio.Aphrodite.Foundation.Events.ShowContextMenuEventArgs"/> instance containing the event data.</param>
        private void OnAphroditeContainerShowContainerContextMenu(object sender, ShowContextMenuEventArgs e)
        {
            // Same capture rule as for control menus: the most recent menu replaces any earlier
            // one not yet collected.
            if (!UseCustomContextMenuing)
            {
                _cm = e.ContextMenu;
                e.Handled = true;
            }
        }

        #endregion
        #region IAppNavigation Members

        /// <summary>
        /// Gets the supported navigation for this tool.
        /// </summary>
        /// <returns>
        /// NavigationSupportedType specifying the supported navigation(s) for this tool.
        /// </returns>
        NavigationSupportedType IAppNavigation.GetSupportedNavigation()
        {
            return this.SupportedNavigation;
        }

        /// <summary>
        /// Gets the context of of the current tool.  This is invoked every time
        /// the tool class initiates a navigation.  Provider of this method
        /// should return the ticker (or in Biz Planner's case) context of the
        /// current tool so it can be passed to another tool.  The ContextType
        /// parameter allows the provider to distinguish
        /// between different types of context, for example this could be used
        /// to differentiate as between a IDN_LD1 format context and an XML
        /// document context.  NOTE:  This method is synchronous and is expected
        /// to return immediately with a relevant context from the page.
        /// </summary>
        /// <param name="ContextType">
        /// Specifies the format type that is requested by the Host e.g. if the
        /// Host only understands XML (not AIE IDN_LD1), it passes
        /// "cwsContextMarket"
        /// </param>
        /// <param name="Context">
        /// If successful, the context of the current tool formatted in the type
        /// specified in ContextType.
        /// </param>
        /// <returns>
        /// True if successful, false if failed
        /// </returns>
        bool IAppNavigation.GetContext(NavigationContextType ContextType, out string Context)
        {
            // ContextType is not consulted; the navigation XML is always returned. Returns false
            // with an empty string until a ticker has been shared.
            if (this.ContextualTicker != null && this.ContextualTicker.Ticker != null)
            {
                Context = this.ContextualTicker.GetNavigationXml();
                return true;
            }
            Context = string.Empty;
            return false;
        }

        /// <summary>
        /// Inject a context into the current tool via navigation. Depending on the type of tool, this
        /// method can be invoked on the main thread or on a dedicated thread created and run by an
        /// external host application. Regardless of the thread, the UI must be accessed from the main
        /// thread.
        /// </summary>
        /// <param name="ContextType">
        /// Specifies the format type that is supplied by the Host e.g. if the
        /// Host only understands XML (not AIE IDN_LD1), it passes
        /// "cwsContextMarket"
        /// </param>
        /// <param name="Context">
        /// The new context formatted in the type specified in ContextType.
        /// </param>
        /// <returns>
        /// True if operation was successful, false if operation failed
        /// </returns>
        bool IAppNavigation.PutContext(NavigationContextType ContextType, string Context)
        {
            // The host may call from its own thread. Dispatcher.Invoke runs SetContext on the UI
            // thread and blocks the caller until it returns.
            Func<bool> f = () =>
            {
                return this.SetContext(ContextType, Context);
            };

            return this.Dispatcher.Invoke(f);
        }

        /// <summary>
        /// Allows the Bridge to distinguish synchronous and asynchronous calling terminology. Could be used as an asynch version of GetContext() to retrieve a client defined contect.  
        /// </summary>
        /// <param name="ContextType"> Specifies the format type that is supplied by the Host 
        /// </param>
        /// <param name="Cookie"> 
        /// Specifies a unique identifer that will be passed to the ContextReceived event.
        /// </param>
        /// <param name="contextReceived"> delegate function to call when context has completed
        /// </param>
        /// <returns>
        /// True if operation was successful, spec states ignore if only partial support
        /// </returns>
        bool IAppNavigation.AsyncGetContext(NavigationContextType ContextType, int Cookie, ContextReceived contextReceived)
        {
            // Asynchronous retrieval is not offered, and contextReceived is never called.
            return false;
        }

        #endregion

        #region IRemoteEikonBoxServiceView Members

        /// <summary>
        /// Load the specified service host.
        /// </summary>
        /// <param name="serviceHost">The service host.</param>
        void IRemoteEikonBoxServiceView.Load(IRemoteEikonBoxServiceHost serviceHost)
        {
            // Loading is reported as complete at once.
            serviceHost.LoadCompleted(EikonBoxServiceStatus.Loaded);
        }

        /// <summary>
        /// Terminates this instance.
        /// </summary>
        void IRemoteEikonBoxServiceView.Terminate()
        {
            // Close all dialogs on this thread. This must be called whenever we host UI in a tacked thread (e.g. news, excel).
            DialogHelper.CloseAllDialogs(Dispatcher);
        }

        #endregion

        #region IAppServicesProvider Members

        /// <summary>
        /// Sets the services provider.
        /// </summary>
        /// <param name="servicesProvider">The services provider.</param>
        void IAppServicesProvider.SetServicesProvider(IHostServicesProvider servicesProvider)
        {
            // The first provider wins. Later calls are ignored, so EikonBoxInitialization runs at
            // most once per instance.
            if (HostServicesProvider != null)
            {
                // do not initialize twice
                return;
            }

            HostServicesProvider = servicesProvider;

            // hook into the Aphrodite and Logging API
            EikonBoxInitialization.Initialize(this, this.SupportsNova);

            // If the template is already applied, initialize now; otherwise OnApplyTemplate will
            // do it once the template arrives.
            if (IsTemplateApplied)
            {
                _Initialize();
            }
        }

        #endregion

        #region IAppHelp Members

        /// <summary>
        /// Shows the help.
        /// </summary>
        void IAppHelp.ShowHelp()
        {
            InvokeHelp();
        }

        #endregion

        #region IAppCommandBar Implementation
        IEnumerable<CommandBarEntry> IAppCommandBars.GetCommandBarEntries(CommandBarType menuType)
        {
            switch (menuType)
            {
                case CommandBarType.ContextMenu:
                    // Each request renumbers the menu. Ids from an earlier request are invalid
                    // from here on.
                    this._menuButtons.Clear();
                    List<CommandBarEntry> commandBarControls = new List<CommandBarEntry>();
                    if (_cm != null)
                    {
                        // Ids start at 1 and run depth-first across the whole tree, so they are
                        // unique within one request.
                        int menuId = 1;
                        AddMenuItems(_cm.Items, commandBarControls, ref menuId);
                    }
                    // The captured menu is consumed, so a second request with no new menu returns
                    // an empty list.
                    _cm = null;
                    return commandBarControls;
            }

            // Menu types other than ContextMenu get null, not an empty list.
            return null;
        }

        private readonly Dictionary<int, MenuItem> _menuButtons = new Dictionary<int, MenuItem>();
        void IAppCommandBars.Click(int controlId, string parameter)
        {
            // Unknown ids are ignored. After any click, the map and the captured menu are cleared,
            // so each built menu serves only one click.
            if (this._menuButtons.ContainsKey(controlId))
            {
                this._menuButtons[controlId].RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
            }
            this._menuButtons.Clear();
            _cm = null;
        }

        private void AddMenuItems(ItemCollection menuItems, List<CommandBarEntry> commandBarControls, ref int menuId, int parentControlId = -1)
        {
            // Positions are 1-based within each level. A separator takes no position; it sets
            // BeginGroup on the next item. For example, [A, Separator, B] gives A position 1 and B
            // position 2 with BeginGroup.
            int position = 1;
            bool addSeparator = false;
            foreach (var item in menuItems)
            {
                if (item is Separator)
                {
                    addSeparator = true;
                    continue;
                }

                var menuItem = item as MenuItem;
                if (!AddMenuItem(menuItem, commandBarControls, addSeparator, position++, ref menuId, parentControlId))
                {
                    // A skipped item gives its position back, so the numbering has no gaps.
                    position--;
                }

                // The flag is cleared even when the item is skipped, so a separator followed by a
                // non-string item marks nothing.
                addSeparator = false;
            }
        }

        private bool AddMenuItem(MenuItem menuItem, List<CommandBarEntry> commandBarControls, bool addSeparator, int position, ref int menuId, int parentControlId)
        {
            if (menuItem != null)
            {
                // Only string headers can be passed to the host. Other items are logged, skipped
                // and reported as not added.
                if (menuItem.Header is String)
                {
                    if (menuItem.Items.Count > 0)
                    {
                        // A submenu takes its id before its children. For example, [File{Open,
                        // Save}, Exit] gives File 1, Open 2, Save 3 and Exit 4; Open and Save have
                        // parent 1 and positions 1 and 2.
                        int subMenuId = menuId++;
                        var parentMenuItem = new CommandBarEntry(subMenuId, position, (string)menuItem.Header)
                        {
                            EntryType = CommandBarEntryType.SubMenu,
                            ParentControlId = parentControlId
                        };
                        if (addSeparator)
                        {
                            parentMenuItem.BeginGroup = true;
                        }
                        commandBarControls.Add(parentMenuItem);
                        // Submenus are mapped too, so a click on the submenu entry raises its own
                        // Click event.
                        this._menuButtons.Add(subMenuId, menuItem);

                        CreateSubMenus(subMenuId, commandBarControls, menuItem, ref menuId);

                    }
                    else
                    {
                        var btn = new CommandBarEntry(menuId++, position, (string)menuItem.Header)
                        {
                            EntryType = CommandBarEntryType.Item,
                            ParentControlId = parentControlId
                        };
                        if (addSeparator)
                        {
                            btn.BeginGroup = true;
                        }
                        commandBarControls.Add(btn);
                        this._menuButtons.Add(btn.ControlId, menuItem);
                    }
                    return true;
                }
                else
                {
                    ApplicationContext.LoggingProvider.LogError("Unable to create menu item. Header must be a string.");
                }
            }
            return false;
        }

        private void CreateSubMenus(int parentControlId, List<CommandBarEntry> commandBarControls, MenuItem parentMenuItem, ref int menuId)
        {
            if (parentMenuItem.Items.Count > 0)
            {
                AddMenuItems(parentMenuItem.Items, commandBarControls, ref menuId, parentControlId);
            }
        }
        #endregion

        #region IAppSerializer Members

        /// <summary>
        /// Reads the XML.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <value>
        /// <c>true</c> if XML was read successfully; otherwise, <c>false</c>
        /// </value>
        bool IAppSerializer.ReadXml(XmlReader reader)
        {
            try
            {
                // Expects the layout that WriteXml produces: a document holding a single LastState
                // element.
                reader.Read();
                reader.ReadStartElement("LastState");
                String data = reader.ReadString();
                // On any failure LastState keeps its previous value, and true is still returned so
                // the default view loads.
                this.LastState = data;
            }
            catch
            {
                // if anything bad happens, at least display the default view.
            }
            return true;
        }

        /// <summary>
        /// Writes the XML.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <value>
        /// <c>true</c> if XML was written successfully; otherwise, <c>false</c>.
        /// </value>
        bool IAppSerializer.WriteXml(XmlWriter writer)
        {
            // LastState is refreshed from the live group before writing. Before initialization,
            // GetControlState returns the previously read state.
            this.LastState = this.GetControlState();
            writer.WriteStartDocument();
            writer.WriteStartElement("LastState");
            writer.WriteString(LastState);
            writer.WriteEndElement();
            writer.WriteEndDocument();
            return true;
        }

        #endregion

        #region IAppTheme Members

        /// <summary>
        /// Called when a theme change occurs.
        /// </summary>
        void IAppTheme.OnThemeChanged()
        {
            // A full theme change also updates the EikonBoxInitialization theme. The tick-color
            // path below only broadcasts, with isTickColorChange set to true.
            var themeName = EikonBoxProviders.GetSettingValue("RDE_USER_CURRENT_THEME");
            EikonBoxInitialization.SetTheme(themeName);
            this.ApplyTheme(themeName, false);
        }

        /// <summary>
        /// Called when a workspace theme change occurs to color ticks.
        /// </summary>
        void IAppTheme.OnTickColorChanged()
        {
            var themeName = EikonBoxProviders.GetSettingValue("RDE_USER_CURRENT_THEME");
            this.ApplyTheme(themeName, true);
        }

        #endregion
    }
}
