// Stand-in for the outside library SqlPhotosClient: imported by ListeVentesNF525.cs;
// only the type its `using static` line needs, empty.
namespace SqlPhotosClient
{
    public static class User { }
}
