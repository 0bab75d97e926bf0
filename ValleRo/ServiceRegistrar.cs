/*
 * Registers the app's view models and the web service manager with ServiceContainer in a single
 * pass; App's constructor calls Startup once, before the first page is created.
 */
using System.Net.Http;
namespace ValleRo
{
    public static class ServiceRegistrar
    {
        public static void Startup()
        {
            ServiceContainer.Register<UserViewModel>();
            ServiceContainer.Register<AuthenticationViewModel>();
            ServiceContainer.Register<ProfileViewModel>();
            ServiceContainer.Register<ResetPasswordViewModel>();
            ServiceContainer.Register<CreateEventViewModel>();
            ServiceContainer.Register<SearchLocationViewModel>();
            ServiceContainer.Register<GetEventsViewModel>();
            ServiceContainer.Register<NSServiceManager.WebServiceManager>();
        }
    }
}
