/*
 * Declares an empty class with only a public parameterless constructor.
 */
namespace MP02Iso15693.Protocol
{
    public class FrameBuilder
    {
        public FrameBuilder() { }
    }
}
