// The importers' own types that IModeleNew's files name: the model importer's interface and the exceptions of an import.
using System;

namespace mellaNia.Importateur
{
    /// <summary>The model importer (IModeleNew); nothing is called through it.</summary>
    public interface IModeleRef
    {
    }

    /// <summary>An import error known by its message number (shown as the number), with the values it names.</summary>
    public class UEG_Exception : Exception
    {
        public UEG_Exception(int id) : this(id, new object[0]) { }

        public UEG_Exception(int id, object[] args) : base(args.Length == 0 ? id.ToString() : id + " : " + string.Join(", ", args))
        {
        }
    }

    /// <summary>Thrown to give up a model's creation: its messages are dropped and its writing rolled back.</summary>
    public class CancelException : Exception
    {
    }
}
