// Stand-in for XF.Material's Material: start-up of the library.
using Xamarin.Forms;
using XF.Material.Forms.Resources;

namespace XF.Material.Forms
{
    public static class Material
    {
        /// <summary>
        /// Nothing to set up: there are no renderers to register and nothing reads the colours.
        /// </summary>
        public static void Init(Application app, MaterialConfiguration configuration)
        {
        }
    }
}
