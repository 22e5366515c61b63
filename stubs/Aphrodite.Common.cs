// Stand-in for the Aphrodite framework's Common assembly (common events, ticker entity, CCF tools):
// only the members this library calls, written from its callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Xml.Serialization;
using CyvaVio.Aphrodite.Common.Entities;
using CyvaVio.Aphrodite.Foundation.Events;

namespace CyvaVio.Aphrodite.Common.Entities
{
    public enum TickerType
    {
        ShortName,
        Ric,
        Code,
        Cusip
    }

    /// <summary>An instrument under its several codes.</summary>
    public class Ticker
    {
        public Dictionary<TickerType, string> Tickers { get; set; }

        public string GetTicker(TickerType type)
        {
            string ticker;
            return Tickers != null && Tickers.TryGetValue(type, out ticker) ? ticker : null;
        }
    }
}

namespace CyvaVio.Aphrodite.Common.Events
{
    /// <summary>The common events of Aphrodite: their ids and handler types.</summary>
    public static class CommonEvents
    {
        public const string Ticker = "Ticker";
        public const string ThemeChangedRequest = "ThemeChangedRequest";

        public delegate void ContextualTickerChangedHandler(object sender, AphroditeEventArgs<ContextualTickerChangedEventArgs> args);
        public delegate void HostNavigationRequestHandler(object sender, AphroditeEventArgs<HostNavigationRequestEventArgs> args);
        public delegate void HostPopupRequestHandler(object sender, AphroditeEventArgs<HostPopupRequestEventArgs> args);
    }

    public class TickerChangedEventArgs : EventArgs
    {
        public TickerChangedEventArgs(Ticker ticker)
        {
            Ticker = ticker;
        }

        public Ticker Ticker { get; private set; }
    }

    /// <summary>The instrument a control has in context.</summary>
    public class ContextualTickerChangedEventArgs : TickerChangedEventArgs
    {
        private const string NavigationFormat = "<Navigation xmlns=\"http://www.reuters.com/ns/2005/06/21/ccf\"><Entities><Entity><Identifier namespace=\"RIC\">{0}</Identifier></Entity></Entities></Navigation>";

        public ContextualTickerChangedEventArgs(Ticker ticker)
            : base(ticker)
        {
        }

        public string GetNavigationXml()
        {
            return String.Format(NavigationFormat, SecurityElement.Escape(Ticker.GetTicker(TickerType.Ric)));
        }
    }

    public class HostNavigationRequestEventArgs : EventArgs
    {
        public string NavigationPath { get; set; }
    }

    public class HostPopupRequestEventArgs : EventArgs
    {
        public string ServiceName { get; set; }
        public string Data { get; set; }
    }

    public class ThemeChangedEventArgs : EventArgs
    {
        public ThemeChangedEventArgs(string themeName, bool isTickColorChange)
        {
            ThemeName = themeName;
            IsTickColorChange = isTickColorChange;
        }

        public string ThemeName { get; private set; }
        public bool IsTickColorChange { get; private set; }
    }
}

namespace CyvaVio.Aphrodite.Common.ManagedCCF.Tools
{
    /// <summary>Reads XML documents into objects with <see cref="XmlSerializer"/>.</summary>
    public class XmlSerializerHelper
    {
        public static XmlSerializerHelper Instance { get; } = new XmlSerializerHelper();

        public T Deserialize<T>(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
