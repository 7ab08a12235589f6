/*
 * Declares an empty class containing only a parameterless public constructor.
 */
namespace MP02Iso15693.Protocol
{
    public class TimingManager
    {
     public TimingManager() { }
    }
}
