using Microsoft.AspNetCore.Builder;

namespace EvneZa.AdminApplication
{
    /// <summary>
    /// Does the Jalrano host's part: loads Startup into a web application and runs it.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            new Startup().ConfigureServices(builder.Services, builder.Configuration);
            WebApplication app = builder.Build();
            app.Run();
        }
    }
}
