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
        static AAATokenTests()
        {
            Environment.SetEnvironmentVariable("RDE_SSO_COOKIE_URL", "cpurl://sso/");
        }

        [Fact]
        public void SessionTokenRenewsItselfFromTheSignInCookie()
        {
            Environment.SetEnvironmentVariable("EIKON_COOKIES", "lang=en; iplanetdirectorypro=AQIC%2Bab%3D%3D");
            var token = new AAATokenOOP("uuid", "stale", DateTime.Now, DateTime.MaxValue);
            IEikonIntegrator integrator = new EikonIntegrator();

            Assert.Equal("AQIC+ab==", token.SessionToken);
            Assert.Equal("AQIC+ab==", integrator.GetAuthenticationToken());

            Environment.SetEnvironmentVariable("EIKON_COOKIES", "iplanetdirectorypro=renewed");
            Assert.Equal("renewed", token.SessionToken);
        }

        [Fact]
        public void CookieRules()
        {
            var token = new AAATokenOOP("uuid", "stale", DateTime.Now, DateTime.MaxValue);

            Environment.SetEnvironmentVariable("EIKON_COOKIES", "lang=en");
            Assert.Equal(string.Empty, token.SessionToken);

            Environment.SetEnvironmentVariable("EIKON_COOKIES", "pad=" + new string('x', 300) + "; iplanetdirectorypro=long");
            Assert.Equal("long", token.SessionToken);
        }
    }
}
