/*
 * Registers the in-memory cache and one shared JalranoCacheService with the container; the
 * service's constructor takes IMemoryCache, so AddMemoryCache must be registered for it to
 * resolve.
 */
using Jalrano;
using EvneZa.Core.Service;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace EvneZa.AdminApplication
{
    public class Startup : IAppStartup
    {
        public void ConfigureServices(IServiceCollection services, IConfiguration configuration)
        {
            services.AddMemoryCache();
            services.AddSingleton<JalranoCacheService>();
        }
    }
}
