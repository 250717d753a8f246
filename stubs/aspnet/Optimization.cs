// STAND-IN for the namespace of Microsoft.AspNet.Web.Optimization, which NuGet does not serve here:
// 004_WEBtest/src/global.asax.cs names it in a using and uses none of its types.
namespace System.Web.Optimization
{
}
