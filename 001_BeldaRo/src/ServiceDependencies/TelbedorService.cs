// Stand-in for the missing dependency lookup of the recipient additional-info page.
using Xamarin.Forms;

namespace BeldaRo.ServiceDependencies
{
    public static class TelbedorService
    {
        /// <summary>
        /// The registered implementation of T, else a new T.
        /// </summary>
        public static T GetDependency<T>() where T : class, new()
        {
            return DependencyService.Get<T>() ?? new T();
        }
    }
}
