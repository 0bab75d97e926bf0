using IO.Swagger.Api;
using IO.Swagger.Model;
using Xamarin.Auth;

namespace ValleRo
{
}
