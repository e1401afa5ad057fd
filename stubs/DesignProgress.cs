// Stand-in for the outside library DesignProgress (progress of long treatments): a treatment handed to the photo
// copies; nothing is drawn.
namespace DesignProgress
{
    public class Traitment
    {
    }
}
