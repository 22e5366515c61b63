using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Media;

using CyvaVio.Toolkit.Utah;
using CyvaVio.Aphrodite.Common.Entities;
using CyvaVio.Aphrodite.Common.Events;
using CyvaVio.Aphrodite.Common.ManagedCCF.Tools;
using CyvaVio.Aphrodite.Foundation.Application;
using CyvaVio.Aphrodite.Foundation.Events;
using CyvaVio.Aphrodite.Foundation.Logging;
using CyvaVio.Aphrodite.Foundation.Memento;
using CyvaVio.Aphrodite.Foundation.UI;
using CyvaVio.Container.Integration;
using CyvaVio.Toolkit.Utah.EikonBox.Entities;
using CyvaVio.Toolkit.Utah.EikonBox.RMC;
using CyvaVio.Wpf.Common.Dialogs;

namespace CyvaVio.Toolkit.Utah.EikonBox
{
    /// <summary>
    /// <para>Base implementation of an Eikon Toolkit Adapter.</para>
    /// <para>This class handles some standard implementation tasks,
    /// [crash/hang detection, skin notification, memento management]
    /// and allows the subclass to provide an easy-to-use wrapper over the
    /// IKobraHostServicesProvider.</para>
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    public abstract class EikonBoxAdapter : UserControl, IKobraViewServicesProvider, IKobraViewXMLArchiver, IKobraViewNavigation, IKobraViewHelp, IKobraViewApplyTheme
    {
        #region Data Members

        /// <summary>
        /// {0} takes the RIC, and GetContext fills it to hand the current quote back to the host.
        /// </summary>
        private const string QuoteStringFormat = "<Navigation name=\"Quote Object\"><Entities><Entity datasource=\"Q\"><Identifier namespace=\"RIC\">{0}</Identifier></Entity></Entities></Navigation>";

        #endregion

        #region EikonBoxAdapter() : static

        static EikonBoxAdapter()
        {
            // Derived adapters inherit this default style key, so unless they override it they
            // take their template, including the PART_ elements, from the style keyed by
            // EikonBoxAdapter.
            Window.DefaultStyleKeyProperty.OverrideMetadata(typeof(EikonBoxAdapter), new FrameworkPropertyMetadata(typeof(EikonBoxAdapter)));

            // Ensures the unhandled exception handler is set [see HandleUnhandledException(...)].
            if (Application.Current == null)
            {
                // Constructing an Application sets Application.Current, so the handler below can
                // be attached even when the host created none. The static constructor runs once,
                // so the handler is attached once.
                new EikonApplication();
            }
            if (Application.Current != null)
            {
                Application.Current.DispatcherUnhandledException += HandleUnhandledException;
            }
        }

        /// <summary>
        /// If the dialog returns anything but true, the exception stays unhandled and WPF ends the
        /// application.
        /// </summary>
        private static void HandleUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // If we are handled somewhere else, let it be.
            if (e.Handled)
            {
                return;
            }

            // If we are out of memory, we can't do ANYTHING. All we can do is
            // die.
            if (e.Exception is OutOfMemoryException
                || e.Exception is StackOverflowException)
            {
                // We can still copy the exception to the clipboard.
                try
                {
                    // Clipboard failures are ignored. Handled stays false, so the process still
                    // goes down.
                    Clipboard.SetText(e.Exception.ToString());
                }
                catch
                {
                }
                return;
            }

            // Shown through plain ShowDialog with no owner, not through DialogHelper.
            ExceptionDialog dlg = new ExceptionDialog(e.Exception);
            DialogHelper.SetWindowSkin(dlg);
            if (dlg.ShowDialog() == true)
            {
                e.Handled = true;
            }
        }
        #endregion EikonBoxAdapter() : static

        #region Properties

        /// <summary>
        /// Gets the aphrodite group.
        /// </summary>
        protected AphroditeGroupControl AphroditeGroup { get; private set; }

        /// <summary>
        /// Gets the message control.
        /// </summary>
        protected MessageControl MessageControl { get; private set; }

        /// <summary>
        /// Gets the log viewer.
        /// </summary>
        protected LogViewer LogViewer { get; private set; }

        /// <summary>
        /// Gets the Kobra host services provider.
        /// </summary>
        protected IKobraHostServicesProvider KobraHostServicesProvider { get; private set; }

        private string GroupMemento { get; set; }

        private bool IsMementoApplied { get; set; }

        private string LastState { get; set; }

        private bool IsTemplateApplied { get; set; }

        private ContextualTickerChangedEventArgs ContextualTicker { get; set; }

        /// <summary>
        /// Gets the help identifier.
        /// </summary>
        /// <value>The help identifier.</value>
        protected abstract string HelpId { get; }

        /// <summary>
        /// <para>Identifies the type of navigation the component supports.</para>
        /// </summary>
        protected virtual NavigationSupportedType SupportedNavigation => NavigationSupportedType.Both;

        private RightMouseUpSuppressor RMUStopper { get; set; }

        /// <summary>
        /// Filled from AllowContextMenu events. Nothing here removes entries, and the same element
        /// can be added more than once.
        /// </summary>
        private List<ISupportContextMenu> _ctxMenus = new List<ISupportContextMenu>();

        #endregion

        #region EikonBoxAdapter(...)
        protected EikonBoxAdapter(string groupMemento)
        {
            Background = Brushes.Black;
            GroupMemento = groupMemento;
            // Registered as a routed handler, so AllowContextMenu raised by any descendant reaches
            // this control.
            AddHandler(MouseHelper.AllowContextMenuEvent, new RoutedEventHandler(HandleAllowContextMenuEvent));
            Loaded += HandleViewLoaded;

        }
        #endregion EikonBoxAdapter(...)

        #region UseCustomContextMenuing : bool {virtual get;}

        /// <summary>
        /// You can override this and set to be false if you want Kobra to do our context menuing.
        /// </summary>
        public virtual bool UseCustomContextMenuing
        {
            get { return true; }
        }

        #endregion

        #region SupportsNova : bool {virtual get;}

        protected virtual bool SupportsNova
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region OnApplyTemplate(...)
        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code 
        /// or internal processes (such as a rebuilding layout pass) call 
        /// System.Windows.Controls.Control.ApplyTemplate. In simplest terms, this means 
        /// the method is called just before a UI element displays in an application. 
        /// For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // _Initialize needs both the template and the host provider. Whichever of this and
            // SetServicesProvider comes last runs it, and each later template application with a
            // provider present runs it again.
            IsTemplateApplied = true;
            if (KobraHostServicesProvider != null)
            {
                _Initialize();
            }
        }
        #endregion OnApplyTemplate(...)

        /// <summary>
        /// If your component must do something before the SetServicesProvider get called
        /// override this. This is typically done when the view are hosted via
        /// View2 rather than View when Kobra supports that.
        /// </summary>
        protected virtual void Initialize()
        {
        }

        #region HandleViewLoaded(...)
        private void HandleViewLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribed at once so only one suppressor is created even if Loaded fires again.
            Loaded -= HandleViewLoaded;
            if (UseCustomContextMenuing)
            {
                RMUStopper = new RightMouseUpSuppressor(this);
                RMUStopper.RightMouseUp += RMUStopper_RightMouseUp;
            }
        }

        #endregion HandleViewLoaded(...)
        #region RMUStopper_RightMouseUp(...)
        private void RMUStopper_RightMouseUp(object sender, PointEventArgs e)
        {
            // Ask the mouse-over ISupportContextMenu implementation to generate its menu items 
            // and popup the menu.  If anything returns true, it did this and we stop.
            foreach (var supportsMenu in _ctxMenus)
            {
                // Checked in registration order. The first mouse-over element that returns true
                // wins, even if a nested one registered later is also under the mouse.
                var common = supportsMenu as FrameworkElement;
                if (common != null && common.IsMouseOver)
                {
                    if (supportsMenu.ShowContextMenu(e.Point)) 
                        break;
                }
            }
        }

        #endregion RMUStopper_RightMouseUp(...)
        #region HandleAllowContextMenuEvent(...)
        private void HandleAllowContextMenuEvent(object sender, RoutedEventArgs e)
        {
            var isMenu = e.OriginalSource as ISupportContextMenu;
            if (isMenu != null)
            {
                _ctxMenus.Add(isMenu);
            }
        }
        #endregion HandleAllowContextMenuEvent(...)

        #region _Initialize()
        private void _Initialize()
        {
            // Make sure both the host and the template are initialized.
            if (!IsTemplateApplied || KobraHostServicesProvider == null)
            {
                return;
            }

            // Get the happy native controls in the xaml template.
            AphroditeGroup = (AphroditeGroupControl)GetTemplateChild("PART_aphroditeGroup");
            // The template must supply all three parts with these types. A wrong type throws on
            // the cast, and a missing group part leaves AphroditeGroup null, so the handler
            // registration below throws.
            MessageControl = (MessageControl)GetTemplateChild("PART_messageControl");
            LogViewer = (LogViewer)GetTemplateChild("PART_logViewer");

            // Handle messages/events from the content components.
            AphroditeGroup.EventManager.AddHandler(new CommonEvents.ContextualTickerChangedHandler(OnContextualTickerChanged));
            AphroditeGroup.EventManager.AddHandler(new CommonEvents.HostNavigationRequestHandler(OnHostNavigationRequest));
            AphroditeGroup.EventManager.AddHandler(new CommonEvents.HostPopupRequestHandler(OnHostPopupRequest));

            // Container handlers are wired on each ContainerCreated. The adorner flag copies
            // Locked at that moment and does not follow later lock changes.
            AphroditeGroup.ContainerCreated += (o, e) =>
            {
                AphroditeGroup.Container.ShowControlContextMenu += OnAphroditeContainerShowControlContextMenu;
                AphroditeGroup.Container.HideControlMenuAdorner = AphroditeGroup.Container.LayoutManager.Locked;
            };

            // Subclass hook. It runs after the parts and event handlers are in place and before
            // the memento is applied.
            Initialize();

            // Once all initialization of the rendering surface has been completed, 
            // we can actually reset the memento from its initial value.
            DispatcherTimer timer = new DispatcherTimer() { Interval = TimeSpan.FromMilliseconds(100) };
            // The memento is applied once, about 100 ms later on the UI thread. The timer stops on
            // its first tick, and ApplyMemento also guards against repeats.
            timer.Tick += (o2, e2) => { timer.Stop(); ApplyMemento(); };
            timer.Start();
        }
        #endregion _Initialize()

        #region QueryService<T>() : T where T : class
        protected T QueryService<T>()
            where T : class
        {
            if (KobraHostServicesProvider != null)
            {
                // Services are looked up by the short type name only, e.g. "IKobraHostHelp", and a
                // result not assignable to T comes back as null.
                return KobraHostServicesProvider.QueryService(typeof(T).Name) as T;
            }
            return null;
        }
        #endregion QueryService<T>() : T where T : class

        #region InvokeHelp(...)
        protected void InvokeHelp(string topicId = null)
        {
            if (KobraHostServicesProvider == null)
            {
                return;
            }

            IKobraHostHelp svc = QueryService<IKobraHostHelp>();
            // Nothing happens unless the subclass supplies a non-empty HelpId.
            if (svc != null && !string.IsNullOrEmpty(HelpId))
            {
                svc.WebHelp(HelpId, topicId, -1);
            }
        }
        #endregion InvokeHelp(...)

        #region SetContext(...)
        /// <summary>
        /// contextType is ignored. Any failure is caught and reported as false, for example
        /// malformed XML, missing entity levels, or AphroditeGroup not yet initialized.
        /// </summary>
        protected virtual bool SetContext(NavigationContextType contextType, string context)
        {
            try
            {
                // If the xml message is of type 'Navigation', get the Identifier value.
                // Value is assumed to be a ticker and a broadcast is done for the contextual ticker event.
                Navigation navigation = XmlSerializerHelper.Instance.Deserialize<Navigation>(context);

                // Since navigation type has already been handled by the above events, the fall through 
                // navigation event handling in the OnMessageContainerHost*Request will set the Handled flag to true 
                // - in other words, only the above navigation events are recognized during fallthrough.
                Identifier identifier = navigation.Entities[0].Entities[0].Identifier;
                OnTickerChanged(identifier.Value);
                return true;
            }
            catch
            {
            }

            return false;
        }
        #endregion SetContext(...)

        #region OnTickerChanged(...)
        private void OnTickerChanged(string itemCode)
        {
            // Get the global event manager and send the initial state through the system.
            AphroditeEventManager eventManager = AphroditeGroup.EventManager;
            if (eventManager == null)
            {
                return;
            }

            // Remove the exchange to leave the organization.
            string tickerString = itemCode;
            if (tickerString.Contains("."))
            {
                // The short name is the text before the first dot: "ABC.XY" becomes "ABC", "A.B.C"
                // becomes "A", and a code without a dot is used unchanged. The Ric entry always
                // keeps the full code.
                tickerString = tickerString.Substring(0, tickerString.IndexOf("."));
            }

            // Construct the new ticker and broadcast it.
            Ticker ticker = new Ticker()
            {
                Tickers = new Dictionary<TickerType, string>()
                {
                    { TickerType.ShortName, tickerString },
                    { TickerType.Ric, itemCode }
                }
            };

            // Create the event args using the ticker and broadcast the ticker changed event.
            TickerChangedEventArgs args = new TickerChangedEventArgs(ticker);
            eventManager.Broadcast<TickerChangedEventArgs>(this, new AphroditeEventArgs<TickerChangedEventArgs>(CommonEvents.Ticker, this, args));
        }

        #endregion OnTickerChanged(...)

        #region GetControlState() : string
        private string GetControlState()
        {
            if (AphroditeGroup == null)
            {
                // Before the template is initialized, a save returns the state last loaded or
                // saved, so the host's data survives a round trip.
                return LastState ?? string.Empty;
            }

            AphroditeGroupMementoState memento = AphroditeGroupMementoState.ExtractMementoState(AphroditeGroup.GetMemento());
            if (memento != null)
            {
                return memento.ToString();
            }
            return string.Empty;
        }
        #endregion GetControlState() : string

        #region ApplyMemento()
        private void ApplyMemento()
        {
            if (IsMementoApplied)
            {
                return;
            }

            if (KobraHostServicesProvider == null)
            {
                return;
            }

            if (AphroditeGroup == null)
            {
                return;
            }


            if (string.IsNullOrEmpty(GroupMemento))
            {
                return;
            }

            // Set before parsing, so a failure below is not retried on a later call. An empty
            // GroupMemento returns earlier, and the flag then stays false.
            IsMementoApplied = true;
            AphroditeGroupMemento memento = AphroditeGroupMemento.FromString(GroupMemento);
            // The host's saved state is laid over the constructor's memento before it reaches the
            // group, and the group is then locked.
            if (!string.IsNullOrEmpty(LastState))
            {
                AphroditeGroupMementoState state = AphroditeGroupMementoState.FromString(LastState);
                state.ApplyMementoState(memento);
            }

            AphroditeGroup.SetMemento(memento);
            AphroditeGroup.LockAll();
        }
        #endregion ApplyMemento()

        #region OnHostNavigationRequest(...)
        protected virtual void OnHostNavigationRequest(object sender, AphroditeEventArgs<HostNavigationRequestEventArgs> args)
        {
            if ((args.Payload != null) && !string.IsNullOrEmpty(args.Payload.NavigationPath))
            {
                IKobraHostNavigator svc = QueryService<IKobraHostNavigator>();
                if (svc != null)
                {
                    // Every navigation request opens a new window with a launch action.
                    svc.Navigate(args.Payload.NavigationPath, NavigationTargetType.NewWindow, null, NavigationActionType.Launch);
                }
            }
        }

        #endregion OnHostNavigationRequest(...)

        #region OnHostPopupRequest(...)
        protected virtual void OnHostPopupRequest(object sender, AphroditeEventArgs<HostPopupRequestEventArgs> args)
        {
            // Both Data and ServiceName must be non-empty, otherwise the request is dropped
            // without logging.
            if ((args.Payload != null) && !string.IsNullOrEmpty(args.Payload.Data) && !string.IsNullOrEmpty(args.Payload.ServiceName))
            {
                IKobraHostNavigator svc = QueryService<IKobraHostNavigator>();
                if (svc == null)
                {
                    ApplicationContext.LoggingProvider.LogInfo("IKobraHostNavigator is null.  Navigation is cancelled.");
                    return;
                }

                ApplicationContext.LoggingProvider.LogInfo("Invoking IKobraHostNavigator.Navigate with Service Name '{0}' and payload: {1}{2}", args.Payload.ServiceName, Environment.NewLine, args.Payload.Data);
                svc.Navigate(args.Payload.ServiceName, NavigationTargetType.PopOut, args.Payload.Data, NavigationActionType.Default);
            }
        }

        #endregion OnHostPopupRequest(...)

        #region OnContextualTickerChanged(...)
        protected virtual void OnContextualTickerChanged(object sender, AphroditeEventArgs<ContextualTickerChangedEventArgs> args)
        {
            // Null payloads are ignored, so the last known ticker is kept.
            if (args.Payload != null)
            {
                ContextualTicker = args.Payload;
            }
        }
        #endregion OnContextualTickerChanged(...)

        /// <summary>
        /// This is called when the theme changes. If you've got hosted controls
        /// that aren't automatically restyled, you may want to reset or apply your own stylings here.
        /// </summary>
        /// <param name="themeName">The new theme name</param>
        /// <param name="isTickColorChange">If the reason for the change is to change tick colors</param>
        protected virtual void ApplyTheme(string themeName, bool isTickColorChange)
        {
            // Theme changes that arrive before template initialization are dropped.
            if (AphroditeGroup == null)
                return;

            var args = new ThemeChangedEventArgs(themeName, isTickColorChange);
            AphroditeGroup.EventManager.Broadcast(
                this, new AphroditeEventArgs<ThemeChangedEventArgs>(CommonEvents.ThemeChangedRequest, this, args));
        }

        #region OnAphroditeContainerShowControlContextMenu(...)

        private void OnAphroditeContainerShowControlContextMenu(object sender, ShowContextMenuEventArgs e)
        {
            // Make sure the context menu provider services are available
            // before attempting to request the context menu display.
            try
            {
                // Any exception from the host menu service is swallowed, so a menu failure does
                // not reach the unhandled exception handler.
                IKobraHostContextMenu menu = QueryService<IKobraHostContextMenu>();
                if (menu != null)
                {
                    // The position is relative to this control and truncated to int before it goes
                    // to the host.
                    Point point = Mouse.GetPosition(this);
                    menu.OpenContextMenu((int)point.X, (int)point.Y);
                }
            }
            catch
            {
            }
        }
        #endregion OnAphroditeContainerShowControlContextMenu(...)

        #region OnPreviewMouseLeftButtonDown(...)
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            try
            {
                // Any left press inside the control closes the host's context menu. The event is
                // not marked handled, so the click still reaches the children.
                IKobraHostContextMenu menu = QueryService<IKobraHostContextMenu>();

                if (menu != null)
                {
                    menu.CloseContextMenu();
                }
            }
            catch (Exception)
            {
               //to avoid context menu side effects in certain scenarios
            }
        }
        #endregion OnPreviewMouseLeftButtonDown(...)

        #region IKobraViewServicesProvider Members

        #region SetServicesProvider(...)
        void IKobraViewServicesProvider.SetServicesProvider(IKobraHostServicesProvider servicesProvider)
        {
            // Only the first provider is kept, and later calls are ignored.
            if (KobraHostServicesProvider != null)
            {
                return;
            }

            KobraHostServicesProvider = servicesProvider;

            // Allow the initialization to take place in a separate non-template
            // aware component.
            EikonBoxInitialization.Initialize(KobraHostServicesProvider, this, SupportsNova);
            // The host-level setup above always runs before _Initialize wires the template parts.
            if (IsTemplateApplied)
            {
                _Initialize();
            }
        }

        #endregion SetServicesProvider(...)

        #region LoadXMLPrivateData(...)
        void IKobraViewXMLArchiver.LoadXMLPrivateData(string Data, bool bReload)
        {
            // The data is parsed and re-serialized before it is kept, and bReload is ignored. If
            // the memento has already been applied, the new state is stored but not applied to the
            // group.
            AphroditeGroupMementoState state = AphroditeGroupMementoState.FromString(Data);
            LastState = state.ToString();
        }

        #endregion LoadXMLPrivateData(...)

        #region SaveXMLPrivateData(...)
        void IKobraViewXMLArchiver.SaveXMLPrivateData(out string Data)
        {
            // Saving also refreshes LastState, so a later ApplyMemento or an early save uses this
            // snapshot.
            Data = LastState = GetControlState();
        }

        #endregion SaveXMLPrivateData(...)

        #endregion

        #region IKobraViewNavigation Members

        #region AsyncGetContext(...)
        bool IKobraViewNavigation.AsyncGetContext(NavigationContextType ContextType, int Cookie)
        {
            // Asynchronous context retrieval is not supported.
            return false;
        }
        #endregion AsyncGetContext(...)

        #region GetContext(...)
        bool IKobraViewNavigation.GetContext(NavigationContextType ContextType, out string Context)
        {
            if (ContextualTicker != null && ContextualTicker.Ticker != null)
            {
                // A missing RIC still returns true with an empty identifier. For example, RIC
                // "ABC.XY" yields an Identifier element holding ABC.XY.
                string ticker = ContextualTicker.Ticker.GetTicker(TickerType.Ric) ?? string.Empty;
                Context = string.Format(QuoteStringFormat, ticker);
                return true;
            }
            else
            {
                Context = string.Empty;
                return false;
            }
        }
        #endregion GetContext(...)

        #region GetSupportedNavigation(...)
        NavigationSupportedType IKobraViewNavigation.GetSupportedNavigation()
        {
            return SupportedNavigation;
        }

        #endregion GetSupportedNavigation(...)

        #region PutContext(...)
        bool IKobraViewNavigation.PutContext(NavigationContextType ContextType, string Context)
        {
            // Marshal to the UI thread
            Func<bool> backToGUI = () => { return SetContext(ContextType, Context); };
            // Invoke blocks the calling host thread until SetContext has run on the UI thread, and
            // then returns its result.
            return this.Dispatcher.Invoke(backToGUI);
        }

        #endregion PutContext(...)

        #endregion

        #region IKobraViewHelp Members

        void IKobraViewHelp.InvokeHelp()
        {
            this.InvokeHelp();
        }

        #endregion

        #region IKobraViewApplyTheme Members
        void IKobraViewApplyTheme.ApplyTheme()
        {
            string theme = EikonBoxProviders.GetSettingValue("RDE_USER_CURRENT_THEME");
            // The shared theme is set first and then broadcast to the group. TickColorChanged
            // skips SetTheme and only broadcasts.
            EikonBoxInitialization.SetTheme(theme);
            this.ApplyTheme(theme, false);
        }

        void IKobraViewApplyTheme.TickColorChanged()
        {
            string theme = EikonBoxProviders.GetSettingValue("RDE_USER_CURRENT_THEME");
            this.ApplyTheme(theme, true);
        }
        #endregion
    }
}
