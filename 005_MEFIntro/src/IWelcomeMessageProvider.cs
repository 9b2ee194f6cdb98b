/*
 * Contract for the part that supplies the main view model's welcome text.
 */
namespace MEFIntro
{
    public interface IWelcomeMessageProvider
    {
        string GetWelcomeMessage();
    }
}
