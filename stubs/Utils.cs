// Stand-in for the outside library Utils (helpers of the sales screens):
// the types that ListeVentesNF525.cs names in `using static`, empty.
namespace Utils
{
    public static class cExcel { }
    public static class cPublic { }
    public static class Generic { }
}
