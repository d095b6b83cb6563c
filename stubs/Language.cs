// Stand-in for the hidden strings of brilarix.Brilarixmtfposition.cs. The real texts are kept hidden
// by the owner's rule: this decodes none and holds no texts, and returns string.Empty for every number.
namespace brilarix
{
    public static class Language
    {
        public static string fetchErrDescp(int tnNumber)
        {
            return string.Empty;
        }
    }
}
