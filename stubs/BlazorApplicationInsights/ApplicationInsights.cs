// Stand-in for the BlazorApplicationInsights package (not served here): the members the client
// calls, writing each tracked exception to the log instead of sending it to Application Insights.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace BlazorApplicationInsights
{
    /// <summary>
    /// An exception as the client reports it.
    /// </summary>
    public class Error
    {
        public string Name { get; set; }
        public string Message { get; set; }
        public string Stack { get; set; }
    }

    public interface IApplicationInsights
    {
        Task TrackException(Error exception, string id = null, int? severityLevel = null, Dictionary<string, object> properties = null);
    }

    public class ApplicationInsights : IApplicationInsights
    {
        private readonly ILogger<ApplicationInsights> _logger;

        public ApplicationInsights(ILogger<ApplicationInsights> logger)
        {
            _logger = logger;
        }

        public Task TrackException(Error exception, string id = null, int? severityLevel = null, Dictionary<string, object> properties = null)
        {
            _logger.LogError("{Name}: {Message}\n{Stack}", exception.Name, exception.Message, exception.Stack);
            return Task.CompletedTask;
        }
    }

    public static class ApplicationInsightsServiceCollectionExtensions
    {
        public static IServiceCollection AddBlazorApplicationInsights(this IServiceCollection services)
        {
            services.AddLogging();
            return services.AddSingleton<IApplicationInsights, ApplicationInsights>();
        }
    }
}
