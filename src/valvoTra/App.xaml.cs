/*
 * Starts the application on its main page and gives each window it creates a fixed title.
 */
namespace valvoTra
{
    public partial class App : global::Microsoft.Maui.Controls.Application
    {
        public App()
        {
            InitializeComponent();
            MainPage = new global::valvoTra.MainPage();
        }
        protected override global::Microsoft.Maui.Controls.Window CreateWindow(global::Microsoft.Maui.IActivationState? activationState)
        {
            var window = base.CreateWindow(activationState);
            // The base result is checked for null before the title is set, and is returned either
            // way.
            if (window != null)
            {
                window.Title = "EZSSH";
            }
            return window;
        }
    }
}
