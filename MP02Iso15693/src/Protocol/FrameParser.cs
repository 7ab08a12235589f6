/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
namespace MP02Iso15693.Protocol
{
    public class FrameParser
    {
        public FrameParser() { }
    }
}
