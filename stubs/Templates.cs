// Stand-in for the outside library Templates (screen templates): the selection event of a lookup's pick list
// (ManagingParent); Templates.VTraitment is imported by the classification screen, nothing used.
using System;

namespace Templates.ManagingParent
{
    public class BrowseEventDataArgs : EventArgs { }

    public delegate void SelectEventHandler(object source, BrowseEventDataArgs e);
}

namespace Templates.VTraitment { class Vide { } }
