/*
 * Creating an instance reads a description from DescriptionSource and immediately passes it to
 * WelcomeContainer.SetDescription.
 */
using HelloSilverlight.Model;

namespace HelloSilverlight.Ext
{
    public class DescriptionSetter
    {
        public DescriptionSetter()
        {
            var description = DescriptionSource.GetDescription(true);
            WelcomeContainer.SetDescription(description);
        }
    }
}
