/*
 * Code-behind for a XAML resource dictionary whose constructor loads the resources declared in its
 * markup.
 */
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Styles
{
    /// <summary>
    /// ShadowFrameStyles.
    /// </summary>
    public partial class ShadowFrameStyles : ResourceDictionary
    {
        public ShadowFrameStyles()
        {
            // Without this call, the dictionary would hold none of its XAML-declared resources.
            InitializeComponent();
        }
    }
}
