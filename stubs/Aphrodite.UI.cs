// Stand-in for the Aphrodite framework's event manager, mementos and group controls: only the
// members this library calls, written from its callers. The controls it would host are not rebuilt.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using CyvaVio.Aphrodite.Foundation.Events;
using CyvaVio.Aphrodite.Foundation.Memento;

namespace CyvaVio.Aphrodite.Foundation.Events
{
    /// <summary>An event of the Aphrodite event manager: its id, its sender and its payload.</summary>
    public class AphroditeEventArgs<T> : EventArgs
    {
        public AphroditeEventArgs(string eventId, object sender, T payload)
        {
            EventId = eventId;
            Sender = sender;
            Payload = payload;
        }

        public string EventId { get; private set; }
        public object Sender { get; private set; }
        public T Payload { get; private set; }
    }

    /// <summary>Hands each broadcast to the handlers that were added for its payload type.</summary>
    public class AphroditeEventManager
    {
        private readonly List<Delegate> _handlers = new List<Delegate>();

        /// <summary>Adds a handler taking (object sender, AphroditeEventArgs&lt;T&gt; args).</summary>
        public void AddHandler(Delegate handler)
        {
            _handlers.Add(handler);
        }

        public void Broadcast<T>(object sender, AphroditeEventArgs<T> args)
        {
            foreach (Delegate handler in _handlers.ToArray())
            {
                if (handler.GetType().GetMethod("Invoke").GetParameters()[1].ParameterType == typeof(AphroditeEventArgs<T>))
                {
                    handler.DynamicInvoke(sender, args);
                }
            }
        }
    }

    public class ShowContextMenuEventArgs : EventArgs
    {
        public ShowContextMenuEventArgs(ContextMenu contextMenu)
        {
            ContextMenu = contextMenu;
        }

        public ContextMenu ContextMenu { get; private set; }
        public bool Handled { get; set; }
    }
}

namespace CyvaVio.Aphrodite.Foundation.Memento
{
    /// <summary>The saved layout of a group of controls, with its state part in a &lt;State&gt; element.</summary>
    public class AphroditeGroupMemento
    {
        internal XElement Xml { get; private set; }

        public static AphroditeGroupMemento FromString(string memento)
        {
            return new AphroditeGroupMemento { Xml = XElement.Parse(memento) };
        }

        public override string ToString()
        {
            return Xml.ToString(SaveOptions.DisableFormatting);
        }
    }

    /// <summary>The state part of a group memento.</summary>
    public class AphroditeGroupMementoState
    {
        private XElement _state;

        public static AphroditeGroupMementoState ExtractMementoState(AphroditeGroupMemento memento)
        {
            XElement state = memento == null ? null : memento.Xml.Element("State");
            return state == null ? null : new AphroditeGroupMementoState { _state = new XElement(state) };
        }

        public static AphroditeGroupMementoState FromString(string state)
        {
            return new AphroditeGroupMementoState { _state = XElement.Parse(state) };
        }

        public void ApplyMementoState(AphroditeGroupMemento memento)
        {
            memento.Xml.Elements("State").Remove();
            memento.Xml.Add(new XElement(_state));
        }

        public override string ToString()
        {
            return _state.ToString(SaveOptions.DisableFormatting);
        }
    }
}

namespace CyvaVio.Aphrodite.Foundation.UI
{
    public class LayoutManager
    {
        public bool Locked { get; set; }
    }

    /// <summary>The container that lays out the controls of a group.</summary>
    public class AphroditeContainer
    {
        public AphroditeContainer()
        {
            LayoutManager = new LayoutManager();
        }

        public LayoutManager LayoutManager { get; private set; }
        public bool HideControlMenuAdorner { get; set; }
        public object HelpLabelContent { get; set; }

        public event EventHandler<ShowContextMenuEventArgs> ShowControlContextMenu;
        public event EventHandler<ShowContextMenuEventArgs> ShowContainerContextMenu;

        internal void OnShowControlContextMenu(ContextMenu contextMenu)
        {
            ShowControlContextMenu?.Invoke(this, new ShowContextMenuEventArgs(contextMenu));
        }
    }

    /// <summary>Hosts a group of Aphrodite controls described by a memento.</summary>
    public class AphroditeGroupControl : Border
    {
        private AphroditeGroupMemento _memento;

        public AphroditeGroupControl()
        {
            Background = Brushes.Transparent;
            EventManager = new AphroditeEventManager();
        }

        public AphroditeEventManager EventManager { get; private set; }
        public AphroditeContainer Container { get; private set; }

        public event EventHandler ContainerCreated;

        public void SetMemento(AphroditeGroupMemento memento)
        {
            _memento = memento;
            Container = new AphroditeContainer();
            ContainerCreated?.Invoke(this, EventArgs.Empty);
        }

        public AphroditeGroupMemento GetMemento()
        {
            return _memento;
        }

        public void LockAll()
        {
            Container.LayoutManager.Locked = true;
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);
            if (Container != null)
            {
                Container.OnShowControlContextMenu(ContextMenu);
            }
        }
    }

    /// <summary>Shows the messages of the tool.</summary>
    public class MessageControl : Control
    {
    }
}
