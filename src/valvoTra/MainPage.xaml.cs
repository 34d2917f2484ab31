/*
 * Defines the main content page, which only loads its markup-defined components.
 */
namespace valvoTra
{
    public partial class MainPage : global::Microsoft.Maui.Controls.ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
        }
    }
}
