/*
 * A contract for a service that offers one parameterless navigation call.
 */
namespace TELRIRIX.Services
{
    public interface INavigationService
    {
        void Navigate();
    }
}
