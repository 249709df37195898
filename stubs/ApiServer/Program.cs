// Stand-in for the GalraVo REST API, payment page and call relay (the real services are not available here).
// Run: dotnet run --project stubs/ApiServer -- --urls http://127.0.0.1:5080
// In a test: ApiServerApp server = ApiServerApp.Start("http://127.0.0.1:0"); ... server.Store ...; server.Stop();
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace ApiServer
{
    public class ApiServerApp
    {
        public WebApplication App;
        public Store Store;
        // The bound address, e.g. http://127.0.0.1:5080 (the real port when started with port 0).
        public string Url;

        public static WebApplication Build(string[] args, Store store = null)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            WebApplication app = builder.Build();
            Relay relay = new Relay();
            app.Lifetime.ApplicationStopping.Register(relay.CloseAll);
            app.UseWebSockets();
            Routes.Map(app, store ?? new Store(), relay);
            return app;
        }

        public static ApiServerApp Start(string url)
        {
            Store store = new Store();
            WebApplication app = Build(new[] { "--urls", url }, store);
            app.Start();
            return new ApiServerApp { App = app, Store = store, Url = app.Urls.First() };
        }

        public void Stop()
        {
            App.StopAsync().Wait();
            App.DisposeAsync().AsTask().Wait();
        }

        static void Main(string[] args)
        {
            Build(args).Run();
        }
    }
}
