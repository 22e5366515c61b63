// Stand-in for the Aphrodite framework's security (sign-in session, tokens, identity, providers):
// only the members this library calls, written from its callers.
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;

namespace CyvaVio.Aphrodite.Foundation.Security
{
    public enum LoginResult
    {
        Succeed
    }

    public interface ISettingsProvider
    {
        string GetConfigurationFilePath(string fileName);
        string GetConfigurationSetting(string settingName);
        string GetServiceUrl(string serviceName);
    }

    public interface ILoginProvider
    {
        event EventHandler<AuthorizationEventArgs> DoAuthorization;
        LoginResult Login(Window window, bool autoLogin);
        IAphroditePrincipal Principal { get; }
        IWebProxy Proxy { get; set; }
    }

    public interface ISecurityProvider
    {
        ILoginProvider LoginProvider { get; }
        void Logout();
        string ProviderKey { get; }
        ISettingsProvider SettingsProvider { get; }
        event EventHandler<TokenRenewedEventArgs> TokenRenewed;
        event EventHandler<TokenInvalidEventArgs> TokenInvalid;
    }

    public class TokenRenewedEventArgs : EventArgs
    {
    }

    public class TokenInvalidEventArgs : EventArgs
    {
    }

    /// <summary>A sign-in token of one provider.</summary>
    public class AphroditeToken
    {
        public AphroditeToken(string providerKey, string sessionToken, string uniqueId, DateTime validFrom, DateTime validTo)
        {
            ProviderKey = providerKey;
            SessionToken = sessionToken;
            UniqueId = uniqueId;
            ValidFrom = validFrom;
            ValidTo = validTo;
        }

        public string ProviderKey { get; private set; }
        public virtual string SessionToken { get; protected set; }
        public string UniqueId { get; private set; }
        public DateTime ValidFrom { get; private set; }
        public DateTime ValidTo { get; private set; }
    }

    /// <summary>The signed-in identity and its tokens.</summary>
    public class AphroditeIdentity
    {
        private readonly List<AphroditeToken> _tokens = new List<AphroditeToken>();

        public AphroditeIdentity(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public IList<AphroditeToken> Tokens
        {
            get { return _tokens; }
        }

        public void AddToken(AphroditeToken token)
        {
            _tokens.Add(token);
        }
    }

    public interface IAphroditePrincipal
    {
        AphroditeIdentity Identity { get; }
    }

    public class AphroditePrincipal : IAphroditePrincipal
    {
        public AphroditePrincipal(AphroditeIdentity identity, IEnumerable<string> roles)
        {
            Identity = identity;
            Roles = new List<string>(roles);
        }

        public AphroditeIdentity Identity { get; private set; }
        public IList<string> Roles { get; private set; }
    }

    /// <summary>Asks the subscribers for the roles of the identity that signs in.</summary>
    public class AuthorizationEventArgs : EventArgs
    {
        public AuthorizationEventArgs(AphroditeIdentity identity)
        {
            Identity = identity;
            Roles = new List<string>();
        }

        public AphroditeIdentity Identity { get; private set; }
        public List<string> Roles { get; private set; }
    }

    /// <summary>Signs the user in through the login provider of its security provider.</summary>
    public class SessionManager
    {
        public ISecurityProvider SecurityProvider { get; set; }

        public IAphroditePrincipal CurrentUser { get; private set; }

        public bool IsLoggedIn
        {
            get { return CurrentUser != null; }
        }

        public ISettingsProvider Settings
        {
            get { return SecurityProvider.SettingsProvider; }
        }

        public LoginResult Login(Window window, bool autoLogin)
        {
            ILoginProvider loginProvider = SecurityProvider.LoginProvider;
            LoginResult result = loginProvider.Login(window, autoLogin);
            if (result == LoginResult.Succeed)
            {
                CurrentUser = loginProvider.Principal;
            }
            return result;
        }
    }
}
