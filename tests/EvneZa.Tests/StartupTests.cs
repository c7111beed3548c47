/*
 * Builds the services that the admin Startup registers and checks the JalranoCacheService it
 * provides: set, get, existence and removal, then expiry of an entry given a 50 ms lifetime.
 */
using EvneZa.AdminApplication;
using EvneZa.Core.Service;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading;
using Xunit;

namespace EvneZa.Tests
{
    public class StartupTests
    {
        [Fact]
        public void RegisteredCacheServiceSetsGetsAndRemoves()
        {
            ServiceCollection services = new ServiceCollection();
            // An empty configuration is enough for registration to succeed.
            new Startup().ConfigureServices(services, new ConfigurationBuilder().Build());
            JalranoCacheService cache = services.BuildServiceProvider().GetRequiredService<JalranoCacheService>();

            cache.Set("user", "alice");
            Assert.True(cache.Exist("user"));
            Assert.Equal("alice", cache.Get<string>("user"));
            cache.Remove("user");
            Assert.False(cache.Exist("user"));

            cache.Set("short", "bob", TimeSpan.FromMilliseconds(50));
            Assert.True(cache.Exist("short"));
            // Waits 200 ms, four times the entry's lifetime, before expecting the entry to be
            // gone.
            Thread.Sleep(200);
            Assert.False(cache.Exist("short"));
        }
    }
}
