/*
 * Returns one of two fixed descriptions: client runtime when true, else server runtime.
 */
namespace HelloSilverlight.Model
{
    public static class DescriptionSource
    {
        public static string GetDescription(bool client)
        {
            return client
                ? "This is the Silverlight runtime."
                : "This is the server runtime.";
        }
    }
}
