/*
 * Checks the MVC home controller directly, then uses the in-memory API to check server time, the
 * HQIP address and the configuration row, and finally checks that calls with missing or wrong
 * Basic credentials get 401.
 */
using Dorrabex.QMagic.WebApi.Models;
using System;
using System.Net;
using Xunit;

namespace Dorrabex.QMagic.WebApi.Tests
{
    public class ServerFactsTests
    {
        [Fact]
        public void HomePageShowsItsTitle()
        {
            // The controller is built outside any pipeline, so only its returned view and ViewBag
            // are checked. An empty ViewName means MVC picks the view named after the action.
            var result = (System.Web.Mvc.ViewResult)new Controllers.HomeController().Index();
            Assert.Equal("", result.ViewName);
            Assert.Equal("API Home", result.ViewBag.Title);
        }

        [Fact]
        public void ServerFactsComeFromTheClockAndTheConfigurationRow()
        {
            using (var api = new TestApi())
            {
                api.Sql("UPDATE qmConfig SET HQIP = '10.1.2.3', MobileTitle = 'Your turn' WHERE ConfigID = 1");
                // A one-minute margin on each side absorbs the time between the server's clock
                // read and the local one.
                Assert.InRange(api.Get<DateTime>("GetServerTime"), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
                Assert.Equal("10.1.2.3", api.Get<string>("GetBaseIpAddress"));
                var config = api.Get<qmConfig>("GetConfig");
                Assert.Equal(1, config.ConfigID);
                Assert.Equal("Your turn", config.MobileTitle);
                // GetServerIp is expected to answer without any Authorization header, unlike
                // GetServerTime in the next test. It returns the HQIP set above as a JSON string,
                // hence the quotes in the body.
                var anonymous = api.WithCredentials(null, null).GetAsync("GetServerIp").Result;
                Assert.Equal(HttpStatusCode.OK, anonymous.StatusCode);
                Assert.Equal("\"10.1.2.3\"", anonymous.Content.ReadAsStringAsync().Result);
            }
        }

        [Fact]
        public void CallsWithoutValidCredentialsAreRefused()
        {
            using (var api = new TestApi())
            {
                Assert.Equal(HttpStatusCode.Unauthorized, api.WithCredentials(null, null).GetAsync("GetServerTime").Result.StatusCode);
                // Both a known user with a wrong password and an unknown user with the right
                // password are refused.
                Assert.Equal(HttpStatusCode.Unauthorized, api.WithCredentials("clerk", "wrong").GetAsync("GetConfig").Result.StatusCode);
                Assert.Equal(HttpStatusCode.Unauthorized, api.WithCredentials("nobody", "secret").GetAsync("ListBranches").Result.StatusCode);
            }
        }
    }
}
