// The default page setup texts of printing (App.updater): the print
// header and footer the window puts back after it printed with its own footer.
namespace FluentEditor2015
{
    public partial class App
    {
        internal class PageSetupDefaults
        {
            public string HeaderDefaultMessage = "&w&bPage &p of &P";
            public string FooterDefaultMessage = "&u&b&d";
        }

        internal static readonly PageSetupDefaults updater = new PageSetupDefaults();
    }
}
