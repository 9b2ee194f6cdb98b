/*
 * Exports the welcome contract that the main view model imports, returning fixed text.
 */
using System.ComponentModel.Composition;

namespace MEFIntro
{
    [Export(typeof(IWelcomeMessageProvider))]
    public class WelcomeProvider : IWelcomeMessageProvider
    {
        public string GetWelcomeMessage()
        {
            return "Welcome to the MEF Intro!";
        }
    }
}
