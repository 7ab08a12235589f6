/*
 * Lists the product driver kinds as numbered values.
 */
namespace NORMEMEX.Common.Products
{
    public class ProductTypes
    {
        public ProductTypes()
        {
        }

        public enum ProductDriverType
        {
            /// <summary>
            /// An unset ProductDriverType defaults to zero, which is NO_PRODUCT.
            /// </summary>
            NO_PRODUCT = 0,
            NFC_A = 1,
            NFC_DALI = 2,
            NFC_B = 3,
            NFC_FLOOR_LAMP = 4,
            NFC_DMX = 5,
            PDT_TW = 6
        }

    }

}
