/*
 * Supplies fixed key and IV byte arrays, each a fresh UTF-8 encoding of a constant string.
 */
namespace NORMEMEX.Common.EMF
{
    public class EmfFileKeys
    {
        public static byte[] GetKey()
        {
            return System.Text.Encoding.UTF8.GetBytes("EMF_KEY_PLACEHOLDER_32_BYTES_XXX");
        }

        public static byte[] GetIV()
        {
            return System.Text.Encoding.UTF8.GetBytes("EMF_IV_PLACEHLDR");
        }
    }
}
