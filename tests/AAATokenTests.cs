/*
 * Checks that the session token is the URL-decoded value of the iplanetdirectorypro entry in the
 * EIKON_COOKIES variable, for both AAATokenOOP and EikonIntegrator. The tests expect the variable
 * to be read again on each access, and expect an empty token when the entry or the sign-in address
 * is missing. The static constructor sets RDE_SSO_COOKIE_URL before any token is read, because the
 * address is kept for the process once read. The last test reads in a separate AppDomain, so the
 * address kept in this domain cannot hide the unset case.
 */
using System;
using CyvaVio.SharedServices.Common.Interfaces;
using Xunit;

namespace CyvaVio.Toolkit.Utah.EikonBox.Tests
{
    /// <summary>
    /// The sign-in token read from the Eikon cookie store. EikonBoxProviders keeps the cookie URL
    /// for the process, so it is set once, before the first read, and kept.
    /// </summary>
    public class AAATokenTests
    {
        /// <summary>
        /// Runs before any test in the class, so the address is already set when the first read
        /// keeps it.
        /// </summary>
        static AAATokenTests()
        {
            Environment.SetEnvironmentVariable("RDE_SSO_COOKIE_URL", "cpurl://sso/");
        }

        [Fact]
        public void SessionTokenRenewsItselfFromTheSignInCookie()
        {
            Environment.SetEnvironmentVariable("EIKON_COOKIES", "lang=en; iplanetdirectorypro=AQIC%2Bab%3D%3D");
            // The "stale" token passed in is not what SessionToken returns; the assertions expect
            // the cookie value instead.
            var token = new AAATokenOOP("uuid", "stale", DateTime.Now, DateTime.MaxValue);
            IEikonIntegrator integrator = new EikonIntegrator();

            // "%2B" and "%3D" decode to "+" and "=", so the expected token is the decoded cookie
            // value.
            Assert.Equal("AQIC+ab==", token.SessionToken);
            Assert.Equal("AQIC+ab==", integrator.GetAuthenticationToken());

            // Changing the variable after a read must change the result, which shows the token is
            // not cached.
            Environment.SetEnvironmentVariable("EIKON_COOKIES", "iplanetdirectorypro=renewed");
            Assert.Equal("renewed", token.SessionToken);
        }

        [Fact]
        public void CookieRules()
        {
            var token = new AAATokenOOP("uuid", "stale", DateTime.Now, DateTime.MaxValue);

            Environment.SetEnvironmentVariable("EIKON_COOKIES", "lang=en");
            Assert.Equal(string.Empty, token.SessionToken);

            // A 300-character entry ahead of the wanted one must not stop the lookup.
            Environment.SetEnvironmentVariable("EIKON_COOKIES", "pad=" + new string('x', 300) + "; iplanetdirectorypro=long");
            Assert.Equal("long", token.SessionToken);
        }

        [Fact]
        public void WithoutTheSignInAddressTheTokenIsEmpty()
        {
            // The address is kept for the process once read, so it is read unset in a domain of its own.
            Environment.SetEnvironmentVariable("RDE_SSO_COOKIE_URL", null);
            Environment.SetEnvironmentVariable("EIKON_COOKIES", "iplanetdirectorypro=other");
            AppDomain domain = AppDomain.CreateDomain("unset", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(UnsetSignInAddress.ReadToken);
                Assert.Equal(string.Empty, domain.GetData("token"));
                Assert.Equal("other", domain.GetData("tokenOnceSet"));
            }
            finally
            {
                AppDomain.Unload(domain);
                Environment.SetEnvironmentVariable("RDE_SSO_COOKIE_URL", "cpurl://sso/");
            }
        }
    }

    internal static class UnsetSignInAddress
    {
        internal static void ReadToken()
        {
            IEikonIntegrator integrator = new EikonIntegrator();
            AppDomain.CurrentDomain.SetData("token", integrator.GetAuthenticationToken());
            // Setting the address after the first read, in the same domain, shows whether an unset
            // address is kept or read again.
            Environment.SetEnvironmentVariable("RDE_SSO_COOKIE_URL", "cpurl://sso/");
            AppDomain.CurrentDomain.SetData("tokenOnceSet", integrator.GetAuthenticationToken());
        }
    }
}
