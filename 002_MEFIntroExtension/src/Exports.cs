using System.ComponentModel.Composition;

namespace MEFIntro.Extension
{
    /// <summary>
    /// A standard MEF export that is housed in a 
    /// plain .NET library. This allows for exports to be 
    /// added dynamically; it's one of MEF's main strengths.
    /// </summary>
    public class Exports
    {
        /// <summary>
        /// Importers must request the contract name "Item" with a string type, or this export is
        /// not matched.
        /// </summary>
        [Export("Item")]
        public string Text
        {
            // A new string is not built per read; every import receives the same literal.
            get { return "This was exported."; }
        }
    }
}
