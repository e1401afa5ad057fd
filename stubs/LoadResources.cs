// Stand-in for the outside library LoadResources (translations): French is the source language,
// so Translate gives the text back and StringFormat formats it.
namespace LoadResources
{
    public static class LoadPack
    {
        public static string Translate(string text) => text;
        public static string StringFormat(string format, params object[] args) => string.Format(format, args);
    }
}
